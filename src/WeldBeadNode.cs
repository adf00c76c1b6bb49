/*
 * A node for the weld tree view. The first constructor builds the root "Weld Folder" node with the
 * manager's weld list and an empty child collection; the second builds a leaf for one weld bead
 * with no collections. Setting IsExpanded on the root goes through the WeldBeadData set as
 * DataContext on Components.Tree_Welds, which calls PopulateSubNodes or ClearSubNodes here and
 * adjusts its item count by their return values. Name, visibility and expansion changes are
 * announced through INotifyPropertyChanged.
 */
using IEdw;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace edLib
{
    public class WeldBeadNode : INotifyPropertyChanged
    {
        private long weldBeadID;
        private String WeldBeadname;
        private IEdw_WeldBeadMgr edwWeldMgr;
        private bool visible;
        private Components m_components;
        private ObservableCollection<WeldBeadNode> subNodes;
        private List<IEdw_WeldBead> childWeldBeads;
        private bool isExpanded;

        public long WeldBeadID
        {
            get { return weldBeadID; }
            set { weldBeadID = value; }
        }

        public String WeldBeadName
        {
            get { return WeldBeadname; }
            set
            {
                WeldBeadname = value;
                OnPropertyChanged("WeldBeadName");
            }
        }

        public Components Components
        {
            get { return m_components; }
            set { m_components = value; }
        }

        public bool isVisible
        {
            get { return visible; }
            set
            {
                visible = value;
                OnPropertyChanged("isVisible");
            }
        }

        public ObservableCollection<WeldBeadNode> SubNodes
        {
            get { return subNodes; }
        }

        public List<IEdw_WeldBead> ChildWeldBeads
        {
            get { return childWeldBeads; }
            set { childWeldBeads = value; }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
                // Leaves have null SubNodes and skip both branches. The root clears its children
                // on collapse when it has some, and populates them on expand when it has none, so
                // children are rebuilt on every expand after a collapse.
                if ((this.SubNodes != null) && (this.SubNodes.Count > 0) && (!value))
                {
                    ((WeldBeadData)this.Components.Tree_Welds.DataContext).ClearSubNodes(this);
                }
                else if (this.SubNodes != null && this.SubNodes.Count == 0)
                {
                    if (value) ((WeldBeadData)this.Components.Tree_Welds.DataContext).PopulateSubNodes(this);
                }
            }
        }

        public WeldBeadNode(IEdw_WeldBeadMgr edwWedlMgr, Components components)
        {
            m_components = components;
            this.edwWeldMgr = edwWedlMgr;
            this.WeldBeadID = -1;
            // Setting this through the property raises PropertyChanged, but no handler can be
            // attached yet inside the constructor.
            this.WeldBeadName = "Weld Folder";
            this.visible = true;
            this.subNodes = new ObservableCollection<WeldBeadNode>();
            this.ChildWeldBeads = edwWedlMgr.Welds;
        }

        public WeldBeadNode(IEdw_WeldBead WeldBead, IEdw_WeldBeadMgr edwWedlMgr, Components components)
        {
            m_components = components;
            this.edwWeldMgr = edwWedlMgr;
            this.WeldBeadID = WeldBead.ID;
            this.WeldBeadName = WeldBead.Name;
            this.visible = WeldBead.Visibility;
            // A leaf has no child collections, so PopulateSubNodes and ClearSubNodes need a node
            // built by the first constructor.
            this.subNodes = null;
            this.childWeldBeads = null;
        }

        public int PopulateSubNodes()
        {

            try
            {
                var currWeldbeads = childWeldBeads;
                for (int curWeldIdx = 0; curWeldIdx < currWeldbeads.Count; curWeldIdx++)
                {
                    Int64 cur_WeldID = currWeldbeads[curWeldIdx].ID;
                    // Each node is built from the bead the manager wraps for that ID, not from the
                    // list entry.
                    WeldBeadNode childNode = new WeldBeadNode(this.edwWeldMgr.WrapWeldBeadID(cur_WeldID), edwWeldMgr, m_components);
                    // The name then comes from the list entry and is written to the field
                    // directly, so no PropertyChanged is raised for it.
                    childNode.WeldBeadname = currWeldbeads[curWeldIdx].Name;
                    childNode.PropertyChanged += new PropertyChangedEventHandler(WeldBeadNode_PropertyChanged);
                    this.subNodes.Add(childNode);
                }
                // The list length is returned, which equals the number of nodes added once the
                // loop completes; WeldBeadData adds it to DataItemsCount.
                return currWeldbeads.Count;
            }
            catch (System.Security.SecurityException e)
            {
                Console.WriteLine(e.Message);
                // On this exception 0 is returned, whatever number of nodes the loop had already
                // added.
                return 0; // Error
            }
        }


        private void WeldBeadNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public int ClearSubNodes()
        {
            // The count is taken before Clear so WeldBeadData can subtract the removed nodes; an
            // empty collection gives 0.
            var numChildToRemove = CountSubNodes(this);
            this.subNodes.Clear();
            return numChildToRemove;
        }

        private int CountSubNodes(WeldBeadNode nodeHolder)
        {
            return nodeHolder.subNodes.Count;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

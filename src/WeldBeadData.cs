/*
 * Holds the data behind the weld tree view: one root folder node, created only when the document's
 * weld manager has welds, a running count of shown items, and a collection of selected nodes.
 * Nodes call back into PopulateSubNodes and ClearSubNodes here through the DataContext of
 * Components.Tree_Welds, and those calls keep DataItemsCount in step with the children added and
 * removed. The two Fill methods map lists of weld IDs onto the root's child nodes to grow or
 * shrink the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using IEdw;


namespace edLib
{
    public class WeldBeadData : INotifyPropertyChanged
    {
        // Private fields.
        private IEdw_Doc theDoc;
        private IEdw_WeldBeadMgr edwWeldMgr;
        private readonly ObservableCollection<WeldBeadNode> rootNodes;
        private int dataItemsCount;
        private ObservableCollection<WeldBeadNode> selectedNodes;
        private readonly Components m_components;

        public WeldBeadData(IEdw_Doc doc, Components components)
        {
            bool isRedundant = doc.isRenderSystem; // this will just protect against the memory leak on reloading in render system
            if (isRedundant)
            {
                // Returning here leaves every field at its default, so RootNodes and SelectedNodes
                // return null for such a document.
                return;
            }

            m_components = components;

            this.rootNodes = new ObservableCollection<WeldBeadNode>();
            theDoc = doc;
            this.edwWeldMgr = theDoc.GetWeldBeadMgr();

            // retrieve all welds for the root document
            if (this.edwWeldMgr.Welds.Count > 0)
            {
                WeldBeadNode rootNode = new WeldBeadNode(this.edwWeldMgr, components);
                rootNode.PropertyChanged += new PropertyChangedEventHandler(WeldBeadNode_PropertyChanged);
                this.rootNodes.Add(rootNode);
                // The count goes from 0 to 1 for the root node.
                this.DataItemsCount++;
            }

            this.selectedNodes = new ObservableCollection<WeldBeadNode>();

        }

        public ObservableCollection<WeldBeadNode> RootNodes
        {
            get { return rootNodes; }
        }
        public ObservableCollection<WeldBeadNode> SelectedNodes
        {
            get { return selectedNodes; }
        }

        public int DataItemsCount
        {
            get { return this.dataItemsCount; }
            private set
            {
                this.dataItemsCount = value;
                OnPropertyChanged("DataItemsCount");
            }
        }

        public ObservableCollection<WeldBeadNode> FillSelectedNodesFromSelectedWeldBeadIDs(List<Int64> WeldBeads = null)
        {
            if (this.edwWeldMgr.HasWelds && this.RootNodes.Count > 0)
            {
                // With no list given, the manager's current selection is used.
                if (WeldBeads == null)
                    WeldBeads = this.edwWeldMgr.SelectedWeldBeadIDs;

                // Only direct children of the first root node are matched, and existing entries
                // are neither removed nor duplicated; for example, IDs 5 and 7 matched against
                // children 5, 6 and 7 add 5 and 7, and a second call adds nothing.
                foreach(WeldBeadNode node in this.RootNodes[0].SubNodes)
                {
                    if(WeldBeads.Contains(node.WeldBeadID) && !this.SelectedNodes.Contains(node))
                    {
                        selectedNodes.Add(node);
                    }
                }
            }
            // The same collection instance is returned each time, so callers see later changes
            // made to it.
            return selectedNodes;
        }

        public List<WeldBeadNode> FillUnSelectedNodesFromUnSelectedWeldBeadIDs(List<Int64> WeldBeads)
        {
            List<WeldBeadNode> retNodes = new List<WeldBeadNode>();
            if (this.edwWeldMgr.HasWelds && this.RootNodes.Count > 0)
            {
                foreach (WeldBeadNode node in this.RootNodes[0].SubNodes)
                {
                    // Matching nodes are returned even if they were not selected; Remove on a node
                    // that is absent leaves the selection unchanged.
                    if (WeldBeads.Contains(node.WeldBeadID))
                    {
                        retNodes.Add(node);
                        this.selectedNodes.Remove(node);
                    }
                }
            }
            return retNodes;
        }


        public void PopulateSubNodes(WeldBeadNode nodeHolder)
        {
            int numAddedChildren = nodeHolder.PopulateSubNodes();
            // Example: a shown root (count 1) expanded over four welds gives 5, and ClearSubNodes
            // then subtracts the same four, bringing the count back to 1.
            this.DataItemsCount += numAddedChildren;
        }

        public void ClearSubNodes(WeldBeadNode nodeHolder)
        {
            int numRemovedChildren = nodeHolder.ClearSubNodes();
            this.DataItemsCount -= numRemovedChildren;
        }

        private void WeldBeadNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

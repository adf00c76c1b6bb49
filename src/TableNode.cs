/*
 * A tree node for a table list bound to a WPF tree view. The first constructor builds a root
 * folder node that holds the manager's table list and an empty child collection; the second builds
 * a leaf from one table with neither. Children are created lazily: setting IsExpanded hands the
 * node to the ClearSubNodes or PopulateSubNodes of the object set as DataContext on
 * Components.Tree_Tables. Visibility and expansion changes are raised through
 * INotifyPropertyChanged for the bindings.
 */
using IEdw;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace edLib
{
    public class TableNode : INotifyPropertyChanged
    {
        private long tableID;
        private String tablename;
        private IEdw_TableMgr m_edwTblMgr;
        private bool visible;
        private Components m_components;
        private ObservableCollection<TableNode> subNodes;
        private List<IEdw_Table> childTables;
        /// <summary>
        /// Leaf nodes keep subNodes null, and that is what makes setting IsExpanded do nothing
        /// beyond the notification for them.
        /// </summary>
        private bool isExpanded;

        public long TableID
        {
            get { return tableID; }
            set { tableID = value; }
        }

        public String TableName
        {
            get { return tablename; }
            set { tablename = value; }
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

        public ObservableCollection<TableNode> SubNodes
        {
            get { return subNodes; }
        }

        public List<IEdw_Table> ChildTables
        {
            get { return childTables; }
            set { childTables = value; }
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
                // Collapsing a populated node drops its children, and expanding a node with an
                // empty child collection builds them, so each expand reloads from the table
                // manager. Expanding an already populated node or collapsing an empty one only
                // raises the notification.
                if ((this.SubNodes != null) && (this.SubNodes.Count > 0) && (!value))
                {
                    ((TableData)this.Components.Tree_Tables.DataContext).ClearSubNodes(this);
                }
                else if (this.SubNodes != null && this.SubNodes.Count == 0)
                {
                    if (value) ((TableData)this.Components.Tree_Tables.DataContext).PopulateSubNodes(this);
                }
            }
        }

        public TableNode(IEdw_TableMgr edwTblMgr, Components components)
        {
            m_components = components;
            m_edwTblMgr = edwTblMgr;
            // The root uses ID -1 and a fixed caption in place of a real table's values.
            this.tableID = -1;
            this.tablename = "Tables";
            this.visible = true;
            this.subNodes = new ObservableCollection<TableNode>();
            this.ChildTables = edwTblMgr.Tables;
        }

        public TableNode(IEdw_Table table, IEdw_TableMgr edwTblMgr, Components components)
        {
            m_components = components;
            m_edwTblMgr = edwTblMgr;
            this.tableID = table.ID;
            this.tablename = table.Name;
            this.visible = table.Visibility;
            // A leaf gets no child collections, so PopulateSubNodes and ClearSubNodes need a node
            // built by the first constructor.
            this.subNodes = null;
            this.childTables = null;
        }

        /// <summary>
        /// Adds one node per child table and returns the number of nodes added, which the caller
        /// adds to its item total.
        /// </summary>
        public int PopulateSubNodes()
        {
            try
            {
                // Example: with child IDs 3, 8 and 9, where 8 cannot be wrapped, node 3 is added
                // and then discarded by the Clear below, and the result is one node per non-null
                // table in the manager's list.
                List<IEdw_Table> currTables = childTables;
                for (int idx = 0; idx < currTables.Count; idx++)
                {
                    long tableId = currTables[idx].ID;
                    // Each table is fetched again by ID through the manager instead of being used
                    // straight from the list; a null result triggers the fallback below.
                    IEdw_Table cur_table = m_edwTblMgr.WrapTableID(tableId);

                    if (cur_table != null)
                    {
                        TableNode childNode = new TableNode(cur_table, m_edwTblMgr, m_components);
                        childNode.PropertyChanged += new PropertyChangedEventHandler(tableNode_PropertyChanged);
                        this.subNodes.Add(childNode);
                    }
                    else
                    {
                        // If a child's ID cannot be wrapped, the nodes are made from the manager's
                        // table list instead, once, skipping null entries.
                        this.subNodes.Clear();
                        if (m_edwTblMgr.HasTables)
                        {
                            foreach (IEdw_Table table in m_edwTblMgr.Tables)
                            {
                                if (table != null)
                                {
                                    TableNode childNode = new TableNode(table, m_edwTblMgr, m_components);
                                    childNode.PropertyChanged += new PropertyChangedEventHandler(tableNode_PropertyChanged);
                                    this.subNodes.Add(childNode);
                                }
                            }
                        }
                        // The fallback replaces everything the loop had built, so iteration stops
                        // here.
                        break;
                    }
                }
                return this.subNodes.Count;
            }
            catch (System.Security.SecurityException e)
            {
                Console.WriteLine(e.Message);
                return this.subNodes.Count; // Error: the nodes added so far stay
            }
        }

        private void tableNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           
        }

        public int ClearSubNodes()
        {
            // The count is read before clearing so the caller gets the number of removed nodes; an
            // empty collection gives 0.
            var numChildToRemove = CountSubNodes(this);
            this.subNodes.Clear();
            return numChildToRemove;
        }

        private int CountSubNodes(TableNode nodeHolder)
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

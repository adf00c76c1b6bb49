/*
 * Builds a one-root tree of table nodes from a document's table manager and keeps a selection and
 * an item count that views can bind to. The constructor creates the root node from the manager.
 * The fill methods then match the root's direct child nodes against table IDs, adding them to or
 * removing them from the selected collection. Populating or clearing a node's children changes
 * DataItemsCount by the number the node reports, and each change raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IEdw;
using System.ComponentModel;
namespace edLib
{
  public class TableData : INotifyPropertyChanged
  {
    private IEdw_Doc theDoc;
    /// <summary>
    /// Set in the constructor from the document; the fill methods read it directly, so they need a
    /// constructor call that returned a manager.
    /// </summary>
    private IEdw_TableMgr edwTblMgr;

    // Private variables for the public properties
    private readonly ObservableCollection<TableNode> rootNodes;
    private int dataItemsCount;
    private ObservableCollection<TableNode> selectedNodes;  // Currently selected nodes.
    #region Public Properties
    /// <summary>
    /// The top most nodes that we want to display in the title.
    /// </summary>
    public ObservableCollection<TableNode> RootNodes
    {
      get { return rootNodes; }
    }

    /// <summary>
    /// Gets the currently selected nodes.
    /// </summary>
    public ObservableCollection<TableNode> SelectedNodes
    {
      get { return selectedNodes; }
    }

    /// <summary>
    /// The total number of root nodes and all their descendants. This is data
    /// bound to in the title bar.
    /// </summary>
    public int DataItemsCount
    {
      get { return dataItemsCount; }
      // Every assignment, including ++ and += inside this class, raises the change notification
      // for the bound title bar.
      private set
      {
        dataItemsCount = value;
        OnPropertyChanged("DataItemsCount");
      }
    }
    #endregion

    /// <summary>
    /// Initializes a new instance of the TableData class.
    /// </summary>
    public TableData(IEdw_Doc doc, Components components)
    {
      m_components = components;

      // Initialize array to hold the nodes
      rootNodes = new ObservableCollection<TableNode>();

      theDoc = doc;
      edwTblMgr = theDoc.GetTableMgr();
      if (edwTblMgr != null)
      {
        edwTblMgr.HasTables = true;

        if (edwTblMgr.HasTables == true)
        {
          TableNode tableNode = new TableNode(edwTblMgr, components);
          tableNode.PropertyChanged += tableNode_PropertyChanged;
          RootNodes.Add(tableNode);
          // The root itself counts as one item, so the count starts at 1.
          DataItemsCount++;
        }

        selectedNodes = new ObservableCollection<TableNode>();
      }
    }

    public ObservableCollection<TableNode> FillSelectedNodesFromSelectedTableIDs(List<long> tables = null)
    {
      if (edwTblMgr.HasTables && RootNodes.Count > 0)
      {
        // With no list passed, the manager's current selection is used.
        if (tables == null)
        {
          tables = edwTblMgr.SelectedTableIDs;
        }

        // Only the first root's direct children are matched; deeper nodes are ignored.
        foreach (edLib.TableNode child in RootNodes[0].SubNodes)
        {
          // The Contains check stops repeated calls from adding duplicates: calling twice with IDs
          // {5} adds the node with TableID 5 once.
          if (tables.Contains(child.TableID) && !SelectedNodes.Contains(child))
          {
            selectedNodes.Add(child);
          }
        }
      }

      return selectedNodes;
    }

    public List<edLib.TableNode> FillUnSelectedNodesFromUnSelectedTableIDs(List<long> tables)
    {
      List<edLib.TableNode> tableNodes = new List<TableNode>();
      if (edwTblMgr.HasTables && RootNodes.Count > 0)
      {
        foreach (edLib.TableNode child in RootNodes[0].SubNodes)
        {
          // A matching node is returned even if it was never selected; removing it from the
          // selection then does nothing.
          if (tables.Contains(child.TableID))
          {
            tableNodes.Add(child);
            selectedNodes.Remove(child);
          }
        }
      }

      return tableNodes;
    }

    public void PopulateSubNodes(TableNode nodeHolder)
    {
      int numAddedChildren = nodeHolder.PopulateSubNodes();
      // The node reports how many children it added; a count of 1 with 4 added becomes 5.
      DataItemsCount += numAddedChildren;
    }

    public void ClearSubNodes(TableNode nodeHolder)
    {
      int numRemovedChildren = nodeHolder.ClearSubNodes();
      DataItemsCount -= numRemovedChildren;
    }

    #region Events
    private void tableNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }
    #endregion

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate first means a handler that unsubscribes after the null check cannot
      // cause a null invocation.
      PropertyChangedEventHandler temp = PropertyChanged;
      if (temp != null)
        temp(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
    #region Variables
    private readonly Components m_components;
    #endregion
  }
}

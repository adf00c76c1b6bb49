/*
 * Lists the document's named views. The constructor walks every view name from the 3D views
 * manager and keeps only names with the "nmvw_" prefix. For each match it adds a node holding the
 * name without the prefix and the view's position in the full list. DataItemsCount ends equal to
 * the number of nodes added, and each node starts inactive.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using IEdw;

namespace edLib.Models
{
    public class NamedViewData : ObservableObject
    {
        #region Fields

        private IEdw_Doc theDoc;
        private IEdw_3DViewsMgr edwNamedViews;
        private readonly ObservableCollection<NamedViewNode> mRootNodes;
        private int mDataItemsCount;
        private NamedViewNode mSelectedNode;

        #endregion

        #region Public  Fields

        public ObservableCollection<NamedViewNode> RootNodes => mRootNodes;

        public NamedViewNode SelectedNode
        {
            get { return mSelectedNode; }
            set
            {
                Set(() => SelectedNode, ref mSelectedNode, value);
            }
        }


        public int DataItemsCount
        {
            get { return mDataItemsCount; }
            set
            {
                Set(() => DataItemsCount, ref mDataItemsCount, value);
            }
        }

        #endregion

        #region Constructors

        public NamedViewData(IEdw_Doc doc)
        {
            mRootNodes = new ObservableCollection<NamedViewNode>();

            theDoc = doc;
            edwNamedViews = theDoc.Get3DViewsMgr();
            // Counts every view, matched or not, so Index is the position in edwNamedViews.Views
            // rather than in RootNodes. For views "a", "nmvw_Front" and "nmvw_Top", the nodes are
            // "Front" at 1 and "Top" at 2.
            var ViewsIndex = 0;
            foreach (var view3d in edwNamedViews.Views)
            {
                if (view3d.StartsWith("nmvw_"))
                {
                    // Five is the length of "nmvw_", so a view named exactly "nmvw_" gives an
                    // empty name.
                    var viewname = view3d.Substring(5);
                    mRootNodes.Add(new NamedViewNode(viewname, ViewsIndex));
                    DataItemsCount++;
                }
                ViewsIndex++;
            }
        }

        #endregion
    }

    public class NamedViewNode : ObservableObject
    {
        #region Fields

        private bool mActive;
        private string mNamedViewName;
        private int mIndex;

        #endregion

        #region Public  Fields

        public bool Active
        {
            get { return mActive; }
            set { Set(() => Active, ref mActive, value); }
        }
        /// <summary>
        /// Unlike Active, these two setters raise no change notification.
        /// </summary>
        public string NamedViewName { get => mNamedViewName; set => mNamedViewName = value; }
        public int Index { get => mIndex; set => mIndex = value; }
        public NamedViewNode NamedViewnode => this;

        #endregion

        #region Constructors

        public NamedViewNode(string namedViewName, int iindex)
        {
            mNamedViewName = namedViewName;
            mIndex = iindex;
            mActive = false;
        }

        #endregion

    }
}

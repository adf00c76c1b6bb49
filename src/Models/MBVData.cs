/*
 * Wraps the document's MBV manager as a bindable list. MBVData asks the document for its manager
 * once, in the constructor, and creates one MBVNode for each name the manager reports.
 * DataItemsCount holds the number of nodes added. Each node starts inactive and keeps its own
 * reference to the same manager. SelectedNode is left unset here for the view to fill in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using IEdw;

namespace edLib.Models
{
    public class MBVData : ObservableObject
    {
        #region Fields

        private IEdw_Doc mTheDoc;
        private IEdw_MBVMgr mEdwMBV;
        private readonly ObservableCollection<MBVNode> mRootNodes;
        private int mDataItemsCount;
        private MBVNode mSelectedNode;

        #endregion

        #region Public  Fields

        public ObservableCollection<MBVNode> RootNodes => mRootNodes;

        public MBVNode SelectedNode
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

        /// <summary>
        /// Order matters here. mRootNodes is created before the loop fills it, and mEdwMBV must
        /// come from the document before HasMBVs is read. When HasMBVs is false the list stays
        /// empty and DataItemsCount stays 0. With three names the count ends at 3, and each
        /// increment goes through the setter and raises a change notification.
        /// </summary>
        public MBVData(IEdw_Doc doc)
        {
            mRootNodes = new ObservableCollection<MBVNode>();

            mTheDoc = doc;
            mEdwMBV = mTheDoc.GetMBVMgr();

            if (mEdwMBV.HasMBVs)
            {
                List<string> mbvs = mEdwMBV.MBVs;

                for (int i = 0; i < mbvs.Count; i++)
                {
                    string mbvName = mbvs[i];
                    mRootNodes.Add(new MBVNode(mbvName, mEdwMBV));
                    DataItemsCount++;
                }
            }
        }

        #endregion
    }

    public class MBVNode : ObservableObject
    {
        #region Fields

        private string mMBVName;
        private bool mActive;
        private readonly IEdw_MBVMgr mMBVmgr;

        #endregion

        #region Public  Fields

        public string MBVName
        {
            get { return mMBVName; }
            set { Set(() => MBVName, ref mMBVName, value); }
        }
        public bool Active
        {
            get { return mActive; }
            set { Set(() => Active, ref mActive, value); }
        }
        public MBVNode mbvnode => this;
        #endregion

        #region Constructors

        public MBVNode()
        {
            mActive = false;
        }

        public MBVNode(string mbvName)
        {
            mMBVName = mbvName;
            mActive = false;
        }

        public MBVNode(string MBVName, IEdw_MBVMgr eMBVmgr)
        {
            mMBVName = MBVName;
            mActive = false;
            mMBVmgr = eMBVmgr;
        }

        #endregion

    }

}

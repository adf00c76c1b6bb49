/*
 * Wraps a document's studies and 3D views in objects that views can bind to. StudyNode copies a
 * study's fields when it is built and grows its child tree one level per call: PopulateSubNodes
 * wraps each child ID through the document's study manager, and ClearSubNodes counts the whole
 * loaded subtree before dropping it. _3DViewsData reads the 3D views manager's view names, skips
 * the first seven, and parses each "3dvw_" name into a _3DViewsNode with its bitmap. RootNodes
 * then filters those nodes by the active configuration each time it is read. Building _3DViewsData
 * also writes to the last entry of BaseWindow.mainWindowCollection, so that collection must
 * already hold a window.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace edLib.Models
{
    public class StudyNode
    {
        #region Properties

        private long mStudyID;
        /// <summary>
        /// Gets or sets the StudyID
        /// </summary>
        public long StudyID
        {
            get { return mStudyID; }
            set
            {
                mStudyID = value;
            }
        }

        private string mStudyName;
        /// <summary>
        /// Gets or sets the StudyName
        /// </summary>
        public string StudyName
        {
            get { return mStudyName; }
            set
            {
                mStudyName = value;
            }
        }

        private long mParentID;
        /// <summary>
        /// Gets or sets the StudyParentID
        /// </summary>
        public long StudyParentID
        {
            get { return mParentID; }
            set
            {
                mParentID = value;
            }
        }

        private List<long> mChildIDs;
        /// <summary>
        /// Gets or sets the StudyChildIDs
        /// </summary>
        public List<long> StudyChildIDs
        {
            get { return mChildIDs; }
            set
            {
                mChildIDs = value;
            }
        }

        /// <summary>
        /// Gets the StudyChildCount
        /// </summary>
        public int StudyChildCount
        {
            // Reads the list supplied by the study at construction, so this and HasChildren need
            // StudyChildIDs to be non-null; the count comes from the IDs, not from the loaded
            // SubNodes.
            get { return mChildIDs.Count; }
        }

        /// <summary>
        /// Gets whether node has children
        /// </summary>
        public bool HasChildren
        {
            get
            {
                if (StudyChildCount > 0) return true;
                else return false;
            }
        }

        /// <summary>
        /// Gets or sets the parent Document
        /// </summary>
        private IEdw.IEdw_Doc mTheDoc;

        /// <summary>
        /// Gets the StudyNode
        /// </summary>
        public StudyNode studynode
        {
            get { return this; }
        }

        private long mHoopsID;
        /// <summary>
        /// Gets or sets the HoopsID
        /// </summary>
        public long HoopsID
        {
            get { return mHoopsID; }
            set
            {
                mHoopsID = value;
            }
        }

        private int mImageID;
        /// <summary>
        /// Gets or sets the ImageID
        /// </summary>
        public int ImageID
        {
            get { return mImageID; }
            set
            {
                mImageID = value;
            }
        }

        private int mSelectedImageID;
        /// <summary>
        /// Gets or sets the SelectedImageID
        /// </summary>
        public int SelectedImageID
        {
            get { return mSelectedImageID; }
            set
            {
                mSelectedImageID = value;
            }
        }

        /// <summary>
        /// Gets or sets the node's children
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<StudyNode> mSubNodes;
        /// <summary>
        /// Gets or sets the sub nodes
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<StudyNode> SubNodes
        {
            get
            {
                return mSubNodes;
            }
        }
        #endregion Properties

        #region Constructor
        public StudyNode(IEdw.IEdw_Study iStudy, IEdw.IEdw_Doc iDoc)
        {
            mStudyID = iStudy.ID;
            mStudyName = iStudy.Name;
            mChildIDs = iStudy.ChildIDs;
            mParentID = iStudy.ParentID;
            mTheDoc = iDoc;
            mHoopsID = iStudy.HoopsID;
            mImageID = iStudy.ImageID;
            mSelectedImageID = iStudy.SelectedImageID;

            // Starts empty; only PopulateSubNodes adds nodes and only ClearSubNodes removes them.
            mSubNodes = new System.Collections.ObjectModel.ObservableCollection<StudyNode>();
        }
        /// <summary>
        /// Populates the node's child nodes
        /// </summary>
        /// <returns>int value of the number of child nodes populated</returns>
        public int PopulateSubNodes()
        {
            // Existing sub nodes are not cleared first, so a second call without ClearSubNodes
            // adds each child again.
            try
            {
                IEdw.IEdw_StudyMgr studyMgr = mTheDoc.GetStudyMgr();
                List<long> nChildIDs = this.mChildIDs;

                for (int i = 0; i < nChildIDs.Count; i++)
                {
                    // Each child is built with an empty SubNodes, so grandchildren appear only
                    // after PopulateSubNodes is called on that child.
                    IEdw.IEdw_Study iStudy = studyMgr.WrapID(nChildIDs[i]);
                    this.mSubNodes.Add(new StudyNode(iStudy, mTheDoc));
                }

                // On success this equals the number of nodes just added. On a SecurityException
                // the message goes to the console and 0 is returned, even if some children were
                // added before the failure; other exception types propagate.
                return nChildIDs.Count;
            }
            catch (System.Security.SecurityException e)
            {
                System.Console.WriteLine(e.Message);
                return 0;
            }
        }

        public int ClearSubNodes()
        {
            // Counted before Clear because afterwards the subtree is no longer reachable. Example:
            // two children, one of which has three loaded children, gives 2 + 3 = 5.
            int count = CountSubNodes(this);

            this.mSubNodes.Clear();

            return count;
        }

        /// <summary>
        /// Depth-first recursion over loaded SubNodes only; IDs that were never populated are not
        /// counted.
        /// </summary>
        private int CountSubNodes(StudyNode nodeHolder)
        {
            int retVal = nodeHolder.mSubNodes.Count;

            foreach (StudyNode thisNode in nodeHolder.mSubNodes)
            {
                retVal += CountSubNodes(thisNode);
            }

            return retVal;
        }
        #endregion Constructor
    }

    /// <summary>
    /// Builds the list of 3D view nodes for one document and raises change notifications for
    /// SelectedNode, DataItemsCount and Has3dviewsInActiveConfig through MvvmLight's Set.
    /// </summary>
    public class _3DViewsData : ObservableObject
    {
        private IEdw.IEdw_Doc theDoc;
        private IEdw.IEdw_3DViewsMgr edw3DViews;
        private System.Collections.ObjectModel.ObservableCollection<_3DViewsNode> mRootNodes;
        private int mDataItemsCount;
        private bool mIsOldFileConfig;
        private _3DViewsNode mSelectedNode;
        private readonly bool m_ShowAll3dViews;
        public bool Has3dviewsInActiveConfig
        {
            get { return mHas3dviewsInActiveConfig; }
            set { Set(() => Has3dviewsInActiveConfig, ref mHas3dviewsInActiveConfig, value); }
        }
        private bool mHas3dviewsInActiveConfig;
        public _3DViewsNode SelectedNode
        {
            get { return mSelectedNode; }
            set { Set(() => SelectedNode, ref mSelectedNode, value); }
        }

        public int DataItemsCount
        {
            get { return mDataItemsCount; }
            set
            {
                Set(() => DataItemsCount, ref mDataItemsCount, value);
            }
        }

        /// <summary>
        /// Set to true in the constructor when any parsed view has the configuration suffix
        /// "oldfilenocfg"; it is never reset to false.
        /// </summary>
        public bool IsOldFileConfig
        {
            get { return mIsOldFileConfig; }
            private set
            {
                mIsOldFileConfig = value;
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<_3DViewsNode> RootNodes
        {
            get
            {
                // With show-all or an old-file configuration, the stored collection is returned,
                // so changes to it are visible to callers.
                if (m_ShowAll3dViews)
                {
                    return mRootNodes;
                }

                if (mIsOldFileConfig)
                {
                    return mRootNodes;
                }

                // Otherwise each read builds a new collection, so adding to or removing from the
                // result does not change mRootNodes. No change notification is raised when the
                // active configuration changes.
                System.Collections.ObjectModel.ObservableCollection<_3DViewsNode> rootNodes = new System.Collections.ObjectModel.ObservableCollection<_3DViewsNode>();
                foreach (_3DViewsNode _3DviewNode in mRootNodes)
                {
                    // The node's associated name is the configuration suffix parsed in the
                    // constructor, compared by exact string equality.
                    if (_3DviewNode._3DViewsAssociatedwithActiveConfigNm == theDoc.GetConfigMgr().ActiveConfig.Name)
                    {
                        rootNodes.Add(_3DviewNode);
                    }
                }
                return rootNodes;
            }
        }
        public _3DViewsData(IEdw.IEdw_Doc doc, bool f_showAll = false)
        {
            mRootNodes = new System.Collections.ObjectModel.ObservableCollection<_3DViewsNode>();
            m_ShowAll3dViews = f_showAll;

            theDoc = doc;

            edw3DViews = theDoc.Get3DViewsMgr();

            // i counts every entry in Views, including skipped ones, and becomes the node's index.
            // j counts bitmap slots and advances only for "3dvw_" names after the first seven.
            int i = 0;
            int j = 0;
            foreach (string viewName in edw3DViews.Views)
            {
                // The first seven entries are skipped whatever their names are, while i still
                // advances past them.
                if (i < 7)
                {
                    i++;
                    continue;
                }

                if (viewName.StartsWith("3dvw_"))
                {
                    string _3DviewName;
                    string _3DviewConfigName;
                    System.Windows.Controls.Image view3dImage = new System.Windows.Controls.Image();
                    bool _3DViewsIsOrphaned = false;

                    // Example: "3dvw_Front_Default" gives the config name "Default" and
                    // _3DviewName "3dvw_Front", which becomes "Front" after Substring(5). A name
                    // whose only underscore is the prefix's leaves _3DviewName as "3dvw", and
                    // Substring(5) then throws.
                    int lastIndex = viewName.LastIndexOf("_");
                    _3DviewConfigName = viewName.Substring(lastIndex + 1, viewName.Length - lastIndex - 1);
                    if (_3DviewConfigName == "oldfilenocfg")
                    {
                        mIsOldFileConfig = true;
                    }

                    // An orphaned view is not listed, but j still advances, so orphaned and listed
                    // views each use up one bitmap index.
                    if (_3DviewConfigName.LastIndexOf("#orphaned##") != -1)
                    {
                        _3DViewsIsOrphaned = true;
                        j++;
                    }

                    _3DviewName = viewName.Substring(0, lastIndex);

                    if (!_3DViewsIsOrphaned)
                    {
                        // Post-increment: the bitmap at the current j is fetched, then j moves on.
                        view3dImage = Utilities.ToWpfImage(edw3DViews.GetBitmap(j++));
                        // The parsed config name is passed both as the associated active-config
                        // name and as the config name. The orphaned flag is always false at this
                        // point.
                        _3DViewsNode _3DviewNode = new _3DViewsNode(_3DviewName.Substring(5), view3dImage, i, edw3DViews, _3DViewsIsOrphaned, _3DviewConfigName, _3DviewConfigName);
                        mRootNodes.Add(_3DviewNode);
                        // Goes through the property setter, so one change notification is raised
                        // per added node.
                        DataItemsCount++;
                    }
                }
                i++;
            }
            // Reflects the full unfiltered list, whatever RootNodes would return.
            BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1].DocProps.Has3DViews = mRootNodes.Count > 0 ? true : false;

            // Taken from the active configuration object itself, not derived from the parsed view
            // names.
            Has3dviewsInActiveConfig = theDoc.GetConfigMgr().ActiveConfig.Has3dViews;
        }
    }
    /// <summary>
    /// Holds one 3D view's display data; its properties raise no change notifications.
    /// </summary>
    public class _3DViewsNode
    {
        private string m_3dViewName;
        public string _3dViewName
        {
            get { return m_3dViewName; }
            set
            {
                m_3dViewName = value;
            }
        }

        private int m_3dViewIndex;
        public int _3dViewIndex
        {
            get { return m_3dViewIndex; }
            set
            {
                m_3dViewIndex = value;
            }
        }
        private System.Windows.Controls.Image m_3dViewImage;
        public System.Windows.Controls.Image _3dViewImage
        {
            get { return m_3dViewImage; }
            set
            {
                m_3dViewImage = value;
            }
        }
        public _3DViewsNode _3dviewnode
        {
            get { return this; }
        }

        /// <summary>
        /// Only the name is set; the index is 0, the image and config names are null, and the node
        /// is not orphaned.
        /// </summary>
        public _3DViewsNode()
        {
            this.m_3dViewName = "Play Views";
        }

        /// <summary>
        /// "Orphaned" because they no longer have a unique 3D bookmark association
        /// </summary>
        private bool m_3DViewsIsOrphaned;
        public bool _3DViewsIsOrphaned
        {
            get { return m_3DViewsIsOrphaned; }
            set
            {
                m_3DViewsIsOrphaned = value;
            }
        }
        private string m_3DViewsAssociatedwithActiveConfigNm;
        public string _3DViewsAssociatedwithActiveConfigNm
        {
            get { return m_3DViewsAssociatedwithActiveConfigNm; }
            set
            {
                m_3DViewsAssociatedwithActiveConfigNm = value;
            }
        }
        private string _3dviewconfigname;
        public string _3dviewConfigName
        {
            get { return _3dviewconfigname; }
            set
            {
                _3dviewconfigname = value;
            }
        }

        /// <summary>
        /// Neither constructor assigns this field, so it stays null unless it is set from outside.
        /// </summary>
        public IEdw.IEdw_3DViewsMgr _3DViewsMgr;

        public _3DViewsNode(string _3dviewname, System.Windows.Controls.Image img, int index, IEdw.IEdw_3DViewsMgr edw3DViews,
               bool f_IsOrphaned, string f_AssociatedwithActiveConfigNm, string f_3dviewConfigName)
        {
            _3dViewName = _3dviewname;
            _3dViewImage = img;
            _3dViewIndex = index;
            _3DViewsIsOrphaned = f_IsOrphaned;
            _3DViewsAssociatedwithActiveConfigNm = f_AssociatedwithActiveConfigNm;
            _3dviewConfigName = f_3dviewConfigName;
        }
    }
}

/*
 * Builds bindable models of a document's study data. FixtureData, ForceData and PressureData each
 * ask the study manager whether it has that kind of item. Each then fills a flat list with one
 * active node per name, counts the nodes, and reports through a ref Visibility argument whether
 * the matching panel should show. StudyData instead builds a tree: it wraps the manager's root
 * node and walks child IDs depth-first. Later, callers can grow or shrink a node's children, and
 * DataItemsCount follows the counts those calls return.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using IEdw;

namespace edLib.Models
{
    public class FixtureData : ObservableObject
    {
        #region Fields

        private IEdw_Doc theDoc;
        private IEdw_StudyMgr edwStudies;
        private readonly ObservableCollection<FixtureNode> mRootNodes;
        private int mDataItemsCount;
        private FixtureNode mSelectedNode;

        #endregion

        #region Public  Fields

        public ObservableCollection<FixtureNode> RootNodes => mRootNodes;

        public FixtureNode SelectedNode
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
        /// The ref argument is written on both paths: Visible when the manager reports fixtures,
        /// Collapsed otherwise. Whatever the caller's variable held is overwritten. As a ref
        /// argument it must still be definitely assigned before the call, and it cannot be a
        /// property.
        /// </summary>
        public FixtureData(IEdw_Doc doc, ref System.Windows.Visibility Fixtures_Visibility)
        {
            mRootNodes = new ObservableCollection<FixtureNode>();

            theDoc = doc;
            edwStudies = theDoc.GetStudyMgr();
            if (edwStudies.HasFixtures)
            {
                Fixtures_Visibility = System.Windows.Visibility.Visible;
                List<string> fixtures = edwStudies.Fixtures;

                for (int i = 0; i < fixtures.Count; i++)
                {
                    string fixName = fixtures[i];
                    mRootNodes.Add(new FixtureNode(fixName));
                    // Each add raises the count through the setter. With four fixture names
                    // DataItemsCount ends at 4 after four notifications; with none it stays 0.
                    DataItemsCount++;
                }
            }
            else
                Fixtures_Visibility = System.Windows.Visibility.Collapsed;

        }

        #endregion
    }

    /// <summary>
    /// Fixture nodes start active from either constructor, as do force and pressure nodes below.
    /// </summary>
    public class FixtureNode : ObservableObject
    {
        #region Fields

        private string mFixtureName;
        private bool mActive;

        #endregion

        #region Public  Fields

        /// <summary>
        /// FixtureName's setter stores the value without raising PropertyChanged, so a rename does
        /// not reach bound views; Active does notify.
        /// </summary>
        public string FixtureName { get => mFixtureName; set => mFixtureName = value; }
        public bool Active
        {
            get { return mActive; }
            set { Set(() => Active, ref mActive, value); }
        }
        public FixtureNode fixturenode => this;

        #endregion

        #region Constructors

        public FixtureNode()
        {
            mActive = true;
        }
        public FixtureNode(string fixtureName)
        {
            mFixtureName = fixtureName;
            mActive = true;
        }

        #endregion
    }

    public class ForceData : ObservableObject
    {
        #region Fields

        private IEdw_Doc theDoc;
        private IEdw_StudyMgr edwStudies;
        private readonly ObservableCollection<ForceNode> rootNodes;
        private int mDataItemsCount;
        private ForceNode mSelectedNode;
        #endregion

        #region Public  Fields

        public ObservableCollection<ForceNode> RootNodes => rootNodes;

        public ForceNode SelectedNode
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
        /// Same pattern as FixtureData, keyed on HasForces and the Forces list. The ref argument is
        /// set to Visible or Collapsed on every path.
        /// </summary>
        public ForceData(IEdw_Doc doc,ref System.Windows.Visibility Forces_Visibility)
        {
            rootNodes = new ObservableCollection<ForceNode>();

            theDoc = doc;
            edwStudies = theDoc.GetStudyMgr();
            if (edwStudies.HasForces)
            {
                Forces_Visibility = System.Windows.Visibility.Visible;
                List<string> forces = edwStudies.Forces;

                for (int i = 0; i < forces.Count; i++)
                {
                    string forceName = forces[i];
                    rootNodes.Add(new ForceNode(forceName));
                    DataItemsCount++;
                }
            }
            else
                Forces_Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

    }

    public class ForceNode : ObservableObject
    {
        #region Fields

        private string mForceName;
        private bool mActive;

        #endregion

        #region Public  Fields

        /// <summary>
        /// As with FixtureName, this name setter does not notify; PressureName's setter does.
        /// </summary>
        public string ForceName
        {
            get { return mForceName; }
            set { mForceName = value; }
        }
        public bool Active
        {
            get { return mActive; }
            set { Set(() => Active, ref mActive, value); }
        }
        public ForceNode forcenode => this;
        #endregion

        #region Constructors

        public ForceNode()
        {
            // The parameterless constructor gives the node a fixed name instead of leaving it
            // null.
            mForceName = "Play Views";
            mActive = true;
        }
        public ForceNode(string forceName)
        {
            mForceName = forceName;
            mActive = true;
        }

        #endregion
    }



    public class PressureData : ObservableObject
    {
        #region Fields

        private IEdw_Doc theDoc;
        private IEdw_StudyMgr edwStudies;
        private readonly ObservableCollection<PressureNode> mRootNodes;
        private int mDataItemsCount;
        private PressureNode mSelectedNode;

        #endregion

        #region Public  Fields

        public ObservableCollection<PressureNode> RootNodes => mRootNodes;

        public PressureNode SelectedNode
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
        /// Same pattern for pressures. When HasPressures is true the argument becomes Visible and
        /// one node is added per name; otherwise it becomes Collapsed and the list stays empty.
        /// </summary>
        public PressureData(IEdw_Doc doc,ref System.Windows.Visibility Pressures_Visibility)
        {
            mRootNodes = new ObservableCollection<PressureNode>();

            theDoc = doc;
            edwStudies = theDoc.GetStudyMgr();
            if (edwStudies.HasPressures)
            {
                Pressures_Visibility = System.Windows.Visibility.Visible;
                List<string> pressures = edwStudies.Pressures;

                for (int i = 0; i < pressures.Count; i++)
                {
                    string pressureName = pressures[i];
                    mRootNodes.Add(new PressureNode(pressureName));
                    DataItemsCount++;
                }
            }
            else
                Pressures_Visibility = System.Windows.Visibility.Collapsed;
        }

        #endregion
    }

    public class PressureNode : ObservableObject
    {
        #region Fields

        private string mPressureName;
        private bool mActive;

        #endregion

        #region Public  Fields

        public string PressureName
        {
            get { return mPressureName; }
            set { Set(() => PressureName, ref mPressureName, value); }
        }
        public bool Active
        {
            get { return mActive; }
            set { Set(() => Active, ref mActive, value); }
        }
        public PressureNode pressureNode => this;
        #endregion

        #region Constructors

        public PressureNode()
        {
            mPressureName = "Play Views";
            mActive = true;
        }
        public PressureNode(string pressureName)
        {
            mPressureName = pressureName;
            mActive = true;
        }

        #endregion
    }

    public class StudyData : ObservableObject
    {
        #region Fields

        private IEdw_Doc mTheDoc;
        private IEdw_StudyMgr mEdwStudyMgr;
        private readonly ObservableCollection<StudyNode> mRootNodes;
        private int mDataItemsCount;
        private readonly StudyNode mCurNode;

        #endregion

        #region Public  Fields

        public ObservableCollection<StudyNode> RootNodes => mRootNodes;

        public StudyNode SelectedNode
        {
            get { return mCurNode; }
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
        /// mEdwStudyMgr must be assigned before PopulateStudySubNodes runs, because that method
        /// wraps each child ID through it. After construction RootNodes holds one entry, the
        /// wrapped root. DataItemsCount is not touched here, so it starts at 0 whatever the size of
        /// the tree.
        /// </summary>
        public StudyData(IEdw_Doc iDoc)
        {
            mTheDoc = iDoc;

            mRootNodes = new ObservableCollection<StudyNode>();
            mEdwStudyMgr = mTheDoc.GetStudyMgr();

            StudyNode rootNode = new StudyNode(mEdwStudyMgr.GetRootNode(), mTheDoc);
            mRootNodes.Add(rootNode);

            PopulateStudySubNodes(rootNode);
        }

        /// <summary>
        /// Works depth-first. Each child ID is wrapped into a StudyNode and added to the parent's
        /// SubNodes, and the method recurses into that node only when its StudyChildCount is above
        /// zero. So a root with children A and B, where A has a child A1, is filled as A, A1, then
        /// B. Recursion depth follows tree depth.
        /// </summary>
        private void PopulateStudySubNodes(StudyNode iStudyNode)
        {
            List<long> childIDs = iStudyNode.StudyChildIDs;
            for (int i = 0; i < childIDs.Count; i++)
            {
                long childID = childIDs[i];

                StudyNode subNode = new StudyNode(mEdwStudyMgr.WrapID(childID), mTheDoc);
                iStudyNode.SubNodes.Add(subNode);
                if (subNode.StudyChildCount > 0)
                    PopulateStudySubNodes(subNode);
            }
        }


        /// <summary>
        /// Adds whatever int the node's own PopulateSubNodes returns. The count reflects only what
        /// this call and ClearSubNodes report, not the tree built in the constructor.
        /// </summary>
        public void PopulateSubNodes(StudyNode nodeHolder)
        {
            DataItemsCount += nodeHolder.PopulateSubNodes();
        }

        /// <summary>
        /// Subtracts the int the node's ClearSubNodes returns, the reverse of PopulateSubNodes. If
        /// both calls on one node report the same number, the pair leaves DataItemsCount where it
        /// started.
        /// </summary>
        public void ClearSubNodes(StudyNode nodeHolder)
        {
            DataItemsCount -= nodeHolder.ClearSubNodes();
        }

        private void OnSelectionChanged()
        {

        }
        #endregion
    }
}

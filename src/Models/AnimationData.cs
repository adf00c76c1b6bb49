/*
 * Builds the bindable animation list for one document. The constructor fills RootNodes once, from
 * the document's animation manager, and records the count. StandardViewsSelected and IsPlaying are
 * plain observable flags for the views that bind to them, and AnimationNode carries only a display
 * name.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using IEdw;

namespace edLib.Models
{
    /// <summary>
    /// The animations list of one document: entry 0 plays the standard views, then one entry per
    /// animation the animation manager names.
    /// </summary>
    public class AnimationData : ObservableObject
    {
        #region Fields

        private readonly ObservableCollection<AnimationNode> mRootNodes;
        private int mDataItemsCount;
        private bool mStandardViewsSelected;
        private bool mIsPlaying;

        #endregion

        #region Public  Fields

        public ObservableCollection<AnimationNode> RootNodes => mRootNodes;

        public int DataItemsCount
        {
            get { return mDataItemsCount; }
            // The setter is private, so only the constructor sets the count.
            private set { Set(() => DataItemsCount, ref mDataItemsCount, value); }
        }

        public bool StandardViewsSelected
        {
            get { return mStandardViewsSelected; }
            set { Set(() => StandardViewsSelected, ref mStandardViewsSelected, value); }
        }

        public bool IsPlaying
        {
            get { return mIsPlaying; }
            set { Set(() => IsPlaying, ref mIsPlaying, value); }
        }

        #endregion

        #region Constructors

        public AnimationData(IEdw_Doc doc)
        {
            mRootNodes = new ObservableCollection<AnimationNode>();
            // Entry 0 is always added, so DataItemsCount is at least 1 even when the manager names
            // no animations; with two named animations it is 3.
            mRootNodes.Add(new AnimationNode { AnimationName = "Standard Views" });
            foreach (string animationName in doc.GetAnimationMgr().Animations)
            {
                mRootNodes.Add(new AnimationNode { AnimationName = animationName });
            }
            // The count is set once, after filling, so later changes to RootNodes do not update
            // it.
            DataItemsCount = mRootNodes.Count;
        }

        #endregion
    }

    public class AnimationNode : ObservableObject
    {
        private string mAnimationName;

        public string AnimationName
        {
            get { return mAnimationName; }
            set { Set(() => AnimationName, ref mAnimationName, value); }
        }
    }
}

/*
 * Serves as the binding surface of the animations panel: selection state, the playing flag and
 * eight commands. The constructor creates an AnimationsSVC with this view model and the view, and
 * the service supplies the commands through the public setters, so each command property is null
 * until the service assigns it. IsPlaying holds no state of its own and reads and writes through
 * AnimationData.
 */
using GalaSoft.MvvmLight;
using edLib.Models;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    /// <summary>
    /// The animations panel: the list of the document's animations, the play controls, the loop
    /// mode and the speed.
    /// </summary>
    public class AnimationsVM : ObservableObject
    {
        #region Fields

        /// <summary>
        /// Replacing this raises change for AnimationData only; a binding on IsPlaying refreshes
        /// only when IsPlaying itself is set.
        /// </summary>
        private AnimationData mAnimationData;
        /// <summary>
        /// Starts at -1, the WPF selector value for no selection, so nothing is picked before the
        /// list is filled.
        /// </summary>
        private int mList_Animations_SelectedIndex = -1;
        private AnimationNode mList_Animations_SelectedItem;
        /// <summary>
        /// Each command field holds whatever the service assigns; the setters raise PropertyChanged
        /// so that controls bound before the assignment still pick up the command.
        /// </summary>
        private RelayCommand mStepBackOrReset_Clicked;
        private RelayCommand mPlay_Clicked;
        private RelayCommand mPause_Clicked;
        private RelayCommand mStepNext_Clicked;
        private RelayCommand mAnimationsList_SelectionChanged;
        private RelayCommand mAnimationsList_MouseDoubleClick;
        private RelayCommand mMode_SelectionChanged;
        private RelayCommand mSpeed_SelectionChanged;

        #endregion

        #region Public  Fields

        public AnimationData AnimationData
        {
            get { return mAnimationData; }
            set { Set(() => AnimationData, ref mAnimationData, value); }
        }

        public int List_Animations_SelectedIndex
        {
            get { return mList_Animations_SelectedIndex; }
            set { Set(() => List_Animations_SelectedIndex, ref mList_Animations_SelectedIndex, value); }
        }

        public AnimationNode List_Animations_SelectedItem
        {
            get { return mList_Animations_SelectedItem; }
            set { Set(() => List_Animations_SelectedItem, ref mList_Animations_SelectedItem, value); }
        }

        /// <summary>
        /// The playing state of the document's list, which the play buttons set too.
        /// </summary>
        public bool IsPlaying
        {
            // With no AnimationData the getter gives false, so a binding reads as stopped before a
            // document's list exists.
            get { return AnimationData != null && AnimationData.IsPlaying; }
            set
            {
                if (AnimationData != null)
                    AnimationData.IsPlaying = value;
                // Raised on every set, even when AnimationData is null or the value is unchanged,
                // so bound controls re-read IsPlaying after each play or pause.
                RaisePropertyChanged(() => IsPlaying);
            }
        }

        public RelayCommand StepBackOrReset_Clicked
        {
            get { return mStepBackOrReset_Clicked; }
            set { Set(() => StepBackOrReset_Clicked, ref mStepBackOrReset_Clicked, value); }
        }

        public RelayCommand Play_Clicked
        {
            get { return mPlay_Clicked; }
            set { Set(() => Play_Clicked, ref mPlay_Clicked, value); }
        }

        public RelayCommand Pause_Clicked
        {
            get { return mPause_Clicked; }
            set { Set(() => Pause_Clicked, ref mPause_Clicked, value); }
        }

        public RelayCommand StepNext_Clicked
        {
            get { return mStepNext_Clicked; }
            set { Set(() => StepNext_Clicked, ref mStepNext_Clicked, value); }
        }

        public RelayCommand AnimationsList_SelectionChanged
        {
            get { return mAnimationsList_SelectionChanged; }
            set { Set(() => AnimationsList_SelectionChanged, ref mAnimationsList_SelectionChanged, value); }
        }

        public RelayCommand AnimationsList_MouseDoubleClick
        {
            get { return mAnimationsList_MouseDoubleClick; }
            set { Set(() => AnimationsList_MouseDoubleClick, ref mAnimationsList_MouseDoubleClick, value); }
        }

        public RelayCommand Mode_SelectionChanged
        {
            get { return mMode_SelectionChanged; }
            set { Set(() => Mode_SelectionChanged, ref mMode_SelectionChanged, value); }
        }

        public RelayCommand Speed_SelectionChanged
        {
            get { return mSpeed_SelectionChanged; }
            set { Set(() => Speed_SelectionChanged, ref mSpeed_SelectionChanged, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The view model keeps no reference to the service; the service reaches back through the
        /// two arguments it is given.
        /// </summary>
        public AnimationsVM(Animations view)
        {
            // The service is kept alive by the commands it hands to this view model.
            new AnimationsSVC(this, view);
        }

        #endregion
    }
}

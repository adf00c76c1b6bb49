/*
 * Drives the animation panel's playback controls against the current document's animation and
 * viewing managers. The constructor binds the view model's commands to this class's handlers and
 * listens for document messages sent with the panel's view as token. SetDocument builds
 * AnimationData for each document, caches it, and subscribes to the document's start, completion
 * and view-change events. List index 0 stands for the standard views, which play through the
 * viewing manager. Later entries name animations, which play through the animation manager. Speed
 * and loop mode chosen in the combo boxes are kept in fields so that every later Play applies them
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Messaging;
using edLib.ViewModels;
using IEdw;
using edLib.Views;
using edLib.Models;


namespace edLib.Services
{
    public class AnimationsSVC
    {  
        AnimationsVM mAnimationsVM;
        private Animations mAnimationsView;
        IEdw_Doc theDoc;
        /// <summary>
        /// Last chosen speed and loop mode. bPlay_Execute copies both onto the animation manager
        /// before each play, so a choice made while one animation was selected carries over to the
        /// next one. They start at 1.0 and index 0.
        /// </summary>
        private float mSpeed = 1.0f;
        private int mLoopType;
        
        /// <summary>
        /// AnimationData per document, so switching back restores a document's state instead of
        /// rebuilding it. SetDocument adds entries, and SetDocument(null) removes the current one.
        /// </summary>
        private Dictionary<IEdw_Doc, AnimationData> DataContextDictionary;

        public AnimationsSVC(AnimationsVM animationsVM, Animations animationsView)
        {
            mAnimationsVM = animationsVM;
            mAnimationsView = animationsView;
            DataContextDictionary = new Dictionary<IEdw_Doc, AnimationData>();

            // With the view as token, only messages sent with this same view as token reach these
            // handlers.
            Messenger.Default.Register<SetDocumentMsg>(this, mAnimationsView,SetDocument_Execute);
            Messenger.Default.Register<SwitchDataContextMsg>(this, mAnimationsView, SwitchDataContext_Execute);
            Messenger.Default.Register<UnregisterMsg>(this, mAnimationsView, (action) => Messenger.Default.Unregister(this));

            // The playback commands can always execute; each handler guards against an empty
            // selection itself.
            mAnimationsVM.StepBackOrReset_Clicked = new RelayCommand(bStepBackOrReset_Execute, (Predicate)=> true );
            mAnimationsVM.Play_Clicked = new RelayCommand(bPlay_Execute, (Predicate) => true);
            mAnimationsVM.Pause_Clicked  = new RelayCommand(bPause_Execute, (Predicate) => true);
            mAnimationsVM.StepNext_Clicked = new RelayCommand(bStepNext_Execute, (Predicate) => true);

            mAnimationsVM.AnimationsList_SelectionChanged = new RelayCommand(AnimationsList_SelectionChanged_Execute);
            mAnimationsVM.AnimationsList_MouseDoubleClick = new RelayCommand(AnimationsList_MouseDoubleClick_Execute);
            mAnimationsVM.Mode_SelectionChanged = new RelayCommand(Mode_SelectionChanged_Execute);
            mAnimationsVM.Speed_SelectionChanged = new RelayCommand(Speed_SelectionChanged_Execute);
           
        }

        void SetDocument_Execute(SetDocumentMsg SetDocumentMsg)
        {
            SetDocument(DocumentContext.Doc);
        }

        public void SetDocument(IEdw_Doc doc)
        {
            if (doc == null)
            {
                if (theDoc != null)
                {
                    theDoc.GetAnimationMgr().OnAnimationCompleted -= new IEdw_AnimationMgr.AnimationCompleteDelegate(Animation_Completed);
                    theDoc.GetAnimationMgr().OnAnimationStarted -= new IEdw_AnimationMgr.AnimationStartDelegate(Animation_Started);
                    theDoc.GetViewingMgr().OnViewChangeCompleted -= new IEdw_ViewingMgr.ViewChangeCompleteDelegate(OnViewChangeFinished);
                    DataContextDictionary[theDoc] = null;
                    DataContextDictionary.Remove(theDoc);
                }
                theDoc = null;
                return;
            }

            theDoc = doc;
            mAnimationsVM.AnimationData = new AnimationData(theDoc);
            if (DataContextDictionary != null)
            {
                // Dictionary.Add throws for a document that is already cached, so a document must
                // be cleared with SetDocument(null) before it is set again.
                DataContextDictionary.Add(theDoc, mAnimationsVM.AnimationData);
            }

            // These keep the view model's IsPlaying in step with playback that starts or ends in
            // the document itself, not only through this panel's buttons.
            theDoc.GetAnimationMgr().OnAnimationCompleted += new IEdw_AnimationMgr.AnimationCompleteDelegate(Animation_Completed);
            theDoc.GetAnimationMgr().OnAnimationStarted += new IEdw_AnimationMgr.AnimationStartDelegate(Animation_Started);
            theDoc.GetViewingMgr().OnViewChangeCompleted += new IEdw_ViewingMgr.ViewChangeCompleteDelegate(OnViewChangeFinished);

            // The flag is set directly as well, so standard views mode holds even when the list is
            // empty.
            if (mAnimationsVM.AnimationData.DataItemsCount > 0)
                mAnimationsVM.List_Animations_SelectedIndex = 0;
            mAnimationsVM.AnimationData.StandardViewsSelected = true;
        }

        void SwitchDataContext_Execute(SwitchDataContextMsg SwitchDataContextMsg)
        {
            // Nothing is built here. A cached document gets its AnimationData back, while an
            // uncached one leaves the previous data in the view model even though theDoc already
            // points at the new document.
            theDoc = DocumentContext.Doc;
            if (DataContextDictionary != null && DataContextDictionary.ContainsKey(theDoc))
                mAnimationsVM.AnimationData = DataContextDictionary[theDoc];
        }

        /// <summary>
        /// Document events write the view model's IsPlaying, while the command handlers below write
        /// AnimationData.IsPlaying, which is a separate member.
        /// </summary>
        void OnViewChangeFinished()
        {
            mAnimationsVM.IsPlaying = false;
        }

        void Animation_Started()
        {
            mAnimationsVM.IsPlaying = true;
        }

        void Animation_Completed()
        {
            mAnimationsVM.IsPlaying = false;
        }
        void AnimationsList_SelectionChanged_Execute(object obj)
        {
            if (mAnimationsVM.List_Animations_SelectedIndex == -1 || mAnimationsVM.List_Animations_SelectedItem == null)
                return;

            // Any playback is paused before the mode flips, so views and an animation do not keep
            // running across the switch.
            bPause_Execute(null);
           
            // Only index 0 means standard views. This flag decides which manager Play, Pause and
            // StepBack use.
            if(mAnimationsVM.List_Animations_SelectedIndex == 0)  //standard views selected
            {
                mAnimationsVM.AnimationData.StandardViewsSelected = true;
            }
            else
            {
                mAnimationsVM.AnimationData.StandardViewsSelected = false;
            }

        }
        void AnimationsList_MouseDoubleClick_Execute(object obj)
        {
            if (mAnimationsVM.List_Animations_SelectedIndex == -1 || mAnimationsVM.List_Animations_SelectedItem == null)
                return;
            // AnimationData.IsPlaying, as set by bPlay_Execute and bPause_Execute, decides whether
            // a double-click pauses or plays.
            if (mAnimationsVM.AnimationData.IsPlaying)
            {
                bPause_Execute(obj);
            }
            else
            {
                bPlay_Execute(obj);
            }
        }
        void bPlay_Execute(object obj)
        {
            if (mAnimationsVM.AnimationData.StandardViewsSelected == false)
            {
                if (mAnimationsVM.List_Animations_SelectedIndex == -1 || mAnimationsVM.List_Animations_SelectedItem == null)
                    return;

                if (mAnimationsVM.List_Animations_SelectedIndex == 0) //standard view was selected
                {
                    theDoc.GetAnimationMgr().Stop();
                    IEdw_ViewingMgr viewingMgr = theDoc.GetViewingMgr();
                    viewingMgr.ViewsStop();
                    viewingMgr.ViewsPlay();

                }
                else //animations selected
                {
                    // The active name is set first because speed, loop type, Stop and Play all
                    // apply to the active animation. For example, speed index 3 chosen earlier
                    // gives mSpeed 2.0, and this play runs at 2.0.
                    IEdw_AnimationMgr animationMgr = theDoc.GetAnimationMgr();
                    animationMgr.ActiveAnimationName = mAnimationsVM.List_Animations_SelectedItem.AnimationName;
                    animationMgr.Speed = mSpeed;
                    animationMgr.LoopType = mLoopType;
                    animationMgr.Stop();
                    animationMgr.Play();
                }
            }
            else
            {
                IEdw_ViewingMgr viewingMgr = theDoc.GetViewingMgr();
                viewingMgr.ViewsStop();
                viewingMgr.ViewsPlay();
            }
        
            // An empty selection returns early above, which leaves IsPlaying unchanged.
            mAnimationsVM.AnimationData.IsPlaying = true;
        }
        void bPause_Execute(object obj)
        {
            if (mAnimationsVM.AnimationData.StandardViewsSelected == false)
            {
                if (mAnimationsVM.List_Animations_SelectedIndex == -1 || mAnimationsVM.List_Animations_SelectedItem == null)
                    return;
                // After the guard the index is at least 0, so this branch stops both the views and
                // the animation.
                if (mAnimationsVM.List_Animations_SelectedIndex >= 0)
                {
                    theDoc.GetViewingMgr().ViewsStop();
                    theDoc.GetAnimationMgr().Stop();
                }
            }
            else
            {
                theDoc.GetViewingMgr().ViewsStop();
            }
            mAnimationsVM.AnimationData.IsPlaying = false;
        }
        void bStepNext_Execute(object obj)
        {
            theDoc.GetViewingMgr().ViewsNext();
            mAnimationsVM.AnimationData.IsPlaying = true;
        }
        void bStepBackOrReset_Execute(object obj)
        {
            // In standard views mode this steps back one view. Otherwise it makes the selected
            // animation active, resets it, and leaves IsPlaying as it was.
            if (mAnimationsVM.AnimationData.StandardViewsSelected)
            {
                theDoc.GetViewingMgr().ViewsPrevious();
                mAnimationsVM.AnimationData.IsPlaying = true;
            }
            else
            {
                if (mAnimationsVM.List_Animations_SelectedIndex == -1 || mAnimationsVM.List_Animations_SelectedItem == null)
                    return;
               
                IEdw_AnimationMgr animationMgr = theDoc.GetAnimationMgr();
                animationMgr.ActiveAnimationName = mAnimationsVM.List_Animations_SelectedItem.AnimationName;
                animationMgr.Reset();
            }
        }

        private void Mode_SelectionChanged_Execute(object obj)
        {
            // Reads the list and combo box from the view rather than from the view model. A
            // missing selection in either means nothing is applied.
            if (mAnimationsView.List_Animations.SelectedIndex == -1 || mAnimationsView.List_Animations.SelectedItem == null ||
                mAnimationsView.cbMode.SelectedIndex == -1 || mAnimationsView.cbMode.SelectedItem == null)
                return;

            AnimationNode selectedItem = (AnimationNode)mAnimationsView.List_Animations.SelectedItem;

            IEdw_AnimationMgr animationMgr = theDoc.GetAnimationMgr();
            animationMgr.ActiveAnimationName = selectedItem.AnimationName;

            // The combo index is passed as the loop type, so the combo's item order must match the
            // manager's loop values.
            mLoopType = mAnimationsView.cbMode.SelectedIndex;
            animationMgr.LoopType = mLoopType;
        }
        private void Speed_SelectionChanged_Execute(object obj)
        {
            if (mAnimationsView.List_Animations.SelectedIndex == -1 || mAnimationsView.List_Animations.SelectedItem == null || 
                mAnimationsView.cbSpeed.SelectedIndex == -1 || mAnimationsView.cbSpeed.SelectedItem == null)
                return;

            AnimationNode selectedItem = (AnimationNode)mAnimationsView.List_Animations.SelectedItem;

            IEdw_AnimationMgr animationMgr = theDoc.GetAnimationMgr();
            animationMgr.ActiveAnimationName = selectedItem.AnimationName;


            // Index 0 gives 0.25, 3 gives 2.0 and 5 gives 10.0, and any other index falls back to
            // 1.0. The value applies now and is kept for the next play.
            switch (mAnimationsView.cbSpeed.SelectedIndex)
            {
                case 0: mSpeed = 0.25f; break;
                case 1: mSpeed = 0.5f; break;
                case 2: mSpeed = 1.0f; break;
                case 3: mSpeed = 2.0f; break;
                case 4: mSpeed = 5.0f; break;
                case 5: mSpeed = 10.0f; break;

                default: mSpeed = 1.0f; break;
            }
            animationMgr.Speed = mSpeed;
        }
    }
}

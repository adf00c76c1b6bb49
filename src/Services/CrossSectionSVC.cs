/*
 * Connects a cross-section panel's view model to section managers that are kept per document and
 * per view. Messenger messages addressed to this panel create, switch or drop those managers,
 * keyed by the document and view found in DocumentContext. Commands wired onto the view model
 * change the current view manager's plane. After each change, updateState copies the manager's
 * normal and flags back into SectionState so the toggles match the plane. mXSectionMgr_View is
 * shared by all commands and by updateState, and every step that needs it is skipped while it is
 * null.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using edLib.ViewModels;
using edLib.Views;
using E_NET;
using System.Collections.Generic;
namespace edLib.Services
{
    public class CrossSectionSVC
    {
        /// <summary>
        /// The panel view is also the message token, so only messages sent with this token reach
        /// this instance.
        /// </summary>
        private CrossSectionVM mCrossSectionVM;
        private CrossSection mCrossSectionView;

        /// <summary>
        /// Document and view for which the section managers below are current.
        /// </summary>
        private IEdw.IEdw_Doc theDoc;
        private E_NET.E_NET_View theView;

        /// <summary>
        /// Managers for the current document and view. mXSectionMgr_View is the one that every
        /// command and updateState act on.
        /// </summary>
        private E_NET_XSection_Doc mXSectionMgr_Doc;
        private E_NET_XSection_View mXSectionMgr_View;
        /// <summary>
        /// Managers created by SetDocumentAndView, cached so that switching back to a document
        /// reuses its manager with its plane settings.
        /// </summary>
        private Dictionary<IEdw.IEdw_Doc, E_NET_XSection_Doc> mSectionMgrDocDictionary;
        private Dictionary<E_NET_View, E_NET_XSection_View> mSectionMgrViewDictionary;

        /// <summary>
        /// The active window is taken to be the last one in mainWindowCollection. State is
        /// refreshed only when the grid becomes visible and that window's document has sections, so
        /// hiding the panel never touches SectionState.
        /// </summary>
        private void gCrossSection_IsVisibleChanged_Execute(object obj)
        {
            Grid gCrossSection = (Grid)obj;
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            if (gCrossSection.IsVisible && baseWindow.Doc != null && baseWindow.Doc.HasNoSection == false)
            {
                updateState();
            }
        }
        /// <summary>
        /// An XZ plane has a Y-axis normal, so after AlignToYAxis a normal such as (0, 1, 0) makes
        /// updateState set align_xz.
        /// </summary>
        private void tSectionXZ_Execute(object obj)
        {
            this.mXSectionMgr_View?.AlignToYAxis();
            updateState();
        }
        /// <summary>
        /// A YZ plane has an X-axis normal, and updateState then sets align_yz.
        /// </summary>
        private void tSectionYZ_Execute(object obj)
        {
            this.mXSectionMgr_View?.AlignToXAxis();
            updateState();
        }
        /// <summary>
        /// A YX plane has a Z-axis normal, and updateState then sets align_yx.
        /// </summary>
        private void tSectionYX_Execute(object obj)
        {
            this.mXSectionMgr_View?.AlignToZAxis();
            updateState();
        }
        /// <summary>
        /// If the chosen face happens to be axis-aligned, updateState reports the matching axis
        /// toggle rather than align_face.
        /// </summary>
        private void tFacePlane_Execute(object obj)
        {            
            this.mXSectionMgr_View?.AlignToFace();
            updateState();
        }
        /// <summary>
        /// Only the camera moves here and the plane is unchanged, so the toggles are not refreshed.
        /// </summary>
        private void tNormalTo_Execute(object obj)
        {
            this.mXSectionMgr_View?.AlignCameraToPlane();
        }
        private void tSectionFlip_Execute(object obj)
        {
            // The bound toggle has already changed SectionState.flip_plane by the time the command
            // runs. Its new value is pushed to the manager, and updateState reads it back.
            // Like updateState, the commands do nothing without a current view manager.
            if (this.mXSectionMgr_View != null)
                this.mXSectionMgr_View.Flipped = this.mCrossSectionVM.SectionState.flip_plane;
            updateState();
        }
        /// <summary>
        /// Same pattern as flip: the toggle's new value is pushed to the manager and then read
        /// back.
        /// </summary>
        private void tSectionHide_Execute(object obj)
        {
            if (this.mXSectionMgr_View != null)
                this.mXSectionMgr_View.ShowPlane = this.mCrossSectionVM.SectionState.show_plane;
            updateState();
        }
        private void tSectionCap_Execute(object obj)
        {
            if (this.mXSectionMgr_View != null)
                this.mXSectionMgr_View.ShowCap = this.mCrossSectionVM.SectionState.show_cap;
            updateState();
        }

        /// <summary>
        /// Messages are registered before the dictionaries exist and commands are wired last, so
        /// the view model's commands are null until the constructor returns.
        /// </summary>
        public CrossSectionSVC(CrossSectionVM CrossSectionVM, CrossSection crossSectionView)
        {
            mCrossSectionVM = CrossSectionVM;
            mCrossSectionView = crossSectionView;
            RegisterMessages();
            ApplyConfiguration();
            mSectionMgrDocDictionary = new Dictionary<IEdw.IEdw_Doc, E_NET_XSection_Doc>();
            mSectionMgrViewDictionary = new Dictionary<E_NET_View, E_NET_XSection_View>();

            WireUpCommands();
        }

        /// <summary>
        /// Chooses the panel layout. StandardConfig is the layout applied here.
        /// </summary>
        private void ApplyConfiguration()
        {
            StandardConfig();
        }

        /// <summary>
        /// Horizontal toggle strip with the XZ and YZ toggles shown.
        /// </summary>
        private void StandardConfig()
        {
            mCrossSectionVM.spCrossSection.Orientation = System.Windows.Controls.Orientation.Horizontal;
            mCrossSectionVM.tSectionXZ.Visibility = Visibility.Visible;
            mCrossSectionVM.tSectionYZ.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Vertical strip with the XZ and YZ toggles hidden. Hidden still reserves their layout
        /// space in WPF.
        /// </summary>
        private void Customer1Config()
        {
            mCrossSectionVM.spCrossSection.Orientation = System.Windows.Controls.Orientation.Vertical;
            mCrossSectionVM.spCrossSection.Background = Brushes.DarkSalmon;
            mCrossSectionVM.tSectionXZ.Visibility = Visibility.Hidden;
            mCrossSectionVM.tSectionYZ.Visibility = Visibility.Hidden;
        }

        private void Customer2Config()
        {
            mCrossSectionVM.spCrossSection.Orientation = System.Windows.Controls.Orientation.Vertical;
        }

        /// <summary>
        /// UnregisterMsg removes this instance from every message type it registered for, not just
        /// that one.
        /// </summary>
        private void RegisterMessages()
        {
            Messenger.Default.Register<SetDocumentAndViewMsg>(this, mCrossSectionView, (action) => SetDocumentAndView_Execute(action));
            Messenger.Default.Register<SwitchDataContextMsg>(this, mCrossSectionView, (action) => SwitchDataContext_Execute(action));
            Messenger.Default.Register<RemoveDocumentMsg>(this, mCrossSectionView, (action) => RemoveDocument_Execute(action));
            Messenger.Default.Register<UnregisterMsg>(this, mCrossSectionView, (action) => Messenger.Default.Unregister(this));
        }

        private void WireUpCommands()
        {
            mCrossSectionVM.gCrossSection_IsVisibleChanged = new RelayCommand(gCrossSection_IsVisibleChanged_Execute);


            mCrossSectionVM.tSectionYZ_Clicked = new RelayCommand(tSectionYZ_Execute);
            mCrossSectionVM.tSectionXZ_Clicked = new RelayCommand(tSectionXZ_Execute);
            mCrossSectionVM.tSectionYX_Clicked = new RelayCommand(tSectionYX_Execute);
            mCrossSectionVM.tFacePlane_Clicked = new RelayCommand(tFacePlane_Execute);
            mCrossSectionVM.tNormalTo_Clicked = new RelayCommand(tNormalTo_Execute);
            mCrossSectionVM.tSectionFlip_Clicked = new RelayCommand(tSectionFlip_Execute);
            mCrossSectionVM.tSectionHide_Clicked = new RelayCommand(tSectionHide_Execute);
            mCrossSectionVM.tSectionCap_Clicked = new RelayCommand(tSectionCap_Execute);
        }

        /// <summary>
        /// A null document or view clears the current managers but leaves both caches as they are.
        /// Otherwise fresh managers are made and cached. Dictionary.Add throws if the document or
        /// view is already a key, so each pair must be set only once before it is removed.
        /// </summary>
        public void SetDocumentAndView(IEdw.IEdw_Doc doc, E_NET.E_NET_View view)
        {
            if (doc == null || view == null)
            {
                theDoc = null;
                theView = null;
                mXSectionMgr_Doc = null;
                mXSectionMgr_View = null;
                return;
            }
            theDoc = doc;
            theView = view;
            mXSectionMgr_Doc = new E_NET_XSection_Doc(theDoc);
            mXSectionMgr_View = new E_NET_XSection_View(theView);
            mSectionMgrDocDictionary?.Add(theDoc, mXSectionMgr_Doc);
            mSectionMgrViewDictionary?.Add(theView, mXSectionMgr_View);
        }

        /// <summary>
        /// A document or view with no cached entry leaves the previous manager current.
        /// SectionState is not refreshed here; that happens on the next command or when the panel
        /// becomes visible.
        /// </summary>
        public void SwitchDataContext(IEdw.IEdw_Doc doc, E_NET.E_NET_View view)
        {
            theDoc = doc;
            theView = view;
            if (mSectionMgrDocDictionary != null && mSectionMgrDocDictionary.ContainsKey(doc))
            {
                mXSectionMgr_Doc = mSectionMgrDocDictionary[doc];
            }
            if (mSectionMgrViewDictionary != null && mSectionMgrViewDictionary.ContainsKey(view))
            {
                mXSectionMgr_View = mSectionMgrViewDictionary[view];
            }           
        }

        /// <summary>
        /// Only the caches are changed. If the removed pair is the current one, the current manager
        /// fields still point at its managers.
        /// </summary>
        public void RemoveDocument(IEdw.IEdw_Doc doc, E_NET.E_NET_View view)
        {
            if (mSectionMgrDocDictionary != null && mSectionMgrDocDictionary.ContainsKey(doc))
            {
                mSectionMgrDocDictionary[doc] = null;
                mSectionMgrDocDictionary.Remove(doc);
            }
            if (mSectionMgrViewDictionary != null && mSectionMgrViewDictionary.ContainsKey(view))
            {
                mSectionMgrViewDictionary[view] = null;
                mSectionMgrViewDictionary.Remove(view);
            }
        }
        /// <summary>
        /// The message body is ignored here and in the two handlers below. The document and view
        /// always come from DocumentContext.
        /// </summary>
        private void SetDocumentAndView_Execute(SetDocumentAndViewMsg SetDocumentAndViewMsg)
        {
            SetDocumentAndView(DocumentContext.Doc, DocumentContext.View);
        }

        private void SwitchDataContext_Execute(SwitchDataContextMsg SwitchDataContextMsg)
        {
            SwitchDataContext(DocumentContext.Doc, DocumentContext.View);
        }

        private void RemoveDocument_Execute(RemoveDocumentMsg RemoveDocumentsMsg)
        {
            RemoveDocument(DocumentContext.Doc, DocumentContext.View);
        }

        /// <summary>
        /// Setting this replaces the current view manager without adding it to the view cache.
        /// </summary>
        public E_NET_XSection_View XSectionMgr_View { get => mXSectionMgr_View; set => mXSectionMgr_View = value; }

        /// <summary>
        /// The normal is classified by exact zero components. (0, 0, 1) sets align_yx, (0, -1, 0)
        /// sets align_xz and (2, 0, 0) sets align_yz. Any other normal, such as (0.6, 0, 0.8) or
        /// (0, 0, 0), sets align_face. Exactly one align flag ends up true. The cap, plane and flip
        /// flags are then copied from the manager.
        /// </summary>
        private void updateState()
        {
            if (mXSectionMgr_View == null)
            {
                return;
            }

            bool isXzero = mXSectionMgr_View.Normal.x == 0;
            bool isYzero = mXSectionMgr_View.Normal.y == 0;
            bool isZzero = mXSectionMgr_View.Normal.z == 0;
            if (isXzero && isYzero && (!isZzero))
            {
                mCrossSectionVM.SectionState.align_yx = true;
                mCrossSectionVM.SectionState.align_yz = false;
                mCrossSectionVM.SectionState.align_xz = false;
                mCrossSectionVM.SectionState.align_face = false;
            }

            else if (isXzero && (!isYzero) && isZzero)
            {
                mCrossSectionVM.SectionState.align_yx = false;
                mCrossSectionVM.SectionState.align_yz = false;
                mCrossSectionVM.SectionState.align_xz = true;
                mCrossSectionVM.SectionState.align_face = false;
            }

            else if ((!isXzero) && isYzero && isZzero)
            {
                mCrossSectionVM.SectionState.align_yx = false;
                mCrossSectionVM.SectionState.align_yz = true;
                mCrossSectionVM.SectionState.align_xz = false;
                mCrossSectionVM.SectionState.align_face = false;
            }

            else
            {
                mCrossSectionVM.SectionState.align_yx = false;
                mCrossSectionVM.SectionState.align_yz = false;
                mCrossSectionVM.SectionState.align_xz = false;
                mCrossSectionVM.SectionState.align_face = true;
            }
            mCrossSectionVM.SectionState.show_cap = mXSectionMgr_View.ShowCap;
            mCrossSectionVM.SectionState.show_plane = mXSectionMgr_View.ShowPlane;
            mCrossSectionVM.SectionState.flip_plane = mXSectionMgr_View.Flipped;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes this instance, as a fallback for an
        /// UnregisterMsg that never came.
        /// </summary>
        ~CrossSectionSVC()
        {
            Messenger.Default.Unregister(this);
        }

    }
}

/*
 * Serves as the binding surface of the section panel: nine commands, the shared SectionState and
 * three of the view's controls. The constructor copies the controls off the view and makes a fresh
 * SectionState, then creates CrossSectionSVC with this view model and the view. The service fills
 * the commands through their setters and can reach the controls and the state through this object.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using edLib.Models;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    /// <summary>
    /// The section panel: the alignment, flip, plane and cap buttons and the state they show.
    /// </summary>
    public class CrossSectionVM : ObservableObject
    {
        #region Fields

        /// <summary>
        /// There are nine command fields, one for each of the eight buttons plus one for the
        /// visibility change; tNormalTo has no matching flag in SectionState.
        /// </summary>
        private RelayCommand mgCrossSection_IsVisibleChanged;
        private RelayCommand mtSectionYZ_Clicked;
        private RelayCommand mtSectionXZ_Clicked;
        private RelayCommand mtSectionYX_Clicked;
        private RelayCommand mtFacePlane_Clicked;
        private RelayCommand mtNormalTo_Clicked;
        private RelayCommand mtSectionFlip_Clicked;
        private RelayCommand mtSectionHide_Clicked;
        private RelayCommand mtSectionCap_Clicked;

        #endregion

        #region Public  Fields

        /// <summary>
        /// These are get-only and set once in the constructor, so they keep pointing at the view
        /// they were taken from for this object's life.
        /// </summary>
        public StackPanel spCrossSection { get; }

        /// <summary>
        /// Of the section buttons, only XZ and YZ are exposed as controls; the others appear here
        /// only as commands.
        /// </summary>
        public RadioButton tSectionXZ { get; }

        public RadioButton tSectionYZ { get; }

        /// <summary>
        /// There is one state object per view model; its own setters raise the change notices, so
        /// this property never needs to.
        /// </summary>
        public SectionState SectionState { get; }

        public RelayCommand gCrossSection_IsVisibleChanged
        {
            get { return mgCrossSection_IsVisibleChanged; }
            set { Set(() => gCrossSection_IsVisibleChanged, ref mgCrossSection_IsVisibleChanged, value); }
        }

        /// <summary>
        /// The command setters raise PropertyChanged so that bindings made before the service
        /// assigns a command still receive it.
        /// </summary>
        public RelayCommand tSectionYZ_Clicked
        {
            get { return mtSectionYZ_Clicked; }
            set { Set(() => tSectionYZ_Clicked, ref mtSectionYZ_Clicked, value); }
        }

        public RelayCommand tSectionXZ_Clicked
        {
            get { return mtSectionXZ_Clicked; }
            set { Set(() => tSectionXZ_Clicked, ref mtSectionXZ_Clicked, value); }
        }

        public RelayCommand tSectionYX_Clicked
        {
            get { return mtSectionYX_Clicked; }
            set { Set(() => tSectionYX_Clicked, ref mtSectionYX_Clicked, value); }
        }

        public RelayCommand tFacePlane_Clicked
        {
            get { return mtFacePlane_Clicked; }
            set { Set(() => tFacePlane_Clicked, ref mtFacePlane_Clicked, value); }
        }

        public RelayCommand tNormalTo_Clicked
        {
            get { return mtNormalTo_Clicked; }
            set { Set(() => tNormalTo_Clicked, ref mtNormalTo_Clicked, value); }
        }

        public RelayCommand tSectionFlip_Clicked
        {
            get { return mtSectionFlip_Clicked; }
            set { Set(() => tSectionFlip_Clicked, ref mtSectionFlip_Clicked, value); }
        }

        public RelayCommand tSectionHide_Clicked
        {
            get { return mtSectionHide_Clicked; }
            set { Set(() => tSectionHide_Clicked, ref mtSectionHide_Clicked, value); }
        }

        public RelayCommand tSectionCap_Clicked
        {
            get { return mtSectionCap_Clicked; }
            set { Set(() => tSectionCap_Clicked, ref mtSectionCap_Clicked, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The view's controls and the state are taken before the service is made, because its
        /// constructor lays out the controls.
        /// </summary>
        public CrossSectionVM(CrossSection view)
        {
            spCrossSection = view.spCrossSection;
            tSectionXZ = view.tSectionXZ;
            tSectionYZ = view.tSectionYZ;
            // A new SectionState starts with all seven flags false, which is what the service sees
            // when it is created next.
            SectionState = new SectionState();

            // The service is kept alive by the commands it hands to this view model.
            new CrossSectionSVC(this, view);
        }

        #endregion
    }
}

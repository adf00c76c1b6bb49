/*
 * Holds the bound state of the mass properties panel: the decimal-places and linear-unit
 * selections, their two commands and the report. The service is built with this view model and the
 * view, so it can read and set these properties. Every setter goes through Set, which raises a
 * change only when the value differs. The view reacts to a new report by replacing its table.
 */
using GalaSoft.MvvmLight;
using edLib.Models;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    public class MassPropertiesVM : ObservableObject
    {
        private int mDecimalPlaces_SelectedIndex;
        private int mLinearunits_SelectedIndex;
        private RelayCommand mDecimalPlaces_SelectionChanged;
        private RelayCommand mLinearUnit_SelectionChanged;
        /// <summary>
        /// The view listens for changes to this and swaps the contents of its rich text box; null
        /// leaves the box empty.
        /// </summary>
        private MassPropertiesData mRTB_MassProperties;

        public MassPropertiesVM(MassProperties view)
        {
            // The service receives this instance before the property below is assigned, so
            // MassPropertiesSVC still reads null while the service is being constructed.
            MassPropertiesSVC = new MassPropertiesSVC(this, view);
        }

        public MassPropertiesSVC MassPropertiesSVC { get; }

        /// <summary>
        /// The index is the number of decimal places.
        /// </summary>
        public int decimalPlaces_SelectedIndex
        {
            get { return mDecimalPlaces_SelectedIndex; }
            set { Set(() => decimalPlaces_SelectedIndex, ref mDecimalPlaces_SelectedIndex, value); }
        }

        /// <summary>
        /// In the order of E_NET.DistUnits.
        /// </summary>
        public int linearunits_SelectedIndex
        {
            get { return mLinearunits_SelectedIndex; }
            set { Set(() => linearunits_SelectedIndex, ref mLinearunits_SelectedIndex, value); }
        }

        public RelayCommand DecimalPlaces_SelectionChanged
        {
            get { return mDecimalPlaces_SelectionChanged; }
            set { Set(() => DecimalPlaces_SelectionChanged, ref mDecimalPlaces_SelectionChanged, value); }
        }

        public RelayCommand LinearUnit_SelectionChanged
        {
            get { return mLinearUnit_SelectionChanged; }
            set { Set(() => LinearUnit_SelectionChanged, ref mLinearUnit_SelectionChanged, value); }
        }

        /// <summary>
        /// The report of the active document; null when no document is set.
        /// </summary>
        public MassPropertiesData RTB_MassProperties
        {
            get { return mRTB_MassProperties; }
            set { Set(() => RTB_MassProperties, ref mRTB_MassProperties, value); }
        }
    }
}

/*
 * Holds the bound state of the measure panel and forwards some of its changes to the service built
 * with it. Setters use Set, which returns true only when the value actually changes. The unit,
 * cylinder-type and fraction setters call back into the service only then, and only while a
 * measure tool exists, so repeating a value or setting one before a document is loaded does
 * nothing further. The filter, increment, decrement and enter commands, the denominator text and
 * the result text are only stored and raised.
 */
using GalaSoft.MvvmLight;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    /// <summary>
    /// The units, cylinder measure type and fraction settings hand their changes to the service,
    /// which applies them to the measure tool of the document's view. Until a document is set
    /// there is no such tool, so nothing is handed on.
    /// </summary>
    public class MeasureVM : ObservableObject
    {
        private MeasureState mMeasureState;
        private RelayCommand mTFilterFace_Clicked;
        private RelayCommand mTFilterEdge_Clicked;
        private RelayCommand mTFilterPoint_Clicked;
        private RelayCommand mTFilterHole_Clicked;
        private RelayCommand mOnIncrementClick;
        private RelayCommand mOnDecrementClick;
        private RelayCommand mOnEnter;
        /// <summary>
        /// -1 means no selection, so the first real pick (for example 0) counts as a change and
        /// reaches the service.
        /// </summary>
        private int mLinearunits_SelectedIndex = -1;
        private int mAngularunits_SelectedIndex = -1;
        private int mCylMeasureType_SelectedIndex = -1;
        private string mDenomText;
        private bool mDenomEnabled;
        private bool mFractionEnabled;
        private bool mFractionChecked;
        private bool mNearestFractionEnabled;
        private bool mNearestFractionChecked;
        private string mMeasureResultText;

        public MeasureVM(Measure view)
        {
            // The service is given this instance while MeasureSVC is still null; if it sets
            // properties at that point, the null-conditional in HasMeasureTool keeps them from
            // calling back into it.
            MeasureSVC = new MeasureSVC(this, view);
        }

        public MeasureSVC MeasureSVC { get; }

        /// <summary>
        /// False while the service is unassigned or its measure manager is null; the forwarding
        /// setters check this after Set, so the new value is stored and announced either way.
        /// </summary>
        private bool HasMeasureTool => MeasureSVC?.MeasureMgr_View != null;

        public MeasureState MeasureState
        {
            get { return mMeasureState; }
            set { Set(() => MeasureState, ref mMeasureState, value); }
        }

        public RelayCommand tFilterFace_Clicked
        {
            get { return mTFilterFace_Clicked; }
            set { Set(() => tFilterFace_Clicked, ref mTFilterFace_Clicked, value); }
        }

        public RelayCommand tFilterEdge_Clicked
        {
            get { return mTFilterEdge_Clicked; }
            set { Set(() => tFilterEdge_Clicked, ref mTFilterEdge_Clicked, value); }
        }

        public RelayCommand tFilterPoint_Clicked
        {
            get { return mTFilterPoint_Clicked; }
            set { Set(() => tFilterPoint_Clicked, ref mTFilterPoint_Clicked, value); }
        }

        public RelayCommand tFilterHole_Clicked
        {
            get { return mTFilterHole_Clicked; }
            set { Set(() => tFilterHole_Clicked, ref mTFilterHole_Clicked, value); }
        }

        public RelayCommand OnIncrementClick
        {
            get { return mOnIncrementClick; }
            set { Set(() => OnIncrementClick, ref mOnIncrementClick, value); }
        }

        public RelayCommand OnDecrementClick
        {
            get { return mOnDecrementClick; }
            set { Set(() => OnDecrementClick, ref mOnDecrementClick, value); }
        }

        public RelayCommand OnEnter
        {
            get { return mOnEnter; }
            set { Set(() => OnEnter, ref mOnEnter, value); }
        }

        /// <summary>
        /// In the order of E_NET.DistUnits; -1 for none.
        /// </summary>
        public int Linearunits_SelectedIndex
        {
            get { return mLinearunits_SelectedIndex; }
            set
            {
                // The && short-circuits: when Set reports no change, the tool is not checked at
                // all, and when there is no tool the new index is only stored and announced to
                // bindings.
                if (Set(() => Linearunits_SelectedIndex, ref mLinearunits_SelectedIndex, value) && HasMeasureTool)
                    MeasureSVC.LinearUnits_SelectionChanged();
            }
        }

        /// <summary>
        /// In the order of E_NET.AngleUnits; -1 for none.
        /// </summary>
        public int Angularunits_SelectedIndex
        {
            get { return mAngularunits_SelectedIndex; }
            set
            {
                if (Set(() => Angularunits_SelectedIndex, ref mAngularunits_SelectedIndex, value) && HasMeasureTool)
                    MeasureSVC.Angularunits_SelectedChanged();
            }
        }

        /// <summary>
        /// In the order of E_NET.CylMsrType; -1 for none.
        /// </summary>
        public int CylMeasureType_SelectedIndex
        {
            get { return mCylMeasureType_SelectedIndex; }
            set
            {
                // Same pattern as the unit selectors: forwarded only on a real change while a tool
                // is present.
                if (Set(() => CylMeasureType_SelectedIndex, ref mCylMeasureType_SelectedIndex, value) && HasMeasureTool)
                    MeasureSVC.CylMeasureTpe_SelectedChanged();
            }
        }

        public string DenomText
        {
            get { return mDenomText; }
            // Only stored and raised; no setter here hands the denominator to the service.
            set { Set(() => DenomText, ref mDenomText, value); }
        }

        public bool DenomEnabled
        {
            get { return mDenomEnabled; }
            set { Set(() => DenomEnabled, ref mDenomEnabled, value); }
        }

        /// <summary>
        /// Fractions apply to inches and mils only; the service enables them as the units change.
        /// </summary>
        public bool FractionEnabled
        {
            get { return mFractionEnabled; }
            set
            {
                // Enabling and checking both lead to the same FractionStatusChanged call, so the
                // service is reached whichever of the two flags changed; for example, turning
                // FractionEnabled off while FractionChecked stays true still calls it.
                if (Set(() => FractionEnabled, ref mFractionEnabled, value) && HasMeasureTool)
                    MeasureSVC.FractionStatusChanged();
            }
        }

        public bool FractionChecked
        {
            get { return mFractionChecked; }
            set
            {
                if (Set(() => FractionChecked, ref mFractionChecked, value) && HasMeasureTool)
                    MeasureSVC.FractionStatusChanged();
            }
        }

        public bool NearestFractionEnabled
        {
            get { return mNearestFractionEnabled; }
            // Unlike NearestFractionChecked, a change here is not forwarded; only the checked
            // state reaches the service.
            set { Set(() => NearestFractionEnabled, ref mNearestFractionEnabled, value); }
        }

        public bool NearestFractionChecked
        {
            get { return mNearestFractionChecked; }
            set
            {
                // Forwarded to its own service method, separate from the fraction status call.
                if (Set(() => NearestFractionChecked, ref mNearestFractionChecked, value) && HasMeasureTool)
                    MeasureSVC.NearestFractionStatusChanged();
            }
        }

        public string MeasureResultText
        {
            get { return mMeasureResultText; }
            set { Set(() => MeasureResultText, ref mMeasureResultText, value); }
        }
    }
}

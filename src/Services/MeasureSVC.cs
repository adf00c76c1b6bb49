/*
 * Runs a measurement panel for whichever document and view are current. It keeps a measure-view
 * manager, a measure-doc manager, a MeasureState and unit and cylinder-type indices for each
 * document, so switching back to a document restores its earlier settings. Messages from the main
 * view model drive the lifecycle: SetDocumentAndView creates and stores these objects,
 * SwitchDataContext_Execute reloads them, RemoveDocument drops them and detaches events, and
 * UnregisterMsg removes every subscription. Commands and internal handlers called by the panel
 * push filter, unit, cylinder-type and fraction choices into the current E_NET_Measure_View, while
 * its OnResultsChanged and OnSelectionsChanged events refill the result text and cylinder-type
 * availability. All handlers work through the shared fields theDoc, mView and mMeasureMgr_View,
 * and most use mMeasureMgr_View without a null check, so a document and view must be set before
 * the panel's controls are used.
 */
namespace edLib.Services
{
    using edLib.ViewModels;
    using edLib.Views;
    using E_NET;
    using GalaSoft.MvvmLight.Messaging;
    using IEdw;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;


    public class MeasureSVC
    {
        /// <summary>
        /// The last window in BaseWindow.mainWindowCollection, or null when there is none. It is
        /// re-read at the start of each unit and cylinder-type handler and used to mirror unit
        /// choices into that window's markup combos.
        /// </summary>
        BaseWindow mCurrentWindow;

        MeasureVM mMeasureVM;
        Measure mMeasureView;
        /// <summary>
        /// The document currently shown, and the key into every per-document dictionary below.
        /// </summary>
        public IEdw_Doc theDoc;
        E_NET_View mView;
        /// <summary>
        /// Managers for the current view and document. They are replaced in SetDocumentAndView and
        /// SwitchDataContext_Execute and set to null when the document or view is null.
        /// </summary>
        E_NET_Measure_View mMeasureMgr_View;
        E_NET_Measure_Doc mmeasureMgr_Doc;


        /// <summary>
        /// Stores for each document, filled once in SetDocumentAndView, read back in
        /// SwitchDataContext_Execute and emptied in RemoveDocument. Only MeasureViewDictionary is
        /// keyed by the view rather than the document.
        /// </summary>
        public Dictionary<IEdw_Doc, E_NET_Measure_Doc> MeasureDocDictionary;
        Dictionary<E_NET_View, E_NET_Measure_View> MeasureViewDictionary;
        Dictionary<IEdw_Doc, MeasureState> MeasureStatesDictionary;
        public Dictionary<IEdw_Doc, int> linearUnitsDictionary;
        public Dictionary<IEdw_Doc, int> angularUnitsDictionary;
        public Dictionary<IEdw_Doc, int> cylMeasureTypeDictionary;

        /// <summary>
        /// Each filter toggle passes the flag already held in MeasureState for its type to the
        /// manager. updateState then re-applies all four flags, which can override the value just
        /// sent.
        /// </summary>
        private void tFilterHole_Execute(object obj)
        {
            mMeasureMgr_View.SetFilter(MeasureFilterType.cByHole, mMeasureVM.MeasureState.filter_hole);
            updateState();
        }

        private void tFilterPoint_Execute(object obj)
        {
            mMeasureMgr_View.SetFilter(MeasureFilterType.cByVertex, mMeasureVM.MeasureState.filter_point);
            updateState();
        }

        private void tFilterEdge_Execute(object obj)
        {
            mMeasureMgr_View.SetFilter(MeasureFilterType.cByEdge, mMeasureVM.MeasureState.filter_edge);
            updateState();
        }

        private void tFilterFace_Execute(object obj)
        {
            mMeasureMgr_View.SetFilter(MeasureFilterType.cByFace, mMeasureVM.MeasureState.filter_face);
            updateState();
        }

        /// <summary>
        /// Setting this swaps the manager that the handlers use but leaves event subscriptions and
        /// dictionaries untouched.
        /// </summary>
        public E_NET_Measure_View MeasureMgr_View
        {
            get { return mMeasureMgr_View; }
            set { this.mMeasureMgr_View = value; }
        }

        public E_NET_Measure_Doc MeasureMgr_Doc
        {
            get { return this.mmeasureMgr_Doc; }
            set { this.mmeasureMgr_Doc = value; }
        }

        /// <summary>
        /// Binds the view model's commands to this service: four filter toggles, plus increment,
        /// decrement and Enter for the fraction denominator text.
        /// </summary>
        public MeasureSVC(MeasureVM measureVM, Measure measureView)
        {
            this.mMeasureVM = measureVM;
            this.mMeasureView = measureView;

            RegisterMessages();

            MeasureDocDictionary = new Dictionary<IEdw_Doc, E_NET_Measure_Doc>();
            MeasureViewDictionary = new Dictionary<E_NET_View, E_NET_Measure_View>();
            MeasureStatesDictionary = new Dictionary<IEdw_Doc, MeasureState>();
            linearUnitsDictionary = new Dictionary<IEdw_Doc, int>();
            angularUnitsDictionary = new Dictionary<IEdw_Doc, int>();
            cylMeasureTypeDictionary = new Dictionary<IEdw_Doc, int>();

            mMeasureVM.tFilterFace_Clicked = new RelayCommand(tFilterFace_Execute);
            mMeasureVM.tFilterEdge_Clicked = new RelayCommand(tFilterEdge_Execute);
            mMeasureVM.tFilterPoint_Clicked = new RelayCommand(tFilterPoint_Execute);
            mMeasureVM.tFilterHole_Clicked = new RelayCommand(tFilterHole_Execute);
            mMeasureVM.OnIncrementClick = new RelayCommand(tOnIncrementClick);
            mMeasureVM.OnDecrementClick = new RelayCommand(tOnDecrementClick);
            mMeasureVM.OnEnter = new RelayCommand(tOnEnter);
        }

        /// <summary>
        /// Attached to the manager's OnSelectionsChanged in SetDocumentAndView. The manager reports
        /// whether the cylinder measure type applies to the current selection; when it does not,
        /// the combo index falls back to 0.
        /// </summary>
        private void MMeasureMgr_View_OnSelectionsChanged()
        {
            if (MeasureMgr_View != null)
            {
                mMeasureVM.MeasureState.enableCylMsrTypeCB = MeasureMgr_View.GetIsTypeEnabled();
                if (!mMeasureVM.MeasureState.enableCylMsrTypeCB)
                    mMeasureVM.CylMeasureType_SelectedIndex = 0;
            }
        }

        /// <summary>
		/// Registers the subscribed messages from the MainViewModel
		/// </summary>
		void RegisterMessages()
        {
            // The panel view is passed as the token, so this instance only receives messages sent
            // with that same token.
            Messenger.Default.Register<SetDocumentAndViewMsg>(this, mMeasureView, SetDocumentAndView_Execute);
            Messenger.Default.Register<SwitchDataContextMsg>(this, mMeasureView, SwitchDataContext_Execute);
            Messenger.Default.Register<RemoveEventHandlersMsg>(this, mMeasureView, RemoveEvents_Execute);
            Messenger.Default.Register<RemoveDocumentMsg>(this, mMeasureView, RemoveDocument_Execute);
            // Removes every registration this instance holds, including this one.
            Messenger.Default.Register<UnregisterMsg>(this, mMeasureView, unRegister => Messenger.Default.Unregister(this));
        }

        /// <summary>
        /// The event handler for the OnIncrementClick RelayCommand.  
        /// </summary>
        /// <param name="obj">obj</param>
        void tOnIncrementClick(object obj)
        {
            // Numeric text is stepped and then clamped, so "255" becomes "256" and "256" becomes
            // "257" before being clamped back to "256". Non-numeric text is reset to "2" without
            // notifying the manager.
            if(long.TryParse(mMeasureVM.DenomText, out _))
            {
                mMeasureVM.DenomText = Convert.ToString(Convert.ToInt64(mMeasureVM.DenomText) + 1);
                DenominatorCheck();
                return;
            }
            mMeasureVM.DenomText = "2";
        }

        /// <summary>
        /// The event handler for the OnDecrementClick RelayCommand.  
        /// </summary>
        /// <param name="obj">obj</param>
        void tOnDecrementClick(object obj)
        {
            // Stepping down from "2" gives "1", which DenominatorCheck raises back to "2"; "abc"
            // becomes "2".
            if(long.TryParse(mMeasureVM.DenomText, out _))
            {
                mMeasureVM.DenomText = Convert.ToString(Convert.ToInt64(mMeasureVM.DenomText) - 1);
                DenominatorCheck();
                return;
            }
            mMeasureVM.DenomText = "2";
        }

        /// <summary>
        /// The event handler for the OnEnter RelayCommand.  Allows 2 to 256 limits
        /// </summary>
        /// <param name="obj">obj</param>
        void tOnEnter(object obj)
        {
            // Commits typed text: "1000" is clamped to "256", "0" is raised to "2", and text that
            // does not parse as a long becomes "2".
            if(long.TryParse(mMeasureVM.DenomText, out _))
            {
                DenominatorCheck();
                return;
            }
            mMeasureVM.DenomText = "2";
        }

        /// <summary>
        /// Checks the Denominator for limits 2-256
        /// </summary>
        void DenominatorCheck()
        {
            // Callers have already checked that the text parses as a long. Clamping to the range
            // 2–256 happens before Convert.ToInt32 below, so a value such as "5000000000" is
            // reduced to "256" before that conversion.
            if (Convert.ToInt64(mMeasureVM.DenomText) >= 256)
                mMeasureVM.DenomText = "256";
            if (Convert.ToInt64(mMeasureVM.DenomText) <= 2)
                mMeasureVM.DenomText = "2";
            // The manager receives the denominator and the nearest-fraction flag only while
            // fractions are switched on.
            if (mMeasureVM.FractionChecked)
                mMeasureMgr_View.GetDenominator(Convert.ToInt32(mMeasureVM.DenomText), mMeasureVM.NearestFractionChecked);
        }

        /// <summary>
        /// Handles the RemoveEventHandlersMsg sent from MainVM
        /// </summary>
        /// <param name="obj">obj</param>
        void RemoveEvents_Execute(RemoveEventHandlersMsg obj)
        {
            // The unit and cylinder-type handlers return early on -1, so these resets are not
            // pushed to the manager.
            mMeasureVM.Linearunits_SelectedIndex = -1;
            mMeasureVM.Angularunits_SelectedIndex = -1;
            mMeasureVM.CylMeasureType_SelectedIndex = -1;
        }

        /// <summary>
        /// Gets the result string when the results change.
        /// </summary>
        void GetResultString()
        {
            // Falls back to an empty string when there is no manager, which ends up as empty
            // result text.
            string theString = (MeasureMgr_View != null) ? MeasureMgr_View.ResultString : "";

            // Clearing the text first makes each results event replace the text rather than append
            // to it.
            mMeasureVM.MeasureResultText = "";
            string[] theSeparator = new string[] { "\n" };
            string[] theStrings = theString.Split(theSeparator, StringSplitOptions.None);
            // Text without "\n" splits into a single element and is used unchanged.
            if (theStrings.Count() == 1)
            {
                mMeasureVM.MeasureResultText += theString;
                return;
            }

            // Rejoins the pieces with "\r\n" without adding a trailing break: "A\nB" becomes
            // "A\r\nB", and "A\n" becomes "A\r\n" followed by an empty last piece.
            for (int i = 0; i < theStrings.Count() - 1; i++)
            {
                string theText = theStrings[i];
                mMeasureVM.MeasureResultText += theText + "\r\n";
            }

            string theLastText = theStrings[theStrings.Count() - 1];
            mMeasureVM.MeasureResultText += theLastText;
        }

        /// <summary>
        /// Sets the Document  created from the MainVM message
        /// </summary>
        /// <param name="SetDocumentMsg">SetDocumentMsg</param>
        void SetDocument_Execute(SetDocumentMsg SetDocumentMsg)
        {
            SetDocumentAndView(DocumentContext.Doc, DocumentContext.View);
        }

        /// <summary>
        /// Sets the document and view handler.
        /// </summary>
        /// <param name="SetDocumentAndViewMsg">SetDocumentAndViewMsg</param>
        void SetDocumentAndView_Execute(SetDocumentAndViewMsg SetDocumentAndViewMsg)
        {
            SetDocumentAndView(DocumentContext.Doc, DocumentContext.View);
        }

        /// <summary>
        /// Sets the documents and view.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="view">The view.</param>
        void SetDocumentAndView(IEdw_Doc doc, E_NET_View view)
        {
            // When either the document or the view is missing, this service's handlers are
            // detached from the current manager and the current fields are cleared. The
            // dictionaries keep their entries.
            if (doc == null || view == null)
            {
                if (theDoc != null && mMeasureMgr_View != null)
                {
                    mMeasureMgr_View.OnResultsChanged -= GetResultString;
                    mMeasureMgr_View.OnSelectionsChanged -= MMeasureMgr_View_OnSelectionsChanged;
                }
                mMeasureMgr_View = null;
                mmeasureMgr_Doc = null;
                mMeasureVM.MeasureState = null;
                theDoc = null;
                mView = null;
                return;
            }
            theDoc = doc;
            mView = view;

            // Creates new managers and a new state on each call. Dictionary.Add throws if the
            // document or view is already a key, so this runs once per document and view until
            // RemoveDocument removes them.
            mMeasureMgr_View = new E_NET_Measure_View(mView);
            mmeasureMgr_Doc = new E_NET_Measure_Doc(doc);
            mMeasureVM.MeasureState = new MeasureState();

            MeasureDocDictionary?.Add(theDoc, mmeasureMgr_Doc);
            MeasureViewDictionary?.Add(mView, mMeasureMgr_View);
            MeasureStatesDictionary?.Add(theDoc, mMeasureVM.MeasureState);

            // Subscribed before the filter support and unit indices are read below.
            mMeasureMgr_View.OnResultsChanged += GetResultString;
            mMeasureMgr_View.OnSelectionsChanged += MMeasureMgr_View_OnSelectionsChanged;

            // Records which filters this view supports. updateState honours a filter only when it
            // is both allowed and checked.
            mMeasureVM.MeasureState.filter_hole_allowed = mMeasureMgr_View.GetFilterAllowed(MeasureFilterType.cByHole);
            mMeasureVM.MeasureState.filter_edge_allowed = mMeasureMgr_View.GetFilterAllowed(MeasureFilterType.cByEdge);
            mMeasureVM.MeasureState.filter_face_allowed = mMeasureMgr_View.GetFilterAllowed(MeasureFilterType.cByFace);
            mMeasureVM.MeasureState.filter_point_allowed = mMeasureMgr_View.GetFilterAllowed(MeasureFilterType.cByVertex);


            // The manager's starting unit and cylinder-type indices become this document's stored
            // values.
            angularUnitsDictionary?.Add(theDoc, (int)mMeasureMgr_View.GetAngularUnitIndex);
            linearUnitsDictionary?.Add(theDoc, (int)mMeasureMgr_View.GetLinearUnitIndex);
            cylMeasureTypeDictionary?.Add(theDoc, (int)mMeasureMgr_View.GetCylMeasureTypeIndex);

            // Setting -1 first means the assignments at the end are always a change of value, even
            // when the previous document used the same index. The fraction controls start
            // disabled, with the denominator at "2".
            mMeasureVM.Linearunits_SelectedIndex = -1;
            mMeasureVM.Angularunits_SelectedIndex = -1;
            mMeasureVM.CylMeasureType_SelectedIndex = -1;
            mMeasureVM.MeasureResultText = "";
            mMeasureVM.DenomText = "2";
            mMeasureVM.DenomEnabled = false;
            mMeasureVM.FractionEnabled = false;
            mMeasureVM.FractionChecked = false;
            mMeasureVM.NearestFractionEnabled = false;
            mMeasureVM.NearestFractionChecked = false;

            // The final indices come straight from the manager, so the combos show its current
            // units.
            mMeasureVM.Linearunits_SelectedIndex = (int)mMeasureMgr_View.GetLinearUnitIndex;
            mMeasureVM.Angularunits_SelectedIndex = (int)mMeasureMgr_View.GetAngularUnitIndex;
            mMeasureVM.CylMeasureType_SelectedIndex = (int)mMeasureMgr_View.GetCylMeasureTypeIndex;
        }

        /// <summary>
        /// Switches the Document from the MainVM message
        /// </summary>
        /// <param name="SwitchDataContextMsg">SwitchDataContextMsg</param>
        void SwitchDataContext_Execute(SwitchDataContextMsg SwitchDataContextMsg)
        {
            // Each value is restored only when its dictionary has the key; otherwise the previous
            // document's value stays in place. The view manager is looked up by view, everything
            // else by document. Event subscriptions are not changed here.
            theDoc = DocumentContext.Doc;
            mView = DocumentContext.View;

            if (MeasureViewDictionary != null && MeasureViewDictionary.ContainsKey(mView))
                mMeasureMgr_View = MeasureViewDictionary[mView];

            if (MeasureDocDictionary != null && MeasureDocDictionary.ContainsKey(theDoc))
                mmeasureMgr_Doc = MeasureDocDictionary[theDoc];

            if (linearUnitsDictionary != null && linearUnitsDictionary.ContainsKey(theDoc))
                mMeasureVM.Linearunits_SelectedIndex = linearUnitsDictionary[theDoc];

            if (angularUnitsDictionary != null && angularUnitsDictionary.ContainsKey(theDoc))
                mMeasureVM.Angularunits_SelectedIndex = angularUnitsDictionary[theDoc];

            if (cylMeasureTypeDictionary != null && cylMeasureTypeDictionary.ContainsKey(theDoc))
                mMeasureVM.CylMeasureType_SelectedIndex = cylMeasureTypeDictionary[theDoc];

            if (MeasureStatesDictionary != null && MeasureStatesDictionary.ContainsKey(theDoc))
            {
                mMeasureVM.MeasureState = MeasureStatesDictionary[theDoc];
            }
        }

        /// <summary>
        /// Removes the outstanding items from the dictionary
        /// </summary>
        /// <param name="obj">obj</param>
        void RemoveDocument_Execute(RemoveDocumentMsg obj)
        {
            RemoveDocument(DocumentContext.Doc, DocumentContext.View);
        }

        /// <summary>
        /// Removes the specificed documents from the Dictionaries
        /// </summary>
        /// <param name="doc">doc</param>
        /// <param name="view">view</param>
        void RemoveDocument(IEdw_Doc doc, E_NET_View view)
        {
            // Detaches this service's handlers from that view's manager before removing it, so its
            // events no longer call into this service. Every removal checks the key first, so
            // unknown documents or views are ignored. The current fields are not cleared.
            if (MeasureViewDictionary != null && MeasureViewDictionary.ContainsKey(view))
            {
                MeasureViewDictionary[view].OnResultsChanged -= GetResultString;
                MeasureViewDictionary[view].OnSelectionsChanged -= MMeasureMgr_View_OnSelectionsChanged;
                MeasureViewDictionary[view] = null;
                MeasureViewDictionary.Remove(view);
            }

            if (MeasureDocDictionary != null && MeasureDocDictionary.ContainsKey(doc))
            {
                MeasureDocDictionary[doc] = null;
                MeasureDocDictionary.Remove(doc);
            }

            if (MeasureStatesDictionary != null && MeasureStatesDictionary.ContainsKey(doc))
            {
                MeasureStatesDictionary[doc] = null;
                MeasureStatesDictionary.Remove(doc);
            }

            if (linearUnitsDictionary != null && linearUnitsDictionary.ContainsKey(doc))
                linearUnitsDictionary.Remove(doc);

            if (angularUnitsDictionary != null && angularUnitsDictionary.ContainsKey(doc))
                angularUnitsDictionary.Remove(doc);

            if (cylMeasureTypeDictionary != null && cylMeasureTypeDictionary.ContainsKey(doc))
                cylMeasureTypeDictionary.Remove(doc);
        }

        // Process the View Fraction checkbox
        internal void FractionStatusChanged()
        {
            // Covers three cases in turn: fractions unavailable, available but unchecked, and
            // available and checked. The first two both clear the nearest-fraction box, disable
            // the dependent controls and send denominator 1.
            if (mMeasureVM.FractionEnabled == false)
            {
                // Combo Box isn't enabled so set the checkbox to unchecked.
                if (mMeasureVM.FractionChecked == true)
                {
                    mMeasureVM.FractionChecked = false;
                }
                if (mMeasureVM.NearestFractionChecked == true)
                {
                    mMeasureVM.NearestFractionChecked = false;
                }
                mMeasureVM.NearestFractionEnabled = false;
                mMeasureVM.DenomEnabled = false;
                // Denominator 1 is what the manager receives whenever fractions are off.
                mMeasureMgr_View.GetDenominator(1, mMeasureVM.NearestFractionChecked);
            }

            // Cannot overlap the previous block, because that block only runs when FractionEnabled
            // is false.
            if (mMeasureVM.FractionEnabled == true && mMeasureVM.FractionChecked == false)
            {
                // Combo Box is enabled but fraction checkbox is set to
                // unchecked so set the nearest fraction checkbox and combo to unchecked.
                if (mMeasureVM.NearestFractionChecked == true)
                {
                    mMeasureVM.NearestFractionChecked = false;
                }
                mMeasureVM.NearestFractionEnabled = false;
                mMeasureVM.DenomEnabled = false;
                mMeasureMgr_View.GetDenominator(1, mMeasureVM.NearestFractionChecked);
            }
            else if (mMeasureVM.FractionEnabled == true && mMeasureVM.FractionChecked == true)
            {
                // With fractions on, the nearest-fraction box and the denominator become editable,
                // and the current denominator is sent.
                mMeasureVM.NearestFractionEnabled = true;
                mMeasureVM.DenomEnabled = true;
                // Uses int.TryParse, so text that fits only a long, such as "5000000000", is also
                // reset to "2" before Convert.ToInt32.
                if (!int.TryParse(mMeasureVM.DenomText, out _))
                    mMeasureVM.DenomText = "2";
                if (mMeasureVM.FractionChecked)
                {
                    mMeasureMgr_View.GetDenominator(Convert.ToInt32(mMeasureVM.DenomText), mMeasureVM.NearestFractionChecked);
                }
            }
        }

        // Handles clicking on the Nearest Fraction checkbox
        internal void NearestFractionStatusChanged()
        {
            // Repairs non-integer text to "2" and resends the denominator with the new nearest
            // flag, but only while fractions are checked.
            if (!int.TryParse(mMeasureVM.DenomText, out _))
                mMeasureVM.DenomText = "2";
            if (mMeasureVM.FractionChecked)
                mMeasureMgr_View.GetDenominator(Convert.ToInt32(mMeasureVM.DenomText), mMeasureVM.NearestFractionChecked);
        }

        // Combo box for displaying linear units in Measure tab
        // Checks for BtbControl which wont exist for single document
        internal void LinearUnits_SelectionChanged()
        {
            // Returns on -1, the reset value used in SetDocumentAndView and RemoveEvents_Execute,
            // and when the manager already uses the selected units.
            if (mMeasureVM.Linearunits_SelectedIndex == -1 || (int)mMeasureMgr_View.DistanceUnits == mMeasureVM.Linearunits_SelectedIndex)
                return;

            mCurrentWindow = BaseWindow.mainWindowCollection.Count > 0 ? BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1] : null;

            // The combo index is cast directly to DistUnits, so the combo's item order must match
            // that enum's order.
            mMeasureMgr_View.DistanceUnits = (DistUnits)mMeasureVM.Linearunits_SelectedIndex;
            // Mirrors the units into the markup combo only when that window has a BtbControl whose
            // markup service shows this same document, and only when the value differs.
            if (mCurrentWindow?.BtbControl != null && mCurrentWindow.BtbControl.markup.MarkupVM.MarkupSVC.theDoc == theDoc)
            {
                if (mCurrentWindow.BtbControl.markup.markupUnits.SelectedIndex != mMeasureVM.Linearunits_SelectedIndex)
                    mCurrentWindow.BtbControl.markup.markupUnits.SelectedIndex = mMeasureVM.Linearunits_SelectedIndex;
            }

            // Stored so that switching back to this document restores the choice.
            if (linearUnitsDictionary != null && linearUnitsDictionary.ContainsKey(theDoc))
                linearUnitsDictionary[theDoc] = mMeasureVM.Linearunits_SelectedIndex;

            // Fractions are offered only for inch and mil units. Picking any other unit clears
            // FractionEnabled, and the panel's FractionStatusChanged handling then turns the
            // fraction options off.
            if ((mMeasureMgr_View.DistanceUnits == DistUnits.cInch) || (mMeasureMgr_View.DistanceUnits == DistUnits.cMil))
            {
                mMeasureVM.FractionEnabled = true;
            }
            else
            {
                if (mMeasureVM.FractionEnabled == true)
                    mMeasureVM.FractionEnabled = false;
            }
        }

        // Combo box for displaying angular units in Measure tab
        // Checks for BtbControl which wont exist for single document
        internal void Angularunits_SelectedChanged()
        {
            // Follows the same skip, cast, mirror and store steps as the linear units, without any
            // fraction handling.
            if (mMeasureVM.Angularunits_SelectedIndex == -1 || (int)mMeasureMgr_View.AngularUnits == mMeasureVM.Angularunits_SelectedIndex)
                return;

            mCurrentWindow = BaseWindow.mainWindowCollection.Count > 0 ? BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1] : null;

            mMeasureMgr_View.AngularUnits = (AngleUnits)mMeasureVM.Angularunits_SelectedIndex;

            if (mCurrentWindow?.BtbControl != null && mCurrentWindow.BtbControl.markup.MarkupVM.MarkupSVC.theDoc == theDoc)
            {
                if (mCurrentWindow.BtbControl.markup.markupAngularUnits.SelectedIndex != mMeasureVM.Angularunits_SelectedIndex)
                    mCurrentWindow.BtbControl.markup.markupAngularUnits.SelectedIndex = mMeasureVM.Angularunits_SelectedIndex;
            }
            if (angularUnitsDictionary != null && angularUnitsDictionary.ContainsKey(theDoc))
                angularUnitsDictionary[theDoc] = mMeasureVM.Angularunits_SelectedIndex;
        }

        // Drop down combo box for displaying cylindrical measure type
        internal void CylMeasureTpe_SelectedChanged()
        {
            // Only -1 is skipped, so choosing the same index again still re-sends it to the
            // manager.
            if (mMeasureVM.CylMeasureType_SelectedIndex == -1)
                return;

            mCurrentWindow = BaseWindow.mainWindowCollection.Count > 0 ? BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1] : null;

            mMeasureMgr_View.CylindricalMeasureType = (CylMsrType)mMeasureVM.CylMeasureType_SelectedIndex;

            if (cylMeasureTypeDictionary != null && cylMeasureTypeDictionary.ContainsKey(theDoc))
                cylMeasureTypeDictionary[theDoc] = mMeasureVM.CylMeasureType_SelectedIndex;
        }

        // Updates the measure filters.
        void updateState()
        {
            // There is no state before a document is set, or after it is cleared.
            if (mMeasureVM.MeasureState == null)
                return;

            // If any filter is both allowed and checked, each filter is set to its own checked
            // flag. Otherwise all four are turned on, so the view is never left with every filter
            // off. For example, with only edge checked but edge not allowed, all four become true.
            if (mMeasureVM.MeasureState.filter_edge_allowed && mMeasureVM.MeasureState.filter_edge ||
                mMeasureVM.MeasureState.filter_face_allowed && mMeasureVM.MeasureState.filter_face ||
                mMeasureVM.MeasureState.filter_point_allowed && mMeasureVM.MeasureState.filter_point ||
                mMeasureVM.MeasureState.filter_hole_allowed && mMeasureVM.MeasureState.filter_hole)
            {
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByEdge, mMeasureVM.MeasureState.filter_edge);
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByFace, mMeasureVM.MeasureState.filter_face);
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByVertex, mMeasureVM.MeasureState.filter_point);
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByHole, mMeasureVM.MeasureState.filter_hole);
            }
            else
            {
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByEdge, true);
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByFace, true);
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByVertex, true);
                mMeasureMgr_View.SetFilter(MeasureFilterType.cByHole, true);
            }
        }
    }
}

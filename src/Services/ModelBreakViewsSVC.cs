/*
 * Keeps a list of model break views in step with the active document and turns breaks on and off
 * through the document's break manager. Messenger messages tokened to the view drive document set,
 * switch, configuration change, removal and collapse. Each handler works on mTheDoc, which is also
 * the only document whose OnMBVChanged event is wired to UpdateTheUI. A per-document cache of
 * MBVData lets a switch back to an earlier document restore its list and its active flags instead
 * of rebuilding them. List clicks reset the other breaks and toggle the chosen one, then update
 * the section button, measure availability and named-views hit testing on the newest main window.
 */
using System.Collections.Generic;

using GalaSoft.MvvmLight.Messaging;

using edLib.ViewModels;
using edLib.Views;
using IEdw;
using edLib.Models;

using System;
using Microsoft.Web.WebView2.Core;


namespace edLib.Services
{
    /// <summary>
	/// A "Service" that sets up callbacks to update a (MVVM) ViewModel
	/// </summary>
    public class ModelBreakViewsSVC
    {


        private ModelBreakViewsVM mModelBreakViewsVM;
        private ModelBreakViews mModelBreakViewsView;
        /// <summary>
        /// Document currently shown. It is null until the first SetDocument, and again after a
        /// SetDocument or SwitchDataContext with no document.
        /// </summary>
        private IEdw_Doc mTheDoc;
        /// <summary>
        /// Cached list per document. SetDocument fills it, SwitchConfig replaces entries,
        /// SwitchDataContext reads it and RemoveDocument removes entries; each stored value is the
        /// MBVData just assigned to the view model.
        /// </summary>
        private Dictionary<IEdw_Doc,MBVData> mDataContextDictionary;

        /// <summary>
        /// Last break state reported through UpdateTheUI or ToggleCheckOfExplode; set back to false
        /// after every click-driven toggle.
        /// </summary>
        private bool mMBVUIState = false;


        /// <summary>
        /// Handles a left-button release on the break list. mTheDoc must be set, because its
        /// manager is fetched before the selection check. With nothing selected the method returns
        /// early and leaves both state fields as they were.
        /// </summary>
        private void List_MBVs_MouseLeftButtonUp_Execute(object obj)
        {
            IEdw_MBVMgr edw_MBVmgr = mTheDoc.GetMBVMgr();

            if(mModelBreakViewsVM.List_MBVs_SelectedIndex == -1 || mModelBreakViewsVM.List_MBVs_SelectedItem == null)
            {
                return;
            }

            MBVNode theItem = mModelBreakViewsVM.List_MBVs_SelectedItem;

            if(theItem != null)
            {
                // Resetting every other break first means only the clicked item can still be
                // active when it is toggled below.
                ResetMBVs(theItem);

                // The newest entry in mainWindowCollection is the window that gets updated; an
                // empty collection makes the index -1 and throws.
                BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

                // Tells the 3D views control that a drag has ended. Unlike
                // xList_MBVs_SelectionChanged, this is sent whether or not the document has 3D
                // views.
                Messenger.Default.Send(eDrawingsMessage._3DViewDragEndMsg, baseWindow.BtbControl._3dviews);

                if (theItem.Active == true)
                {
                    // Then turn it off
                    edw_MBVmgr.ModelBreakOrUnbreak(theItem.MBVName, false);
                    theItem.Active = !theItem.Active;
                    // While a break is shown the section button is disabled and named views stop
                    // taking clicks; turning the break off restores both.
                    baseWindow.BtbControl.tSection.IsEnabled = true;
                    baseWindow.DocProps.IsMBVSelected = false;
                    // Measure is available only with no break selected and with both measure
                    // managers allowing it. IsMBVSelected is false at this point, so the result is
                    // MeasureMgr_Doc.Allowed && MeasureMgr_View.Allowed; if either manager is
                    // missing, the previous measure_enabled value stays.
                    if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_Doc != null)
                    {
                        if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_View != null)
                        {
                            baseWindow.DocProps.measure_enabled = !baseWindow.DocProps.IsMBVSelected && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_Doc.Allowed && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_View.Allowed;
                        }
                    }
                    baseWindow.HudControl.namedviews.NamedViewsList.IsHitTestVisible = true;
                }
                else
                {
                    // Turn it on
                    edw_MBVmgr.ModelBreakOrUnbreak(theItem.MBVName, true);
                    theItem.Active = !theItem.Active;
                    baseWindow.BtbControl.tSection.IsEnabled = false;
                    baseWindow.DocProps.IsMBVSelected = true;
                    if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_Doc != null)
                    {
                        if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_View != null)
                        {
                            // IsMBVSelected was just set to true, so this always yields false
                            // while the break is on.
                            baseWindow.DocProps.measure_enabled = !baseWindow.DocProps.IsMBVSelected && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_Doc.Allowed && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_View.Allowed;
                        }
                    }
                    baseWindow.HudControl.namedviews.NamedViewsList.IsHitTestVisible = false;
                }
            }
            // Clears the name and state that UpdateTheUI records while the panel is hidden; these
            // lines are reached only when a selection existed.
            mMBVUIState = false;
            mMBVItemToToggle = string.Empty;
        }

        /// <summary>
        /// Name of the break last reported by the manager while the panel was hidden; empty when no
        /// such report is held.
        /// </summary>
        private string mMBVItemToToggle = string.Empty;

        /// <summary>
        /// Registration uses the view as the token, so only messages sent with this view as the
        /// token reach this instance.
        /// </summary>
        public ModelBreakViewsSVC(ModelBreakViewsVM ModelBreakViewsVM, ModelBreakViews modelBreakViewsView)
        {
            //
            // constructor stuff
            mModelBreakViewsVM = ModelBreakViewsVM;
            mModelBreakViewsView = modelBreakViewsView;
            //
            // Setup the messenger callbacks
            RegisterMessages();

            mDataContextDictionary = new Dictionary<IEdw_Doc, MBVData>();

            // The view model's click command runs List_MBVs_MouseLeftButtonUp_Execute; the handler
            // ignores the command parameter.
            mModelBreakViewsVM.List_MBVs_MouseLeftButtonUp = new RelayCommand(List_MBVs_MouseLeftButtonUp_Execute);
        }

        /// <summary>
        /// Create Messenger object to handle loosely coupled messaging
        /// </summary>
        private void RegisterMessages()
        {
            // Register Messages
            Messenger.Default.Register<SetDocumentMsg>(this, mModelBreakViewsView, message =>
            {
                // Handlers write HasMBVs back onto the message. Messenger.Send runs handlers
                // synchronously, so the sender can read the result as soon as Send returns. Each
                // handler acts on DocumentContext.Doc, not on data carried by the message.
                message.HasMBVs = SetDocument(DocumentContext.Doc);
            });

            Messenger.Default.Register<SwitchDataContextMsg>(this, mModelBreakViewsView, message =>
            {
                message.HasMBVs = SwitchDataContext(DocumentContext.Doc);
            });

            Messenger.Default.Register<SwitchConfigMsg>(this, mModelBreakViewsView, message =>
            {
                message.HasMBVs = SwitchConfig(DocumentContext.Doc);
            });

            Messenger.Default.Register<RemoveDocumentMsg>(this, mModelBreakViewsView, ((RemoveDocumentMsg RemoveDocumentMsg) => { RemoveDocument_Execute(RemoveDocumentMsg); }), false);

            Messenger.Default.Register<CollapseMBVsMsg>(this, mModelBreakViewsView, ((CollapseMBVsMsg action) => { CollapseMBVs(action.Doc); }), false);

            // Removes every registration this instance holds, across all message types and tokens;
            // RegisterMessages runs only from the constructor, so nothing registers again
            // afterwards.
            Messenger.Default.Register<UnregisterMsg>(this, mModelBreakViewsView, ((UnregisterMsg action) => { Messenger.Default.Unregister(this); }), false);
        }

        /// <summary>
        /// Sets the document from the SetDocument event
        /// </summary>
        private bool SetDocument(IEdw_Doc doc)
        { 
            // A null document detaches the break-change handler from the old document and clears
            // the list, but the old document's cache entry is kept.
            if (doc == null)
            {
                if (mTheDoc != null)
                {
                    mTheDoc.GetMBVMgr().OnMBVChanged -= UpdateTheUI;
                }
                mModelBreakViewsVM.List_MBVs = null;
                mTheDoc = null;
                return false;
            }

            // Only the document shown updates the list.
            if (mTheDoc != null)
                mTheDoc.GetMBVMgr().OnMBVChanged -= UpdateTheUI;
            mTheDoc = doc;
            
            IEdw_MBVMgr edw_MBVmgr = mTheDoc.GetMBVMgr();

            // A fresh MBVData is built from the document each time, so Active flags from an
            // earlier list are not carried over.
            mModelBreakViewsVM.List_MBVs = new MBVData(mTheDoc);
            // Dictionary.Add throws ArgumentException if this document is already cached, so a
            // document has to be removed before it is set again.
            mDataContextDictionary?.Add(mTheDoc, mModelBreakViewsVM.List_MBVs);

            
            
            bool hasMBVs = mModelBreakViewsVM.List_MBVs.DataItemsCount > 0;
            edw_MBVmgr.OnMBVChanged += UpdateTheUI;

            return hasMBVs;
        }

        private bool SwitchConfig(IEdw_Doc doc)
        {

            // Only a configuration change on the document already shown is handled; any other
            // document returns false and nothing changes.
            if (mTheDoc == null || mTheDoc != doc)
                return false;

            // The list is rebuilt for the new configuration and replaces the cached entry; a
            // document that is not yet cached is not added.
            mModelBreakViewsVM.List_MBVs = new MBVData(mTheDoc);
            if (mDataContextDictionary != null)
            {
                if (mDataContextDictionary.ContainsKey(mTheDoc))
                {
                    mDataContextDictionary[mTheDoc] = mModelBreakViewsVM.List_MBVs;
                }
            }

            bool hasMBVs = mModelBreakViewsVM.List_MBVs.DataItemsCount > 0;

            // Every break is marked inactive, reset in the manager and unbroken, so the new
            // configuration starts with the model whole. With no breaks the loop is skipped, but
            // the window state below is still restored.
            for (int i = 0; i < mModelBreakViewsVM.List_MBVs.DataItemsCount; i++)
            {
                string iExplodeName = mModelBreakViewsVM.List_MBVs.RootNodes[i].MBVName;
                mModelBreakViewsVM.List_MBVs.RootNodes[i].Active = false;
                IEdw_MBVMgr edw_MBVmgr = mTheDoc.GetMBVMgr();
                edw_MBVmgr.ResetMBV(mModelBreakViewsVM.List_MBVs.RootNodes[i].MBVName);
                edw_MBVmgr.ModelBreakOrUnbreak(iExplodeName, false);
            }

            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            // With no break active, the section button is enabled, IsMBVSelected is cleared and
            // measure availability falls back to the two managers' Allowed flags.
            baseWindow.BtbControl.tSection.IsEnabled = true;
            baseWindow.DocProps.IsMBVSelected = false;
            if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_Doc != null)
            {
                if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_View != null)
                {
                    baseWindow.DocProps.measure_enabled = !baseWindow.DocProps.IsMBVSelected && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_Doc.Allowed && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_View.Allowed;
                }
            }
            return hasMBVs;
        }

        /// <summary>
        /// Change document from the SwitchDataContext event
        /// </summary>
        private bool SwitchDataContext(IEdw_Doc doc)
        {

            // The break-change event follows the document shown.
            if (mTheDoc != null)
                mTheDoc.GetMBVMgr().OnMBVChanged -= UpdateTheUI;
            // Nothing is rebuilt here, unlike in SetDocument. A cached list is restored; a null
            // document or one never set leaves the list empty and returns false.
            mTheDoc = doc;
            if (mTheDoc != null)
                mTheDoc.GetMBVMgr().OnMBVChanged += UpdateTheUI;
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            bool hasMBVs = false;
            if (mTheDoc != null && mDataContextDictionary != null && mDataContextDictionary.ContainsKey(mTheDoc))
            {
                mModelBreakViewsVM.List_MBVs = mDataContextDictionary[mTheDoc];
            }
            else
            {
                mModelBreakViewsVM.List_MBVs = null;
                baseWindow.DocProps.IsMBVSelected = false;
                // The section button is enabled only for non-drawing documents; for a drawing it
                // keeps its current state.
                if(!baseWindow.DocProps.is_drawing)
                {
                    baseWindow.BtbControl.tSection.IsEnabled = true;
                }
                return hasMBVs;
            }

            hasMBVs = mModelBreakViewsVM.List_MBVs.DataItemsCount > 0;
            
            baseWindow.DocProps.IsMBVSelected = false;

            // IsMBVSelected is derived from the restored list. For example, with cached nodes A
            // inactive and B active, the loop stops at B, IsMBVSelected becomes true and the
            // section button is disabled.
            foreach (MBVNode itr in mModelBreakViewsVM.List_MBVs.RootNodes)
            {
                if (itr.Active)
                {
                    baseWindow.DocProps.IsMBVSelected = true;
                    break;
                }
            }
            if (!baseWindow.DocProps.IsMBVSelected)
            {
                baseWindow.BtbControl.tSection.IsEnabled = true;
            }
            else
            {
                baseWindow.BtbControl.tSection.IsEnabled = false;
            }

            return hasMBVs;
        }

        /// <summary>
        /// Remove the selected document from the RemoveDocumentMsg event
        /// </summary>
        private void RemoveDocument_Execute(RemoveDocumentMsg RemoveDocumentMsg)
        {
            // The document removed is DocumentContext.Doc; nothing on the message itself is used.
            RemoveDocument(DocumentContext.Doc);
        }

        /// <summary>
        /// Removes the Data Context of the passed docuemnt
        /// </summary>
        private void RemoveDocument(IEdw_Doc doc)
        {
            // Only the cache entry is dropped, and mTheDoc and its event handler stay as they are.
            // A null doc makes ContainsKey throw ArgumentNullException.
            if (mDataContextDictionary != null)
            {
                if (mDataContextDictionary.ContainsKey(doc))
                {
                    mDataContextDictionary.Remove(doc);
                } 
            }
        }

        /// <summary>
        /// Gets the toggle checkbox item from the specified string
        /// iExplodeName is the name to search and match
        /// </summary>
        private MBVNode GetToggleItemFromName(string iExplodeName)
        {
            // Scans the first DataItemsCount root nodes and returns the first one whose MBVName
            // matches exactly (ordinal, case-sensitive), or null when none matches.
            MBVNode theExplodeItem = null;
            for (int i = 0; i < mModelBreakViewsVM.List_MBVs.DataItemsCount; i++)
            {
                string theExplodeItemName = mModelBreakViewsVM.List_MBVs.RootNodes[i].MBVName;
                if (iExplodeName.Equals(theExplodeItemName))
                {
                    theExplodeItem = mModelBreakViewsVM.List_MBVs.RootNodes[i];
                    break;
                }
            }
            return theExplodeItem;
        }

        /// <summary>
        /// Called by the current document's break manager with the changed break's name and a
        /// numeric state. Convert.ToBoolean treats any non-zero state as true: 2 gives true and 0
        /// gives false.
        /// </summary>
        private void UpdateTheUI(string iExplodeName, long iState)
        {
            bool isExploded = Convert.ToBoolean(iState);

            // When the panel is visible, the checkboxes are updated at once. Otherwise only the
            // name and state are recorded and the list is left unchanged.
            if (mModelBreakViewsVM.ModelBreakViews_Visibility == System.Windows.Visibility.Visible)
            {
                mMBVUIState = ToggleCheckOfExplode(iExplodeName, isExploded);
                mMBVItemToToggle = string.Empty;
            }
            else
            {
                mMBVItemToToggle = iExplodeName;
                if (iState == 0)
                    mMBVUIState = false;
                else
                    mMBVUIState = true;
            }
        }

        private bool ToggleCheckOfExplode(string iExplodeName, bool iState)
        {
            bool isExploded = false;
            // Sets the named node to iState and every other node to inactive, so the list shows at
            // most one break. With nodes A, B, C and ("B", true), the flags become false, true,
            // false and the result is true; a name not in the list clears every node and returns
            // false.
            for (int i = 0; i < mModelBreakViewsVM.List_MBVs.DataItemsCount; i++)
            {
                string theExplodeItemName = mModelBreakViewsVM.List_MBVs.RootNodes[i].MBVName;
                if (iExplodeName.Equals(theExplodeItemName))
                {
                    isExploded = iState;
                    mModelBreakViewsVM.List_MBVs.RootNodes[i].Active = iState;
                }
                else
                {
                    mModelBreakViewsVM.List_MBVs.RootNodes[i].Active = false;
                }
            }
            return isExploded;
        }

        private void CollapseMBVs(IEdw_Doc doc)
        {
            // Acts only for the document shown. Each root node is marked inactive, and the manager
            // is told to collapse its break views.
            if (doc == null || mTheDoc != doc)
                return;

            for (int i = 0; i < mModelBreakViewsVM.List_MBVs.DataItemsCount; i++)
            {
                mModelBreakViewsVM.List_MBVs.RootNodes[i].Active = false;
                mTheDoc.GetMBVMgr().CollapseAllMBVViews();
            }
        }
       

        /// <summary>
        /// Marks inactive, and resets in the manager, every root node except mbvNode; with no
        /// argument every node is reset. For nodes A, B, C and mbvNode B, A and C are reset while B
        /// keeps its Active flag, which the click handlers then toggle.
        /// </summary>
        private void ResetMBVs(MBVNode mbvNode = null)
        {
            for (int i = 0; i < mModelBreakViewsVM.List_MBVs.DataItemsCount; i++)
            {
                if (!((mbvNode != null) && (mbvNode.Equals(mModelBreakViewsVM.List_MBVs.RootNodes[i]))) || mbvNode == null)
                {
                    mModelBreakViewsVM.List_MBVs.RootNodes[i].Active = false;
                    mTheDoc.GetMBVMgr().ResetMBV(mModelBreakViewsVM.List_MBVs.RootNodes[i].MBVName);
                }
            }
        }


        /// <summary>
        /// Performs the same toggle as the click handler, except that the drag-end message is sent
        /// only when the document has 3D views. mTheDoc must be set before the selection is
        /// checked.
        /// </summary>
        internal void xList_MBVs_SelectionChanged()
        {
            IEdw_MBVMgr edw_MBVmgr = mTheDoc.GetMBVMgr();

            if (mModelBreakViewsVM.List_MBVs_SelectedIndex == -1 || mModelBreakViewsVM.List_MBVs_SelectedItem == null)
            {
                return;
            }

            MBVNode theItem = mModelBreakViewsVM.List_MBVs_SelectedItem;

            if (theItem != null)
            {
                ResetMBVs(theItem);
                BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

                if (baseWindow.DocProps.Has3DViews)
                {
                    Messenger.Default.Send(eDrawingsMessage._3DViewDragEndMsg, baseWindow.BtbControl._3dviews);
                }

                if (theItem.Active == true)
                {
                    // Then turn it off
                    edw_MBVmgr.ModelBreakOrUnbreak(theItem.MBVName, false);
                    theItem.Active = !theItem.Active;
                    baseWindow.BtbControl.tSection.IsEnabled = true;
                    baseWindow.DocProps.IsMBVSelected = false;
                    if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_Doc != null)
                    {
                        if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_View != null)
                        {
                            baseWindow.DocProps.measure_enabled = !baseWindow.DocProps.IsMBVSelected && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_Doc.Allowed && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_View.Allowed;
                        }
                    }
                    baseWindow.HudControl.namedviews.NamedViewsList.IsHitTestVisible = true;
                }
                else
                {
                    // Turn it on
                    edw_MBVmgr.ModelBreakOrUnbreak(theItem.MBVName, true);
                    theItem.Active = !theItem.Active;
                    baseWindow.BtbControl.tSection.IsEnabled = false;
                    baseWindow.DocProps.IsMBVSelected = true;
                    if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_Doc != null)
                    {
                        if (baseWindow?.BtbControl?.measure?.MeasureVM?.MeasureSVC?.MeasureMgr_View != null)
                        {
                            baseWindow.DocProps.measure_enabled = !baseWindow.DocProps.IsMBVSelected && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_Doc.Allowed && baseWindow.BtbControl.measure.MeasureVM.MeasureSVC.MeasureMgr_View.Allowed;
                        }
                    }
                    baseWindow.HudControl.namedviews.NamedViewsList.IsHitTestVisible = false;
                }
            }
            mMBVUIState = false;
            mMBVItemToToggle = string.Empty;
        }
    }
}

/*
 * Keeps the named 3D views list in step with the active document and applies a chosen view through
 * the document's 3D views manager. Messages tokened to the view set, switch and remove documents.
 * Set and switch rewire the SectionSelection event so that only the document in theDoc reports
 * section changes. A per-document cache lets a switch restore a list built earlier. Selecting an
 * item activates that view and clears the others, or deactivates it if it was already active;
 * section reports are mirrored onto the newest main window and its document.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using edLib.ViewModels;
using edLib.Views;
using IEdw;
using edLib.Models;

namespace edLib.Services
{
    /// <summary>
	/// A "Service" that sets up callbacks to update a (MVVM) ViewModel
	/// </summary>
    public class NamedViewsSVC
    {
        private NamedViewsVM mNamedViewsVM;
        private NamedViews mNamedViewsView;
        private IEdw_Doc theDoc;
        /// <summary>
        /// Lists built per document: SetDocument adds them, RemoveDocument or a SetDocument with no
        /// document removes them, and SwitchDataContext reads them.
        /// </summary>
        private Dictionary<IEdw_Doc, NamedViewData> DataContextDictionary;

        public NamedViewsSVC(NamedViewsVM NamedViewsVM, NamedViews namedViews)
        {
            mNamedViewsVM = NamedViewsVM;
            mNamedViewsView = namedViews;
            
            // The selection command expects the ListBox itself as its parameter, which
            // NamedViewsListChanged_Execute casts and reads.
            mNamedViewsVM.NamedViewsList_SelectionChanged = new RelayCommand(NamedViewsListChanged_Execute);
            
            // Setup the messenger callbacks
            RegisterMessages();


            DataContextDictionary = new Dictionary<IEdw_Doc, NamedViewData>();
        }

        /// <summary>
        /// Create Messenger object to handle loosely coupled messaging
        /// </summary>
        private void RegisterMessages()
        {
            // Register Messages
            Messenger.Default.Register<SetDocumentMsg>(this, mNamedViewsView, ((SetDocumentMsg SetDocumentMsg) => { SetDocument_Execute(SetDocumentMsg); }), false);

            Messenger.Default.Register<SwitchDataContextMsg>(this, mNamedViewsView, ((SwitchDataContextMsg SwitchDataContextMsg) => { SwitchDataContext_Execute(SwitchDataContextMsg); }), false);

            Messenger.Default.Register<RemoveDocumentMsg>(this, mNamedViewsView, ((RemoveDocumentMsg RemoveDocumentMsg) => { RemoveDocument_Execute(RemoveDocumentMsg); }), false);
            Messenger.Default.Register<UnregisterMsg>(this, mNamedViewsView, ((UnregisterMsg action) => { Messenger.Default.Unregister(this); }), false);
        }

        /// <summary>
        /// Sets the document from the SetDocument event
        /// </summary>
        private void SetDocument_Execute(SetDocumentMsg SetDocumentMsg)
        {
            SetDocument(DocumentContext.Doc);
        }

        public void SetDocument(IEdw_Doc doc)
        {
            // Set the data
            if (doc == null)
            {
                // A null document detaches the section handler and drops the old document's cache
                // entry; the view model keeps its last NamedViewData.
                if (theDoc != null)
                {
                    IEdw_3DViewsMgr edw3dm = theDoc.Get3DViewsMgr();
                    if (edw3dm != null)
                    {
                        edw3dm.SectionSelection -= this.edw3DViewsmgr_SectionSelection;
                    }
                    if (DataContextDictionary != null)
                    {
                        if (DataContextDictionary.ContainsKey(theDoc))
                        {
                            DataContextDictionary[theDoc] = null;
                            DataContextDictionary.Remove(theDoc);
                        } 
                    }
                }
                theDoc = null;
                return;
            }

            // Set the data; only the document shown keeps the section event.
            if (theDoc != null)
                theDoc.Get3DViewsMgr().SectionSelection -= this.edw3DViewsmgr_SectionSelection;
            theDoc = doc;

            mNamedViewsVM.NamedViewData = new NamedViewData(theDoc);

            if (DataContextDictionary != null)
            {
                // Add throws ArgumentException if the document is already cached, so a document
                // has to be removed before it is set again.
                DataContextDictionary.Add(theDoc, mNamedViewsVM.NamedViewData);
            }
            
            theDoc.Get3DViewsMgr().SectionSelection += this.edw3DViewsmgr_SectionSelection;
        }

        /// <summary>
        /// Change document from the SwitchDataContext event
        /// </summary>
        private void SwitchDataContext_Execute(SwitchDataContextMsg SwitchDataContextMsg)
        {
            SwitchDataContext(DocumentContext.Doc);
        }
        public void SwitchDataContext(IEdw_Doc doc)
        {
            // The section event follows the document shown.
            if (theDoc != null)
                theDoc.Get3DViewsMgr().SectionSelection -= this.edw3DViewsmgr_SectionSelection;
            theDoc = doc;
            if (theDoc != null)
                theDoc.Get3DViewsMgr().SectionSelection += this.edw3DViewsmgr_SectionSelection;

            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

            // Set the data
            if (DataContextDictionary != null && doc != null && DataContextDictionary.ContainsKey(doc))
            {
                mNamedViewsVM.NamedViewData = DataContextDictionary[theDoc];
                mNamedViewsVM.HasNamedViews = (mNamedViewsVM.NamedViewData.DataItemsCount > 0);
            }
            else
            {
                mNamedViewsVM.HasNamedViews = false;
                
            }

            // The section flag follows the window's own Doc, not the doc argument; with no window
            // document it becomes false.
            if(baseWindow.Doc == null)
            {
                baseWindow.DocProps.HasNoSection = false;
                return;
            }

            baseWindow.DocProps.HasNoSection = baseWindow.Doc.HasNoSection;
        }

        /// <summary>
        /// Remove the selected document from the RemoveDocumentMsg event
        /// </summary>
        private void RemoveDocument_Execute(RemoveDocumentMsg RemoveDocumentMsg)
        {
            RemoveDocument(DocumentContext.Doc);
        }
        public void RemoveDocument(IEdw_Doc doc)
        {
            if (DataContextDictionary != null)
            {
                // A null doc makes ContainsKey throw ArgumentNullException; the section event
                // stays wired to theDoc.
                if (DataContextDictionary.ContainsKey(doc))
                {
                    DataContextDictionary.Remove(doc);

                } 
            }
        }

        /// <summary>
        /// Creates and executes the command for selecting listbox items
        /// Which set the view to which every chosen item
        /// </summary>
        private void NamedViewsListChanged_Execute(object obj)
        {
            // The parameter has to be a ListBox or null; any other type makes the cast throw
            // InvalidCastException.
            ListBox namedViews = (ListBox)obj;

            if (namedViews == null)
            {
                return;
            }

            if (theDoc == null || namedViews.SelectedIndex == -1 || namedViews.SelectedItem == null)
            {
                return;
            }

            NamedViewNode _3dView = (NamedViewNode)namedViews.SelectedItem;
            //
            if (_3dView != null)
            {
                BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

                // Before the view changes, the view-orientation radio buttons are cleared, the
                // window is marked as using the view panel and the section button is unchecked.
                baseWindow.HudControl.ClearVOgroupradioBtns();
                baseWindow.IsViewPanelInUse = true;
                baseWindow.BtbControl.tSection.IsChecked = false;

                IEdw_3DViewsMgr edw3dm = theDoc.Get3DViewsMgr();

                // Clicking the active view again passes -1 to Set3dView, clears the node's flag
                // and clears the ListBox selection.
                if (_3dView.Active == true)
                {
                    edw3dm.Set3dView(-1);
                    _3dView.Active = !_3dView.Active;
                    baseWindow.BtbControl.tSection.IsChecked = false;
                    namedViews.SelectedIndex = -1;
                }
                else
                {
                    // Other nodes are deactivated after Set3dView so that exactly one node ends up
                    // active. With views 0, 1 and 2 and view 1 chosen, nodes 0 and 2 become
                    // inactive and node 1 becomes active.
                    edw3dm.Set3dView(_3dView.Index);
                    // The view shown before is no longer the active one.
                    foreach (NamedViewNode node in namedViews.Items)
                    {
                        if (node != _3dView)
                            node.Active = false;
                    }
                    _3dView.Active = !_3dView.Active;
                }
            }
        }

        /// <summary>
        /// Raised by the current document's 3D views manager, where true means a section is on. The
        /// inverted value goes to both DocProps and the window's Doc, and the section button is
        /// checked to match.
        /// </summary>
        private void edw3DViewsmgr_SectionSelection(bool state)
        {
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

            baseWindow.DocProps.HasNoSection = !state;
            baseWindow.Doc.HasNoSection = !state;
            baseWindow.BtbControl.tSection.IsChecked = state;
        }
    }
}

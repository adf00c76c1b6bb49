/*
 * Keeps one 3D-view list data object per open document and swaps it into the view model when
 * messages announce that a document was set, switched to or removed. The constructor registers
 * message handlers, creates the per-document dictionary, reads the saved Show All state and wires
 * the view model's commands. SetDocument subscribes to the document's 3D views manager events, and
 * selecting a list item pushes config, display state, explode, break view and annotation updates
 * before applying the view. The Do3DViewReset flag on the active window is shared between
 * selection, drag end and reset handling, and decides whether a later view change clears the list
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using edLib.Models;
using edLib.ViewModels;
using edLib.Views;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;

using IEdw;

namespace edLib.Services
{
    public class _3DViewsSVC : ObservableObject
    {
        _3DViewsVM m_3DViewsVM;
        _3DViews m_3DViewsView;

        IEdw_Doc theDoc;

        /// <summary>
        /// Holds list data only for documents added by SetDocument while the window reported 3D
        /// views; Show All toggles and Reset3dViews replace an entry, RemoveDocument deletes it.
        /// </summary>
        Dictionary<IEdw_Doc, _3DViewsData> DataContextDictionary;
        /// <summary>
        /// Read once from the registry in the constructor and applied to each document that has two
        /// or more configurations.
        /// </summary>
        private bool m_ShowAllButtonCheckStatus;

        /// <summary>
        /// Rebuilds the list data for the current document with its show-all argument equal to
        /// tShowAll_IsChecked at the moment the command runs; documents missing from the dictionary
        /// are left unchanged.
        /// </summary>
        private void tShowAll_Execute(object obj)
        {
            if (m_3DViewsVM.tShowAll_IsChecked == false)
            {
                if (DataContextDictionary != null && theDoc != null && DataContextDictionary.ContainsKey(theDoc))
                {
                    m_3DViewsVM._3DViewsData = new _3DViewsData(theDoc, false);
                    DataContextDictionary[theDoc] = m_3DViewsVM._3DViewsData;
                }
            }
            else
            {
                if (DataContextDictionary != null && theDoc != null && DataContextDictionary.ContainsKey(theDoc))
                {
                    m_3DViewsVM._3DViewsData = new _3DViewsData(theDoc, true);
                    DataContextDictionary[theDoc] = m_3DViewsVM._3DViewsData;
                }
            }
        }

        /// <summary>
        /// Applies the selected 3D view: the config and display state go to the configs control
        /// first, then explodes, model break views and annotations are updated, any playing
        /// animation is stopped, and only then is Set3dView called.
        /// </summary>
        private void List_3DViews_SelectionChanged_Execute(object obj)
        {
            if (m_3DViewsVM.List_3DViews_SelectedIndex == -1
                || m_3DViewsVM.List_3DViews_SelectedItem == null
                )
            {
                return;
            }

            if (theDoc == null)
            {
                return;
            }

            IEdw_3DViewsMgr the3DViewsMgr = theDoc.Get3DViewsMgr();
            if (the3DViewsMgr == null)
            {
                return;
            }

            _3DViewsNode _3dViewItem = m_3DViewsVM.List_3DViews_SelectedItem;
            if (_3dViewItem == null) return;

            if (_3dViewItem != null)
            {
                // The last window in mainWindowCollection is treated as the active window.
                BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
                if (baseWindow == null) return;

                // Cleared while the view is applied, so that DragEnd and Reset3dViews, which clear
                // the selection only when the flag is true, leave it alone; the early returns
                // below leave the flag false.
                baseWindow.Do3DViewReset = false;
                if (baseWindow.BtbControl.configs == null) return;

                SetConfigMsg setConfigMsg = new SetConfigMsg();
                setConfigMsg.ConfigToShow = the3DViewsMgr.GetConfigToShow(_3dViewItem._3dViewIndex);
                // Sent with the configs control as token, so only handlers registered under that
                // token receive it.
                Messenger.Default.Send(setConfigMsg, baseWindow.BtbControl.configs);

                SetDisplayStateMsg setDisplayStateMsg = new SetDisplayStateMsg();
                setDisplayStateMsg.DisplayStateToShow = the3DViewsMgr.GetDisplayStateToShow(_3dViewItem._3dViewIndex);
                Messenger.Default.Send(setDisplayStateMsg, baseWindow.BtbControl.configs);


                // Only parts send this message; HasMBVs is read back right after Send, so whatever
                // value the receiving handler stores there is what the window records.
                SwitchConfigMsg switchConfigMsg = new SwitchConfigMsg();
                if (theDoc.isAssembly == true 
                    && baseWindow.BtbControl.explodes != null)
                {
                    baseWindow.HasExplodes = baseWindow.BtbControl.explodes.SwitchConfig();
                }
                if (theDoc.isPart == true 
                    && baseWindow.BtbControl.modelbreakviews != null)
                {
                    Messenger.Default.Send(switchConfigMsg, baseWindow.BtbControl.modelbreakviews);
                    baseWindow.DocProps.HasMBVs = switchConfigMsg.HasMBVs;
                }

                if (baseWindow.BtbControl.annotations == null) return;
                // Annotations are reset before Set3dView so the loop below starts from the reset
                // state and then checks the ones the view asks for.
                Messenger.Default.Send(eDrawingsMessage.ResetAnnotationsMsg, baseWindow.BtbControl.annotations);

                if (baseWindow.BtbControl.animations == null) return;
                if (baseWindow.BtbControl.animations.AnimationsVM == null) return;
                // A playing animation is stopped through the viewing manager and marked not
                // playing before the new view is set.
                if (baseWindow.BtbControl.animations.AnimationsVM.IsPlaying == true)
                {
                    IEdw_ViewingMgr the3DViewingMgr = theDoc.GetViewingMgr();
                    if (the3DViewingMgr != null)
                    {
                        the3DViewingMgr.ViewsStop();
                    }

                    baseWindow.BtbControl.animations.AnimationsVM.IsPlaying = false;
                }

                the3DViewsMgr.Set3dView(_3dViewItem._3dViewIndex);
                if (baseWindow.BtbControl.annotations.TopAnnotViews != null
                    && baseWindow.BtbControl.annotations.AnnotationsVM.AnnotationNodes != null)
                {
                    // Checks each annotation node whose AnnotViewID is among the view's ids and
                    // never unchecks one; for example with ids {3, 7} and nodes 3, 5 and 7, nodes
                    // 3 and 7 become checked and node 5 keeps its state.
                    foreach (AnnotationNode node in baseWindow.BtbControl.annotations.AnnotationsVM.AnnotationNodes)
                    {
                        foreach (int id in the3DViewsMgr.GetAnnotIdsToShow(_3dViewItem._3dViewIndex))
                        {
                            if (id == node.AnnotViewID)
                            {
                                node.IsChecked = true;
                            }
                        }
                    }
                }
                baseWindow.Do3DViewReset = true;
            }
        }

        /// <summary>
        /// Both commands are always executable, since their predicates return true.
        /// </summary>
        public _3DViewsSVC(_3DViewsVM _3DViewsVM, _3DViews _3DViewsView)
        {
            m_3DViewsVM = _3DViewsVM;
            m_3DViewsView = _3DViewsView;

            RegisterMessages();

            DataContextDictionary = new Dictionary<IEdw_Doc, _3DViewsData>();
            m_ShowAllButtonCheckStatus = GetShowAllButtonCheckStatusRegistryValue();

            // The Tool bar Button click events and Message handlers are passed here
            _3DViewsVM.tShowAll_Clicked = new RelayCommand(tShowAll_Execute, Predicate => true);
            _3DViewsVM.List_3DViews_SelectionChanged = new RelayCommand(List_3DViews_SelectionChanged_Execute, Predicate => true);

        }

        /// <summary>
        /// Every registration uses the 3D views view as its token, so only messages sent with that
        /// token reach this instance; an UnregisterMsg removes all of this instance's
        /// registrations.
        /// </summary>
        private void RegisterMessages()
        {
            Messenger.Default.Register<SetDocumentMsg>(this, m_3DViewsView, SetDocument_Execute);
            Messenger.Default.Register<SwitchDataContextMsg>(this, m_3DViewsView, SwitchDataContext_Execute);
            Messenger.Default.Register<RemoveDocumentMsg>(this, m_3DViewsView, RemoveDocument_Execute);

            Messenger.Default.Register<_3DViewDragEndMsg>(this, m_3DViewsView, (action) =>
            {
                DragEnd();
            });

            Messenger.Default.Register<_3DViewHas3DViewDataInActiveConfigMsg>(this, m_3DViewsView, (action) =>
            {
                Has3DViewDataInActiveConfig(action.Doc, action.Has3dViews);
            });

            Messenger.Default.Register<UnregisterMsg>(this, m_3DViewsView, (action) =>
            {
                Messenger.Default.Unregister(this);
            });
        }

        /// <summary>
        /// The message content is not used; the document comes from DocumentContext.Doc.
        /// </summary>
        private void SetDocument_Execute(SetDocumentMsg SetDocumentMsg)
        {
            SetDocument(DocumentContext.Doc);
        }

        /// <summary>
        /// A null document detaches the manager events only when the window still reports 3D views,
        /// matching the condition under which they were attached below.
        /// </summary>
        private void SetDocument(IEdw_Doc doc)
        {
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

            if (doc == null)
            {
                if (theDoc != null && theDoc.Get3DViewsMgr() != null)
                {
                    if (baseWindow.DocProps.Has3DViews == true)
                    {
                        theDoc.Get3DViewsMgr().OnDragEnd -= DragEnd;
                        theDoc.Get3DViewsMgr().ExplodeSelection -= ExplodeSelection;
                        theDoc.Get3DViewsMgr().MBVSelection -= MBVSelection;
                    }

                    theDoc = null;
                }
                return;
            }

            theDoc = doc;
            // The list is first built with show-all false, then the Show All button state is
            // decided.
            m_3DViewsVM._3DViewsData = new _3DViewsData(theDoc, false);

            if (baseWindow.DocProps.Has3DViews == true)
            {
                if (DataContextDictionary != null)
                {
                    // Dictionary.Add throws if the document is already a key, so this expects one
                    // SetDocument per document before it is removed.
                    DataContextDictionary.Add(theDoc, m_3DViewsVM._3DViewsData);
                }

                theDoc.Get3DViewsMgr().OnDragEnd += DragEnd;
                theDoc.Get3DViewsMgr().ExplodeSelection += ExplodeSelection;
                theDoc.Get3DViewsMgr().MBVSelection += MBVSelection;
                // With fewer than two configurations, or an old file config, Show All is forced
                // checked and disabled; for example, a document with one configuration gets a
                // checked, disabled button regardless of the registry value.
                if (theDoc.GetConfigMgr().Configs.Count < 2 || m_3DViewsVM._3DViewsData.IsOldFileConfig == true)
                {
                    m_3DViewsVM.tShowAll_IsChecked = true;
                    m_3DViewsVM.tShowAll_IsEnabled = false;
                }
                else
                {
                    // The registry value is copied to both the document and the window properties,
                    // and the button mirrors the window property.
                    theDoc.HasShowAll3dViews = m_ShowAllButtonCheckStatus;
                    baseWindow.DocProps.HasShowAll3dViews = m_ShowAllButtonCheckStatus;

                    m_3DViewsVM.tShowAll_IsChecked = baseWindow.DocProps.HasShowAll3dViews;
                    m_3DViewsVM.tShowAll_IsEnabled = true;
                }
            }
        }

        private void SwitchDataContext_Execute(SwitchDataContextMsg SwitchDataContextMsg)
        {
            SwitchDataContext(DocumentContext.Doc);
        }

        /// <summary>
        /// Switching to a document that is not in the dictionary marks the window as having no 3D
        /// views and leaves the previous list data in the view model.
        /// </summary>
        private void SwitchDataContext(IEdw_Doc doc)
        {
            theDoc = doc;
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

            // Enabled first, then disabled again below by an old file config or by fewer than two
            // configurations.
            m_3DViewsVM.tShowAll_IsEnabled = true;

            if (DataContextDictionary != null && DataContextDictionary.ContainsKey(doc) == true)
            {
                m_3DViewsVM._3DViewsData = DataContextDictionary[theDoc];
                baseWindow.DocProps.Has3DViews = m_3DViewsVM._3DViewsData.DataItemsCount > 0;
                if (m_3DViewsVM._3DViewsData.IsOldFileConfig == true)
                {
                    m_3DViewsVM.tShowAll_IsChecked = true;
                    m_3DViewsVM.tShowAll_IsEnabled = false;
                }
                else
                {
                    m_3DViewsVM.tShowAll_IsChecked = baseWindow.DocProps.HasShowAll3dViews;
                }
            }
            else
            {
                baseWindow.DocProps.Has3DViews = false;
            }
            
            if (theDoc.GetConfigMgr().Configs.Count < 2)
            {
                m_3DViewsVM.tShowAll_IsEnabled = false;
            }
        }

        private void RemoveDocument_Execute(RemoveDocumentMsg RemoveDocumentsMsg)
        {
            RemoveDocument(DocumentContext.Doc);
        }

        /// <summary>
        /// Removes only the dictionary entry; a missing document is ignored.
        /// </summary>
        private void RemoveDocument(IEdw_Doc doc)
        {
            if (DataContextDictionary != null && DataContextDictionary.ContainsKey(doc) == true)
            {
                DataContextDictionary.Remove(doc);
            }
        }

        /// <summary>
        /// Does nothing unless the active window shows the current document. If a selection was
        /// just applied, the list selection and an active named view selection are cleared and the
        /// flag is reset; otherwise, with nothing selected, the list is rebuilt using the current
        /// Show All state.
        /// </summary>
        public void Reset3dViews()
        {
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            if (baseWindow.Doc != theDoc)
            {
                return;
            }
            if (baseWindow.Do3DViewReset == true)
            {
                m_3DViewsVM.List_3DViews_SelectedIndex = -1;
                if (baseWindow.HudControl.namedviews.NamedViewsList.SelectedItem != null
                    && (baseWindow.HudControl.namedviews.NamedViewsList.SelectedItem as NamedViewNode).Active == true)
                {
                    baseWindow.HudControl.namedviews.NamedViewsList.SelectedIndex = -1;
                }
                baseWindow.Do3DViewReset = false;
                return;
            }
            if (m_3DViewsVM.List_3DViews_SelectedIndex < 0 || m_3DViewsVM.List_3DViews_SelectedItem == null)
            {
                if (DataContextDictionary != null && theDoc != null && DataContextDictionary.ContainsKey(theDoc))
                {
                    m_3DViewsVM._3DViewsData = new _3DViewsData(theDoc, m_3DViewsVM.tShowAll_IsChecked);
                    DataContextDictionary[theDoc] = m_3DViewsVM._3DViewsData;
                }
            }
        }

        /// <summary>
        /// Same reset of the list and named view selection as Reset3dViews, without rebuilding the
        /// list data.
        /// </summary>
        private void DragEnd()
        {
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            if (baseWindow.Doc != theDoc)
            {
                return;
            }
            if (baseWindow.Do3DViewReset == true)
            {
                m_3DViewsVM.List_3DViews_SelectedIndex = -1;
                if (baseWindow.HudControl.namedviews.NamedViewsList.SelectedItem != null
                    && (baseWindow.HudControl.namedviews.NamedViewsList.SelectedItem as NamedViewNode).Active == true)
                {
                    baseWindow.HudControl.namedviews.NamedViewsList.SelectedIndex = -1;
                }
                baseWindow.Do3DViewReset = false;
            }
        }

        /// <summary>
        /// Uses the window that contains the 3D views view rather than the last window, and marks
        /// every explode node with the given name active without deactivating the others.
        /// </summary>
        public void ExplodeSelection(string explName)
        {
            Window currentWindow = System.Windows.Window.GetWindow(m_3DViewsView);
            foreach (ExplodeNode exploder in ((ExplodeData)(currentWindow as BaseWindow).BtbControl.explodes.List_Explodes.DataContext).RootNodes)
            {
                if (exploder.ExplodeName == explName)
                {
                    exploder.Active = true;
                }
            }
        }

        /// <summary>
        /// Activates the break view with the given name and deactivates any other active one; each
        /// deactivation re-enables the section button and clears IsMBVSelected. For example, with A
        /// active and B picked, A is turned off and the button enabled, B is turned on, and the
        /// button is disabled after the loop.
        /// </summary>
        private void MBVSelection(string mbvName)
        {
            BaseWindow baseWindow = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            if (baseWindow.BtbControl.modelbreakviews.List_MBVs.DataContext == null) return;
            bool picked = false;
            foreach (MBVNode mbv in baseWindow.BtbControl.modelbreakviews.ModelBreakViewsVM.List_MBVs.RootNodes)
            {
                if (mbv.MBVName == mbvName)
                {
                    picked = true;
                    mbv.Active = true;
                }
                else if (mbv.Active)
                {
                    mbv.Active = false;
                    baseWindow.BtbControl.tSection.IsEnabled = true;
                    baseWindow.DocProps.IsMBVSelected = false;
                }
            }
            // Disabled after the loop, so a previously active view later in the list does not
            // enable it again.
            if (picked)
                baseWindow.BtbControl.tSection.IsEnabled = false;
        }

        /// <summary>
        /// Returns true only when the value exists under the current user key and equals 1; a
        /// missing key or value makes the call or the cast throw, and the catch leaves the result
        /// false.
        /// </summary>
        private bool GetShowAllButtonCheckStatusRegistryValue()
        {
            bool showAllButtonCheckStatus = false;
            try
            {
                RegistryKey userRegistry = null;
                // The key path includes the version string from eModelUtilities.GetVersion, so
                // each version reads its own setting.
                string key = "Software\\eDrawings\\" + eModelUtilities.GetVersion() + "\\General";
                using (userRegistry = Registry.CurrentUser.OpenSubKey(key))
                {
                    // Check the Registry to see the existing status of ShowAll button.
                    // If the Registry - ShowAllButtonCheckStatus value is 1, then the ShowAll button's ischecked should be true, else false.
                    if ((int)userRegistry.GetValue("ShowAllButtonCheckStatus") == 1)
                    {
                        showAllButtonCheckStatus = true;
                    }
                }
                userRegistry?.Close();
            }
            catch (Exception)
            {
            }
            return showAllButtonCheckStatus;
        }

        /// <summary>
        /// Ignored unless the message is about the current document and list data exists.
        /// </summary>
        private void Has3DViewDataInActiveConfig(IEdw_Doc doc, bool has3DViews)
        {
            if (m_3DViewsVM._3DViewsData != null && theDoc == doc)
            {
                m_3DViewsVM._3DViewsData.Has3dviewsInActiveConfig = has3DViews;
            }    
        }
    }
}

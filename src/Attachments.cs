/*
 * Implements a WPF panel that lists the attachments of the current IEdw document and lets the user
 * select, view, extract and delete them. Attachments receives document messages through the MVVM
 * Light messenger. For each document it builds an AttachmentData view model around an
 * E_NET_Attachment_Doc and caches both by document, so switching back to a document restores its
 * list and selection. AttachmentData turns each attachment index into an AttachmentNode and keeps
 * IsSelectionMade, AllSelected and PreviousSelection in step with SelectedNodes, while the
 * control's checkbox handlers add and remove nodes and expand Shift-clicks into ranges. The shared
 * UpdateList flag is turned off during programmatic selection changes, so nested checkbox events
 * skip range and select-all work.
 */
namespace edLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight.Messaging;
    using edLib.Services;

    public partial class Attachments : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Returns null when the running Application is not a MultipleInstanceSDIApplication, and
        /// every GetResourceString call below goes through it.
        /// </summary>
        private static MultipleInstanceSDIApplication App
        {
            get { return Application.Current as MultipleInstanceSDIApplication; }
        }

        /// <summary>
        /// Re-entrancy guard shared with AttachmentData. While it is false,
        /// GroupAttachmentCheck_CheckedOrUnchecked returns early, and Attachment_CheckedOrUnchecked
        /// skips both the Shift-range expansion and the PreviousSelection update.
        /// </summary>
        public bool UpdateList
        {
            get { return m_UpdateList; }
            set { m_UpdateList = value; }
        }

        private bool m_UpdateList = true;
        /// <summary>
        /// Document and view now on screen. SetDocument and SwitchDataContext set them, and the
        /// toolbar handlers read them for paths, child documents and parent matching.
        /// </summary>
        private IEdw.IEdw_Doc theDoc;
        private E_NET.E_NET_View theView;
        /// <summary>
        /// Attachment source for theDoc. Extract and SetMarkedForDelete in the toolbar handlers go
        /// through this instance, so it must follow the displayed document.
        /// </summary>
        private E_NET.E_NET_Attachment_Doc m_netAttachmentDoc;
        /// <summary>
        /// Per-document caches. SetDocument fills both together and RemoveDocument empties both
        /// together, and MarkForDelete relies on a key in the second also being present in the
        /// first.
        /// </summary>
        private Dictionary<IEdw.IEdw_Doc, object> DictionaryForDataContext;
        private Dictionary<IEdw.IEdw_Doc, E_NET.E_NET_Attachment_Doc> DictionaryForAttachmentsDoc;
        private int EReturnCode_Success = 0;
        private int EReturnCode_Fail = 1;

        public Attachments()
        {
            // If InitializeComponent or registration throws, the error is shown and construction
            // goes on with the dictionaries still null, which is why each dictionary access below
            // checks for null.
            try
            {
                this.InitializeComponent();

                this.RegisterMessages();

                DictionaryForDataContext = new Dictionary<IEdw.IEdw_Doc, object>();
                DictionaryForAttachmentsDoc = new Dictionary<IEdw.IEdw_Doc, E_NET.E_NET_Attachment_Doc>();
            }
            catch (Exception e)
            {
                EModelMessageBox.Show((e.InnerException ?? e).ToString(), "eDrawings", MessageBoxButton.OK);
            }
        }

        private void RegisterMessages()
        {
            // Each registration passes this control as the token, so only messages sent with this
            // same instance as token reach it. The handlers take the document from DocumentContext
            // rather than from the message, and they answer by writing HasAttachments back onto
            // the message.
            Messenger.Default.Register<Services.SetDocumentMsg>(this, this,
                (message) =>
                {
                    message.HasAttachments = this.SetDocument(DocumentContext.Doc, DocumentContext.View);
                }
                );

            Messenger.Default.Register<Services.SwitchDataContextMsg>(this, this,
                (message) =>
                {
                    message.HasAttachments = this.SwitchDataContext(DocumentContext.Doc, DocumentContext.View);
                }
                );

            Messenger.Default.Register<Services.RemoveDocumentMsg>(this, this, RemoveDocument_Execute);

            // Drops every registration made above for this recipient, so after this message the
            // control no longer reacts to document messages.
            Messenger.Default.Register<Services.UnregisterMsg>(this, this,
                (action) =>
                {
                    Messenger.Default.Unregister(this);
                }
                );
        }

        /// <summary>
        /// Builds and caches the attachment view for a newly opened document and returns whether it
        /// has attachments. A null doc clears the current document and detaches the completion
        /// handler. With zero attachments it returns false before subscribing or caching, so a
        /// later SwitchDataContext finds nothing for that doc. Dictionary.Add throws if the same
        /// doc is set twice without RemoveDocument in between.
        /// </summary>
        public bool SetDocument(IEdw.IEdw_Doc doc, E_NET.E_NET_View view)
        {
            if (doc == null)
            {
                this.theDoc = null;
                this.theView = null;

                if (this.m_netAttachmentDoc != null)
                {
                    // Removal with a new delegate over the same method works because delegate
                    // removal matches on target and method.
                    this.m_netAttachmentDoc.OnExtractionCompleted -= new E_NET.E_NET_Attachment_Doc.ExtractionCompleted(edwatt_OnExtractionCompleted);
                    this.m_netAttachmentDoc = null;
                }

                return false;
            }

            this.theDoc = doc;
            this.theView = view;

            // The new attachment doc replaces the previous one even when it turns out to have no
            // attachments.
            this.m_netAttachmentDoc = new E_NET.E_NET_Attachment_Doc(this.theDoc, this.theView);
            if (this.m_netAttachmentDoc.Count == 0)
                return false;

            this.m_netAttachmentDoc.OnExtractionCompleted += new E_NET.E_NET_Attachment_Doc.ExtractionCompleted(edwatt_OnExtractionCompleted);

            // A fresh AttachmentData starts with nothing selected. The cached instance is the one
            // restored later, so its selection survives switching documents.
            this.AttachmentsPanel.DataContext = new AttachmentData(this.m_netAttachmentDoc, this);

            if (this.DictionaryForDataContext != null)
                this.DictionaryForDataContext.Add(this.theDoc, this.AttachmentsPanel.DataContext);

            if (this.DictionaryForAttachmentsDoc != null)
                this.DictionaryForAttachmentsDoc.Add(this.theDoc, this.m_netAttachmentDoc);

            return true;
        }

        /// <summary>
        /// Restores the cached view model and attachment doc for a document already seen, and
        /// returns true when that attachment doc's Count is nonzero. For an unknown doc, the
        /// previous DataContext and attachment doc stay in place and the method returns false.
        /// </summary>
        public bool SwitchDataContext(IEdw.IEdw_Doc doc, E_NET.E_NET_View view)
        {
            this.theDoc = doc;
            this.theView = view;

            bool hasAttachments = false;
            if (this.DictionaryForDataContext != null && this.DictionaryForDataContext.ContainsKey(this.theDoc))
            {
                this.AttachmentsPanel.DataContext = this.DictionaryForDataContext[this.theDoc];
                // The cast assumes the control is hosted in a BaseWindow. The toggle state follows
                // AttachmentList, which shrinks after deletions, while the return value follows
                // the attachment doc's Count.
                var mainWindow = (BaseWindow)Window.GetWindow(this);
                var attachmentData = this.AttachmentsPanel.DataContext as AttachmentData;
                if (attachmentData.AttachmentList.Count == 0)
                {
                    mainWindow.BtbControl.tAttachments.IsEnabled = false;
                }
                else
                {
                    mainWindow.BtbControl.tAttachments.IsEnabled = true;
                }
            }

            if (this.DictionaryForAttachmentsDoc != null && this.DictionaryForAttachmentsDoc.ContainsKey(this.theDoc))
            {
                this.m_netAttachmentDoc = this.DictionaryForAttachmentsDoc[this.theDoc];
                hasAttachments = this.m_netAttachmentDoc.Count == 0 ? false : true;
            }

            return hasAttachments;
        }

        /// <summary>
        /// Removes the document currently in DocumentContext, not one carried by the message.
        /// </summary>
        private void RemoveDocument_Execute(Services.RemoveDocumentMsg RemoveDocumentMsg)
        {
            RemoveDocument(DocumentContext.Doc);
        }

        /// <summary>
        /// Drops both cached entries for doc, and an unknown doc leaves the dictionaries unchanged.
        /// The panel's current DataContext and attachment doc are not cleared.
        /// </summary>
        public void RemoveDocument(IEdw.IEdw_Doc doc)
        {
            if (this.DictionaryForDataContext != null && this.DictionaryForDataContext.ContainsKey(doc))
                this.DictionaryForDataContext.Remove(doc);

            if (this.DictionaryForAttachmentsDoc != null && this.DictionaryForAttachmentsDoc.ContainsKey(doc))
                this.DictionaryForAttachmentsDoc.Remove(doc);
        }

        /// <summary>
        /// Marks attachment id of doc for deletion and removes its node from that document's cached
        /// list, even when doc is not the one on screen. Returns false when doc was never cached
        /// with attachments.
        /// </summary>
        public bool MarkForDelete(IEdw.IEdw_Doc doc, int id)
        {
            if (this.DictionaryForAttachmentsDoc != null && this.DictionaryForAttachmentsDoc.ContainsKey(doc))
            {
                // Node IDs are attachment indices, assigned in AttachmentData's constructor, so
                // the int is cast back to uint for the attachment doc.
                this.DictionaryForAttachmentsDoc[doc].SetMarkedForDelete((uint)id, true);

                AttachmentData attachmentData = (AttachmentData)this.DictionaryForDataContext[doc];
                foreach (AttachmentNode attachmentNode in attachmentData.AttachmentList)
                {
                    if (attachmentNode.ID == id)
                    {
                        attachmentNode.IsSelected = false;
                        // Removing from the collection being enumerated works here only because
                        // the loop breaks at once, before the enumerator moves on.
                        attachmentData.AttachmentList.Remove(attachmentNode);
                        break;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Handler for the delete toggle. It confirms, marks each selected attachment for deletion,
        /// removes it from the list and closes any tab showing it. The toggle is reset at the end
        /// so it acts as a push button.
        /// </summary>
        private void ttDelete_Checked(object sender, RoutedEventArgs e)
        {
            var ViewedAttachments = new ObservableCollection<IEdw.IEdw_Doc>();
            var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;
            if (attachmentData != null && attachmentData.IsSelectionMade)
            {
                // Snapshot of the selection, so the loops below are not disturbed if SelectedNodes
                // changes while nodes are being cleared.
                var list = new ObservableCollection<AttachmentNode>(attachmentData.SelectedNodes);
                foreach (AttachmentNode attachmentNode in list)
                {
                    // Collects child documents already opened from these attachments by matching
                    // node ID against AttachmentId. These are the tabs to warn about and close.
                    foreach (IEdw.IEdw_Doc childDoc in this.theDoc.ChildDocs)
                    {
                        if (attachmentNode.ID == childDoc.AttachmentId)
                            ViewedAttachments.Add(childDoc);
                    }
                }

                // Example: three nodes selected, one of them open in a tab, gives the single-open
                // warning with that file's name, then a newline and the multi-delete text with 3.
                // With nothing open, the message starts with a newline.
                string message = string.Empty;
                if (ViewedAttachments.Count == 1)
                    message = string.Format(App.GetResourceString(ResourceStrings.textWarnSingleDelete), Path.GetFileName(ViewedAttachments[0].FilenameAndPath()));
                else if (ViewedAttachments.Count > 1)
                    message = string.Format(App.GetResourceString(ResourceStrings.textWarnMultiDelete), ViewedAttachments.Count);

                if (list.Count() > 1)
                    message += "\n" + string.Format(App.GetResourceString(ResourceStrings.textDeleteMultiAttachments), list.Count());
                else
                {
                    AttachmentNode attachmentNode = list[0];
                    message += "\n" + string.Format(App.GetResourceString(ResourceStrings.textDeleteSingleAttachment), attachmentNode.Name);
                }

                if (EModelMessageBox.Show(message, "eDrawings", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    for (int index = 0; index < list.Count(); index++)
                    {
                        AttachmentNode attachmentNode = list[index];
                        // Only marks the attachment in the attachment doc. Removing the node from
                        // AttachmentList is what hides it from the panel.
                        this.m_netAttachmentDoc.SetMarkedForDelete(attachmentNode.ID, true);
                        attachmentNode.IsSelected = false;
                        attachmentData.AttachmentList.Remove(attachmentNode);
                    }

                    // With no entries left, the main window's attachments toggle is unchecked and
                    // disabled.
                    if (attachmentData.AttachmentList.Count == 0)
                    {
                        var mainWindow = (BaseWindow)Window.GetWindow(this);
                        mainWindow.BtbControl.tAttachments.IsChecked = false;
                        mainWindow.BtbControl.tAttachments.IsEnabled = false;
                    }
                    CloseViewedAttachments(ViewedAttachments);
                }
            }
            this.ttDelete.IsChecked = false;
        }
        /// <summary>
        /// Removes each viewed attachment's tab from the main tab control of this control's window,
        /// looked up by the child document's ID, then reselects the tab that was selected before.
        /// </summary>
        private void CloseViewedAttachments(ObservableCollection<IEdw.IEdw_Doc> ViewedAttachments)
        {
            var mainWindow = (BaseWindow)Window.GetWindow(this);
            eTabItem lastSelectedTab = mainWindow.MainTabControl.SelectedItem as eTabItem;

            foreach (var attachment in ViewedAttachments)
            {
                eTabItem tab = BaseWindow.GetTab(attachment.ID);
                mainWindow.MainTabControl.RemoveTabItem(tab, false);
            }
            mainWindow.MainTabControl.SelectedItem = lastSelectedTab;
        }

        /// <summary>
        /// Handler for the extract toggle. It asks for a folder, starting in the document's own
        /// folder, and writes each selected attachment there under its node name.
        /// </summary>
        private void ttExtract_Checked(object sender, RoutedEventArgs e)
        {
            var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;
            if (attachmentData != null && attachmentData.IsSelectionMade)
            {
                var dlgFolder = new System.Windows.Forms.FolderBrowserDialog();
                dlgFolder.SelectedPath = Path.GetDirectoryName(this.theDoc.FilenameAndPath());
                if (dlgFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    for (int index = 0; index < attachmentData.SelectedNodes.Count(); index++)
                    {
                        AttachmentNode attachmentNode = attachmentData.SelectedNodes[index];
                        string path = dlgFolder.SelectedPath + "\\" + attachmentNode.Name;
                        // A missing target is written at once. An existing one is overwritten on
                        // any answer but No.
                        if (!File.Exists(path) || EModelMessageBox.Show(string.Format(App.GetResourceString(ResourceStrings.textOverwritePrompt), attachmentNode.Name), "eDrawings", MessageBoxButton.YesNo) != MessageBoxResult.No)
                        {
                            // A return of 0 is treated as failure and reported for that file,
                            // while the remaining files are still extracted.
                            if (this.m_netAttachmentDoc.Extract(attachmentNode.ID, path) == 0)
                                EModelMessageBox.Show(App.GetResourceString(ResourceStrings.textExtractFailed) + attachmentNode.Name, "eDrawings", MessageBoxButton.OK);
                        }
                    }
                }
            }
            this.ttExtract.IsChecked = false;
        }
        /// <summary>
        /// Finds an open tab, in any main window, whose document is an attachment of theDoc
        /// (AttachmentId not -1) and whose path contains attachmentPath, or returns null. The match
        /// is a substring test, and the first hit ends both loops.
        /// </summary>
        private eTabItem IsAttachmentAlreadyViewed(string attachmentPath)
        {
            // attachment in same location as doc
            eTabItem retVal = null;
            foreach (BaseWindow window in BaseWindow.mainWindowCollection)
            {
                foreach (eTabItem item in window.MainTabControl.GetItems())
                {
                    if (item.mSceneWindow.Doc.AttachmentId != -1 &&
                        item.mSceneWindow.Doc.FilenameAndPath().Contains(attachmentPath) &&
                        item.mSceneWindow.Doc.GetParentDoc() == this.theDoc)
                    {
                        retVal = item;
                        break;
                    }
                }
                if (retVal != null)
                {
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Handler for the view toggle. It extracts each selected attachment that is not already
        /// open to a temp file, opens those files in tabs, then brings forward an already-open tab.
        /// </summary>
        private void ttView_Checked(object sender, RoutedEventArgs e)
        {
            var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;
            if (attachmentData != null && attachmentData.IsSelectionMade)
            {
                var doc = this.theDoc;
                var localFileDictionary = new Dictionary<uint, KeyValuePair<string, string>>();
                eTabItem alreadyViewedAttachment = null;

                string targetFolder = System.IO.Path.GetTempPath();
                string docPath = doc.FilenameAndPath();

                for (int index = 0; index < attachmentData.SelectedNodes.Count(); index++)
                {
                    AttachmentNode attachmentNode = attachmentData.SelectedNodes[index];
                    // Logical location, as if the attachment sat beside the document. Open tabs
                    // are matched against it, and it is passed to OpenTempFile along with the real
                    // temp path.
                    var attachmentLocation = Path.GetDirectoryName(docPath) + "\\" + attachmentNode.Name;
                    // Reassigned on every pass, so after the loop it holds only the lookup for the
                    // last selected node, and that node's tab is the one brought forward below.
                    alreadyViewedAttachment = IsAttachmentAlreadyViewed(attachmentLocation);
                    if (alreadyViewedAttachment == null)
                    {
                        // Random base name plus the attachment's extension. Example: random name
                        // "k3d9x2ab.txt" and node "notes.pdf" give "k3d9x2ab.pdf". GetTempPath
                        // ends with a separator, so plain concatenation builds the path.
                        string tempFilename = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + Path.GetExtension(attachmentNode.Name);
                        string fileName = targetFolder + tempFilename;
                        if (this.m_netAttachmentDoc.Extract(attachmentNode.ID, fileName) == 0)
                        {
                            EModelMessageBox.Show(App.GetResourceString(ResourceStrings.textExtractFailed) + " " + attachmentNode.Name, "eDrawings", MessageBoxButton.OK);
                        }
                        else
                        {
                            // Keyed by attachment ID, with the temp path and the logical location
                            // as the value. Distinct selected nodes carry distinct IDs, so Add
                            // does not collide.
                            localFileDictionary.Add(attachmentNode.ID, new KeyValuePair<string, string>(fileName, attachmentLocation));
                        }
                    }
                }

                var mainWindow = (BaseWindow)Window.GetWindow(this);
                foreach (KeyValuePair<uint, KeyValuePair<string, string>> kvp in localFileDictionary)
                {
                    // Files are opened only after every extraction has finished, each with its
                    // parent doc and its ID as int.
                    mainWindow.OpenTempFile(kvp.Value.Key, kvp.Value.Value, doc, (int)kvp.Key);
                }
                if (alreadyViewedAttachment != null)
                {
                    var activeWindow = alreadyViewedAttachment.mSceneWindow.GetMainWindow;
                    // A tab that is already selected is only focused; otherwise selecting it
                    // switches that window to it.
                    if (activeWindow.MainTabControl.SelectedItem == alreadyViewedAttachment)
                    {
                        (activeWindow.MainTabControl.SelectedItem as eTabItem).Focus();
                    }
                    else
                    {
                        activeWindow.MainTabControl.SelectedItem = alreadyViewedAttachment;
                    }
                }
            }
            ttView.IsChecked = false;
        }

        /// <summary>
        /// Adds the node to SelectedNodes once and ignores duplicates. Each add raises
        /// SelectedNodes_CollectionChanged in AttachmentData.
        /// </summary>
        public void SelectFromAttachmentList(AttachmentNode attachmentNode)
        {
            if (attachmentNode != null)
            {
                var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;
                if (attachmentData != null && attachmentData.SelectedNodes != null)
                {
                    if (attachmentData.SelectedNodes.IndexOf(attachmentNode) == -1)
                    {
                        attachmentData.SelectedNodes.Add(attachmentNode);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the node from SelectedNodes if present and ignores absent nodes.
        /// </summary>
        public void UnSelectFromAttachmentList(AttachmentNode attachmentNode)
        {
            if (attachmentNode != null)
            {
                var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;
                if (attachmentData != null && attachmentData.SelectedNodes != null)
                {
                    int attachmentNodeIndex = attachmentData.SelectedNodes.IndexOf(attachmentNode);
                    if (attachmentNodeIndex >= 0)
                    {
                        attachmentData.SelectedNodes.RemoveAt(attachmentNodeIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Checkbox handler for one row. It mirrors the check state into SelectedNodes, expands a
        /// Shift-click into a range from PreviousSelection, then moves PreviousSelection.
        /// </summary>
        private void Attachment_CheckedOrUnchecked(object sender, RoutedEventArgs e)
        {
            var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;
            // The row's node comes from the checkbox's DataContext, and the source is cast as a
            // CheckBox.
            var attachmentNode = (AttachmentNode)(e.OriginalSource as CheckBox).DataContext;
            if (attachmentNode != null && attachmentData != null)
            {
                if (e.RoutedEvent == CheckBox.CheckedEvent)
                {
                    SelectFromAttachmentList(attachmentNode);
                }
                else if (e.RoutedEvent == CheckBox.UncheckedEvent)
                {
                    UnSelectFromAttachmentList(attachmentNode);
                }

                // selecting multiple nodes
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift &&
                    attachmentData.PreviousSelection != null && this.UpdateList)
                {
                    // Example: PreviousSelection at index 1 and this node at index 4 select nodes
                    // 1 through 4, skipping those already selected.
                    var attachmentNodes = GetListViewItemRange(attachmentData.PreviousSelection, attachmentNode);
                    if (attachmentNodes.Count > 0)
                    {
                        foreach (AttachmentNode node in attachmentNodes)
                        {
                            if (!node.IsSelected)
                            {
                                // UpdateList is cleared before setting IsSelected, so any nested
                                // checkbox event for that node skips range expansion and the
                                // anchor update. It is set back to true after the loop.
                                this.UpdateList = false;
                                node.IsSelected = true;
                            }
                        }
                    }
                    this.UpdateList = true;
                }

                // Checking makes this node the anchor. Unchecking makes the most recently added
                // selected node the anchor, and when none remain, AttachmentData has already
                // cleared the anchor.
                if (this.UpdateList)
                {
                    if (e.RoutedEvent == CheckBox.CheckedEvent)
                    {
                        attachmentData.PreviousSelection = attachmentNode;
                    }
                    else if (e.RoutedEvent == CheckBox.UncheckedEvent && attachmentData.SelectedNodes.Count > 0)
                    {
                        attachmentData.PreviousSelection = attachmentData.SelectedNodes.Last();
                    }
                }
            }
        }

        /// <summary>
        /// Brings IsSelected and SelectedNodes for every node to doSelect, changing only nodes
        /// whose state differs. Enumerating AttachmentList is allowed because only SelectedNodes is
        /// modified.
        /// </summary>
        public void SelectDeselectAll(bool doSelect)
        {
            var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;
            if (attachmentData != null)
            {
                foreach (AttachmentNode attachmentNode in attachmentData.AttachmentList)
                {
                    if (attachmentNode.IsSelected && !doSelect)
                    {
                        attachmentNode.IsSelected = false;
                        this.UnSelectFromAttachmentList(attachmentNode);
                    }
                    else if (!attachmentNode.IsSelected & doSelect)
                    {
                        attachmentNode.IsSelected = true;
                        this.SelectFromAttachmentList(attachmentNode);
                    }
                }
            }
        }

        /// <summary>
        /// Returns early while UpdateList is false. AttachmentData clears that flag while it
        /// adjusts AllSelected, so events raised then do not select or clear every node.
        /// </summary>
        private void GroupAttachmentCheck_CheckedOrUnchecked(object sender, RoutedEventArgs e)
        {
            if (!this.UpdateList)
                return;

            if (e.RoutedEvent == CheckBox.CheckedEvent)
            {
                SelectDeselectAll(true);
            }
            else if (e.RoutedEvent == CheckBox.UncheckedEvent)
            {
                SelectDeselectAll(false);
            }
        }

        /// <summary>
        /// Returns the nodes between startNode and endNode inclusive, whichever comes first in the
        /// list. The second value computed is a length, not an index: start at 5 and end at 2 give
        /// low 2 and length 4, so nodes 2 to 5. If startNode is not in the list only endNode is
        /// returned, and if neither is found the result is empty.
        /// </summary>
        private List<AttachmentNode> GetListViewItemRange(AttachmentNode startNode, AttachmentNode endNode)
        {
            var attachmentData = (AttachmentData)this.AttachmentsPanel.DataContext;

            var attachmentNodes = new List<AttachmentNode>(attachmentData.AttachmentList);
            int startIndex = attachmentNodes.IndexOf(startNode);
            int endIndex = attachmentNodes.IndexOf(endNode);

            int lowIndex = (startIndex > endIndex || startIndex == -1) ? endIndex : startIndex;
            int highIndex = (startIndex > endIndex) ? (startIndex - endIndex) + 1 : (endIndex - startIndex) + 1;

            if (startIndex == -1 && endIndex == -1)
            {
                highIndex = 0;
            }
            else if (startIndex == -1 || endIndex == -1)
            {
                highIndex = 1;
            }

            if (highIndex > 0)
            {
                return attachmentNodes.GetRange(lowIndex, highIndex);
            }

            return new List<AttachmentNode>();
        }

        private void edwatt_OnExtractionCompleted(UInt32 attachmentIndex, Int32 returnCode)
        {
        }
    }

    // View Model
    public class AttachmentData : INotifyPropertyChanged
    {
        private static MultipleInstanceSDIApplication App
        {
            get { return Application.Current as MultipleInstanceSDIApplication; }
        }

        public E_NET.E_NET_Attachment_Doc AttachmentDoc
        {
            get { return m_attachmentDoc; }
        }

        /// <summary>
        /// One node per attachment index, built in the constructor. Deletions remove nodes, and
        /// nothing adds them back.
        /// </summary>
        public ObservableCollection<AttachmentNode> AttachmentList
        {
            get { return m_attachmentList; }
        }

        /// <summary>
        /// Anchor for Shift-click ranges. It is cleared through IsSelectionMade when the selection
        /// empties.
        /// </summary>
        public AttachmentNode PreviousSelection
        {
            get { return m_previousSelection; }
            set { m_previousSelection = value; OnPropertyChanged("PreviousSelection"); }
        }

        public ObservableCollection<AttachmentNode> SelectedNodes
        {
            get { return m_selectedNodes; }
        }

        /// <summary>
        /// The setter ignores its value. It clears PreviousSelection when SelectedNodes is empty
        /// and raises the change so bindings re-read the getter.
        /// </summary>
        public bool IsSelectionMade
        {
            get
            {
                return m_selectedNodes.Count > 0;
            }
            set
            {
                if (m_selectedNodes.Count == 0)
                {
                    m_previousSelection = null;
                }
                OnPropertyChanged("IsSelectionMade");
            }
        }

        /// <summary>
        /// True only when every listed node is selected; SelectedNodes_CollectionChanged keeps it
        /// up to date.
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return m_allSelected;
            }
            set
            {
                m_allSelected = value;
                OnPropertyChanged("AllSelected");
            }
        }

        private Attachments AttachmentsTreeCtrl
        {
            get
            {
                return m_attachmentsTreeCtrl;
            }
        }

        /// <summary>
        /// Builds one node per attachment index from 0 to Count - 1, with the index as ID, the
        /// display name, the type enum's name and a WPF image of the preview. Example: Count 3
        /// gives nodes with IDs 0, 1 and 2, in that order.
        /// </summary>
        public AttachmentData(E_NET.E_NET_Attachment_Doc attachmentDoc, Attachments attachments)
        {
            m_attachmentDoc = attachmentDoc;
            m_attachmentsTreeCtrl = attachments;

            m_selectedNodes = new ObservableCollection<AttachmentNode>();
            m_selectedNodes.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedNodes_CollectionChanged);

            m_attachmentList = new ObservableCollection<AttachmentNode>();
            for (uint i = 0; i < m_attachmentDoc.Count; i++)
            {
                string name = String.Empty;
                name = m_attachmentDoc.GetDisplayName(i);

                // The numeric type is cast to AttachmentType, and a value with no enum member
                // shows as its number.
                string type = ((AttachmentType)m_attachmentDoc.GetType(i)).ToString();

                Image image = Utilities.ToWpfImage(m_attachmentDoc.GetPreviewImage(i));

                AttachmentNode attachmentNode = new AttachmentNode(i, name, type, image);
                m_attachmentList.Add(attachmentNode);
            }
        }

        /// <summary>
        /// Runs on every add or remove in SelectedNodes. It refreshes IsSelectionMade, then sets
        /// AllSelected when the counts match and clears it otherwise, with the control's UpdateList
        /// off meanwhile. Example: with 4 nodes listed, adding the 4th sets AllSelected and
        /// removing one clears it. UpdateList ends true whatever it was before.
        /// </summary>
        void SelectedNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.IsSelectionMade = m_selectedNodes.Count > 0;

            m_attachmentsTreeCtrl.UpdateList = false;

            if (this.IsSelectionMade && m_selectedNodes.Count == m_attachmentList.Count)
            {
                this.AllSelected = true;
            }
            else if (this.AllSelected == true)
            {
                this.AllSelected = false;
            }

            m_attachmentsTreeCtrl.UpdateList = true;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private E_NET.E_NET_Attachment_Doc m_attachmentDoc;
        private ObservableCollection<AttachmentNode> m_attachmentList;
        private AttachmentNode m_previousSelection;
        private ObservableCollection<AttachmentNode> m_selectedNodes;
        private bool m_allSelected;
        /// <summary>
        /// Back reference to the owning control, used only to switch its UpdateList flag.
        /// </summary>
        private Attachments m_attachmentsTreeCtrl;
    }

    /// <summary>
    /// Row item for the attachment list. Each setter raises PropertyChanged with its own property
    /// name.
    /// </summary>
    public class AttachmentNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Index of the attachment in its E_NET_Attachment_Doc, passed to Extract and
        /// SetMarkedForDelete.
        /// </summary>
        public UInt32 ID
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
                OnPropertyChanged("ID");
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
                OnPropertyChanged("Type");
            }
        }

        public System.Windows.Controls.Image ConfigImage
        {
            get
            {
                return m_configImage;
            }
            set
            {
                m_configImage = value;
                OnPropertyChanged("ConfigImage");
            }
        }
        /// <summary>
        /// Setting this raises only PropertyChanged. It does not by itself change
        /// AttachmentData.SelectedNodes, which the control's handlers maintain.
        /// </summary>
        public bool IsSelected
        {
            get { return this.m_isSelected; }
            set
            {
                this.m_isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public AttachmentNode(UInt32 id, string name, string type, Image image)
        {
            m_id = id;
            m_name = name;
            m_type = type;
            m_configImage = image;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        private UInt32 m_id;
        private string m_name;
        private string m_type;
        private System.Windows.Controls.Image m_configImage;
        private bool m_isSelected;
    }
}

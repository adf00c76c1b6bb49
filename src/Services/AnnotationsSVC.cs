/*
 * Keeps the annotations panel's list of annotation views in step with the current document's
 * annotation manager. Messages sent with the panel's view as token drive setting, switching,
 * removing and resetting, and the set and switch handlers store their result in the message's
 * HasAnnotations. SetDocument builds one AnnotationNode for each annotation-view layer and caches
 * the list per document, so a switch reuses it. Changes to a node's IsChecked pass through
 * AnnotationNode_PropertyChanged into SetAnnotationLayer or UnsetAnnotationLayer.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using edLib.ViewModels;
using IEdw;
using edLib.Views;
using edLib.Models;

namespace edLib.Services
{
    public class AnnotationsSVC
    {
        AnnotationsVM mAnnotationsVM;
        private Annotations mAnnotationsView;
        public IEdw_Doc mTheDoc;
        /// <summary>
        /// Filled only for documents that have annotations, and emptied of a document by
        /// RemoveDocument.
        /// </summary>
        Dictionary<IEdw_Doc, ObservableCollection<AnnotationNode>> mAnnotationDictionary = new Dictionary<IEdw_Doc, ObservableCollection<AnnotationNode>>();

        public AnnotationsSVC(AnnotationsVM AnnotationsVM, Annotations annotationsView)
        {
            mAnnotationsVM = AnnotationsVM;
            mAnnotationsView = annotationsView;

            mAnnotationsVM.TopAnnotViews_SelectionChanged = new RelayCommand(TopAnnotViews_SelectionChanged_Execute);
            RegisterMessages();
        }

        private void RegisterMessages()
        {
            Messenger.Default.Register<SetDocumentMsg>(this, mAnnotationsView, (SetDocumentMsg message) =>
            {
                // The result is written onto the message, where the sender can read it.
                message.HasAnnotations = SetDocument(DocumentContext.Doc);
            });

            Messenger.Default.Register<SwitchDataContextMsg>(this, mAnnotationsView, (SwitchDataContextMsg message) =>
            {
                message.HasAnnotations = SwitchDataContext(DocumentContext.Doc);
            });

            Messenger.Default.Register<RemoveDocumentMsg>(this, mAnnotationsView, (RemoveDocumentMsg action) => {
                RemoveDocument(DocumentContext.Doc);
            });

            Messenger.Default.Register<ResetAnnotationsMsg>(this, mAnnotationsView, (ResetAnnotationsMsg action) => {
                ResetAnnotations();
            });

            Messenger.Default.Register<ResetAnnotationsOnConfigSwitchMsg>(this, mAnnotationsView, (ResetAnnotationsOnConfigSwitchMsg action) => {
                ResetAnnotationsOnConfigSwitch(DocumentContext.Doc);
            });
            Messenger.Default.Register<UnregisterMsg>(this, mAnnotationsView, (action) => Messenger.Default.Unregister(this));
        }

        private bool SetDocument(IEdw_Doc doc)
        {
            if (doc == null)
            {
                if (mTheDoc != null)
                {
                    IEdw_AnnotationMgr AnnotationMgr = mTheDoc.GetAnnotationMgr();
                    if (AnnotationMgr != null)
                    {
                        AnnotationMgr.OnDragEnd -= new IEdw_AnnotationMgr.DragEndDelegate(DragEnd);
                        AnnotationMgr.OnToggle2DModel -= new IEdw_AnnotationMgr.Toggle2dModelDelegate(Toggle2DModel);
                    }
                }
                mTheDoc = null;
                return false;
            }

            mTheDoc = doc;

            // Toggle2DModel is subscribed before the annotations check, so documents without
            // annotations get it too. DragEnd is subscribed only further down.
            mTheDoc.GetAnnotationMgr().OnToggle2DModel += new IEdw_AnnotationMgr.Toggle2dModelDelegate(Toggle2DModel);

            if (!doc.HasAnnotations)
            {
                return false;
            }

            // Each document gets its own collection, so cached lists stay separate.
            mAnnotationsVM.AnnotationNodes = new ObservableCollection<AnnotationNode>();
            Populate_AnnotationsNodes();

            // Add throws if this document is already cached.
            mAnnotationDictionary?.Add(mTheDoc, mAnnotationsVM.AnnotationNodes);

            mTheDoc.GetAnnotationMgr().OnDragEnd += new IEdw_AnnotationMgr.DragEndDelegate(DragEnd);

            // The flag goes to the last window in mainWindowCollection. It is true only when at
            // least one anvw_ layer was found.
            BaseWindow viewingWnd = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count-1];
            viewingWnd.DocProps.HasAnnotations = mAnnotationsVM.AnnotationNodes.Count > 0;
            return viewingWnd.DocProps.HasAnnotations;
           
        }

        bool SwitchDataContext(IEdw_Doc doc)
        {
            // mTheDoc follows the new document even when false is returned.
            mTheDoc = doc;
            // With no document, or one without annotations, there is nothing to show.
            if (doc == null || !doc.HasAnnotations)
            {
                return false;
            }

            if (mAnnotationDictionary.ContainsKey(doc))
            {
                mAnnotationsVM.AnnotationNodes = mAnnotationDictionary[doc];
            }
            else
            {
                // A document that has annotations but is not cached reports false and leaves the
                // previous list shown.
                return false;
            }

            BaseWindow viewingWnd = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count-1];
            viewingWnd.DocProps.HasAnnotations = mAnnotationsVM.AnnotationNodes.Count > 0;
            return viewingWnd.DocProps.HasAnnotations;
        }

        private void RemoveDocument(IEdw_Doc doc)
        {
            if (doc == null || !doc.HasAnnotations)
            {
                return;
            }
            if (mAnnotationDictionary.ContainsKey(doc))
            {
                mAnnotationDictionary.Remove(doc);
            }

        }

        void TopAnnotViews_SelectionChanged_Execute(object obj)
        {
            // obj must be the ListBox itself. Checking the node shows its layer through
            // AnnotationNode_PropertyChanged, and the view is then oriented to the same ID.
            AnnotationNode Node = (AnnotationNode)((System.Windows.Controls.ListBox)obj).SelectedItem;
            if (Node == null)
                return;

            Node.IsChecked = true;            
            mTheDoc.GetAnnotationMgr().OrientToAnnotationIndex(Node.AnnotViewID);
        }
      
        private void ResetAnnotations()
        {
            if (mAnnotationsVM.AnnotationNodes != null)
            {
                // Unchecking also unsets the layers through AnnotationNode_PropertyChanged, except
                // for the TopAnnotViews selection, which gets checked again there.
                foreach (AnnotationNode node in mAnnotationsVM.AnnotationNodes)
                {
                    if (node != null)
                        node.IsChecked = false;
                }
            }
        }

        void ResetAnnotationsOnConfigSwitch(IEdw_Doc doc)
        {
            // Acts only on the document currently shown, compared by reference.
            if (mTheDoc == null || !ReferenceEquals(mTheDoc, doc))
                return;
            if (mTheDoc.GetAnnotationMgr() == null)
                return;
            List<int> visibleAnnotViews = mTheDoc.GetAnnotationMgr().GetVisibleAnnotsOnConfigChange();
            var nodes = mAnnotationsVM.AnnotationNodes;
            if (nodes == null)
                return;
            foreach (var node in nodes)
            {
                // For example, visible IDs 2 and 5 check those two nodes and uncheck all the
                // others.
                node.IsChecked = visibleAnnotViews.Contains(node.AnnotViewID);
            }
            // The indexer adds or replaces, unlike Add, so this works whether or not the document
            // was cached.
            mAnnotationDictionary[mTheDoc] = mAnnotationsVM.AnnotationNodes;
        }

        void AnnotationNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(AnnotationNode.IsChecked))
                return;
            var annots = (AnnotationNode)sender;
            if (annots.IsChecked)
            {
                mTheDoc.GetAnnotationMgr().SetAnnotationLayer(annots.AnnotViewID, annots.CompPath);
            }
            else
            {
                // The node selected in TopAnnotViews is forced back to checked, which re-enters
                // this handler and sets its layer again.
                if (!ReferenceEquals(annots, mAnnotationsVM.TopAnnotViews_SelectedItem))
                    mTheDoc.GetAnnotationMgr().UnsetAnnotationLayer(annots.AnnotViewID, annots.CompPath);
                else
                    annots.IsChecked = true;
            }
        }

        void DragEnd()
        {
        }
        
        void Toggle2DModel()
        {
            // After the manager toggles its 2D model, the last main window refreshes all of its
            // annotations.
            var window = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count-1];
            window.OnUpdateAllAnnotations();
        }

        void Populate_AnnotationsNodes()
        {
            mAnnotationsVM.AnnotationNodes.Clear();
            // Views maps an annotation view ID to layer names with a visibility flag. For example,
            // anvw_Front in view 3 becomes a node named Front with ID 3.
            foreach (KeyValuePair<int, Dictionary<string, bool>> view in mTheDoc.GetAnnotationMgr().Views)
            {
                foreach (KeyValuePair<string, bool> layer in view.Value)
                {
                    if (layer.Key.StartsWith("anvw_"))
                    {
                        AnnotationNode an = new AnnotationNode
                        {
                            Name = layer.Key.Substring(5),
                            AnnotViewID = view.Key,
                            IsChecked = layer.Value
                        };
                        // The handler is attached after IsChecked is initialised, so the layer
                        // state is applied explicitly below.
                        an.PropertyChanged += new PropertyChangedEventHandler(AnnotationNode_PropertyChanged);
                        if (layer.Value)
                        {
                            mTheDoc.GetAnnotationMgr().SetAnnotationLayer(an.AnnotViewID, an.CompPath);
                        }
                        else
                        {
                            mTheDoc.GetAnnotationMgr().UnsetAnnotationLayer(an.AnnotViewID, an.CompPath);
                        }
                        mAnnotationsVM.AnnotationNodes.Add(an);
                    }
                }
            }
        }
    }
}

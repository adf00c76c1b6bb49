using edLib.ViewModels;
using edLib.Views;
using GalaSoft.MvvmLight.Messaging;
using IEdw;
using System.Collections.Generic;

namespace edLib.Services
{
    /// <summary>
    /// Holds one data object and two selection indices per document, and swaps them into the single
    /// shared view model when the active document changes.
    /// </summary>
    public class MassPropertiesSVC
    {
        MassPropertiesVM massPropertiesVM;
        MassProperties mMassPropertiesView;
        IEdw_Doc theDoc;
        Dictionary<IEdw_Doc, Models.MassPropertiesData> DataContextDictionary;
        Dictionary<IEdw_Doc, int> linearunitsDictionary;
        Dictionary<IEdw_Doc, int> decimalPlacesDictionary;

        /// <summary>
        /// The Constructor instantiates variables, dictionaries and registers messages
        /// </summary>
        /// <param name="MassPropertiesVM">massPropertiesVM</param>
        /// <param name="massPropertiesView">massProperiesView</param>
        public MassPropertiesSVC(MassPropertiesVM MassPropertiesVM, MassProperties massPropertiesView)
        {
            massPropertiesVM = MassPropertiesVM;
            mMassPropertiesView = massPropertiesView;

            RegisterMessages();

            DataContextDictionary = new Dictionary<IEdw_Doc, Models.MassPropertiesData>();
            linearunitsDictionary = new Dictionary<IEdw_Doc, int>();
            decimalPlacesDictionary = new Dictionary<IEdw_Doc, int>();

            // -1 leaves both selectors with no selection until a document is set.
            massPropertiesVM.decimalPlaces_SelectedIndex = -1;
            massPropertiesVM.linearunits_SelectedIndex = -1;

            massPropertiesVM.DecimalPlaces_SelectionChanged = new RelayCommand(DecimalPlaces_SelectionChanged_Execute);
            massPropertiesVM.LinearUnit_SelectionChanged = new RelayCommand(LinearUnit_SelectionChanged_Execute);
        }

        /// <summary>
        /// The event handler for the DecimalPlaces_SelectionChanged RelayCommand.  
        /// Sets the MassPropertiesObject dataContext by creating a new MassPropertiesObject.
        /// </summary>
        /// <param name="obj">obj</param>
        void DecimalPlaces_SelectionChanged_Execute(object obj)
        {
            // Needs theDoc set by SetDocument or SwitchDataContext, because the dictionary indexer
            // on the next line throws on a null key. The current linear-units selection is carried
            // into the new data object.
            massPropertiesVM.RTB_MassProperties = new Models.MassPropertiesData(theDoc, massPropertiesVM.decimalPlaces_SelectedIndex, massPropertiesVM.linearunits_SelectedIndex);
            DataContextDictionary[theDoc] = massPropertiesVM.RTB_MassProperties;
            // The index is read back from the new data object, so the view model, the data object
            // and the dictionary all hold the same value.
            massPropertiesVM.decimalPlaces_SelectedIndex = massPropertiesVM.RTB_MassProperties.DecimalPlaces_SelectedIndex;
            decimalPlacesDictionary[theDoc] = massPropertiesVM.decimalPlaces_SelectedIndex;
        }

        /// <summary>
        /// The event handler for the LinearUnit_SelectionChanged RelayCommand.  
        /// Sets the MassPropertiesObject dataContext by creating a new MassPropertiesObject.
        /// </summary>
        /// <param name="obj">obj</param>
        void LinearUnit_SelectionChanged_Execute(object obj)
        {
            massPropertiesVM.RTB_MassProperties = new Models.MassPropertiesData(theDoc, massPropertiesVM.decimalPlaces_SelectedIndex, massPropertiesVM.linearunits_SelectedIndex);
            DataContextDictionary[theDoc] = massPropertiesVM.RTB_MassProperties;
            massPropertiesVM.linearunits_SelectedIndex = massPropertiesVM.RTB_MassProperties.Linearunits_SelectedIndex;
            linearunitsDictionary[theDoc] = massPropertiesVM.linearunits_SelectedIndex;
        }

        /// <summary>
        /// Registers the subscribed messages from the MainViewModel
        /// </summary>
        void RegisterMessages()
        {
            // With the view as token, only messages sent with this same view as token reach this
            // instance.
            Messenger.Default.Register<SetDocumentMsg>(this, mMassPropertiesView, SetDocument_Execute);
            Messenger.Default.Register<SwitchConfigMsg>(this, mMassPropertiesView, SwitchConfig_Execute);
            Messenger.Default.Register<SwitchDataContextMsg>(this, mMassPropertiesView, SwitchDataContext_Execute);
            Messenger.Default.Register<RemoveDocumentMsg>(this, mMassPropertiesView, RemoveDocument_Execute);
            // Unregister(this) drops every registration of this recipient, this one included.
            Messenger.Default.Register<UnregisterMsg>(this, mMassPropertiesView, unRegister => Messenger.Default.Unregister(this));
        }

        /// <summary>
        /// Sets the Document  created from the MainVM message
        /// </summary>
        /// <param name="SetDocumentMsg">SetDocumentMsg</param>
        void SetDocument_Execute(SetDocumentMsg SetDocumentMsg)
        {
            // The message carries nothing used here. The document comes from DocumentContext.Doc,
            // which must be set before the message is sent.
            SetDocument(DocumentContext.Doc);
        }

        /// <summary>
        /// Sets the documents and view.
        /// </summary>
        /// <param name="doc">The document.</param>
        void SetDocument(IEdw_Doc doc)
        {
            // A null document clears the current selection but leaves every dictionary entry in
            // place.
            if (doc == null)
            {
                massPropertiesVM.RTB_MassProperties = null;
                theDoc = null;
                return;
            }

            theDoc = doc;

            //create new MassPropertiesObject
            massPropertiesVM.RTB_MassProperties = new Models.MassPropertiesData(theDoc, -1, -1);

            // Add throws on a key that is already present, so a document must go through
            // RemoveDocument before it can be set again.
            DataContextDictionary?.Add(theDoc, massPropertiesVM.RTB_MassProperties);
            linearunitsDictionary?.Add(theDoc, massPropertiesVM.RTB_MassProperties.Linearunits_SelectedIndex);
            decimalPlacesDictionary?.Add(theDoc, massPropertiesVM.RTB_MassProperties.DecimalPlaces_SelectedIndex);
        }

        /// <summary>
        /// Switches the Document from the MainVM message
        /// </summary>
        /// <param name="SwitchDataContextMsg">SwitchDataContextMsg</param>
        void SwitchDataContext_Execute(SwitchDataContextMsg SwitchDataContextMsg)
        {
            SwitchDataContext(DocumentContext.Doc);
        }

        /// <summary>
        /// Switches the data context created in the dictionary.
        /// </summary>
        /// <param name="doc">doc</param>
        void SwitchDataContext(IEdw_Doc doc)
        {
            // theDoc changes even when the document has no entries, and the view model then keeps
            // the previous document's values. A null doc throws in ContainsKey.
            theDoc = doc;

            if (DataContextDictionary != null && DataContextDictionary.ContainsKey(doc))
                massPropertiesVM.RTB_MassProperties = DataContextDictionary[theDoc];

            if (linearunitsDictionary != null && linearunitsDictionary.ContainsKey(doc))
                massPropertiesVM.linearunits_SelectedIndex = linearunitsDictionary[theDoc];

            if (decimalPlacesDictionary != null && decimalPlacesDictionary.ContainsKey(doc))
                massPropertiesVM.decimalPlaces_SelectedIndex = decimalPlacesDictionary[theDoc];
            
        }

        /// <summary>
        /// Switches the config created in the dictionary.
        /// </summary>
        /// <param name="obj">obj</param>
        void SwitchConfig_Execute(SwitchConfigMsg obj)
        {
            SwitchConfig();
        }

        /// <summary>
        /// Switches the config created in the dictionary.
        /// </summary>
        void SwitchConfig()
        {
            if (theDoc == null)
                return;

            // Rebuilding with the current selections keeps the chosen units and decimal places
            // across a configuration change.
            massPropertiesVM.RTB_MassProperties = new Models.MassPropertiesData(theDoc, massPropertiesVM.decimalPlaces_SelectedIndex, massPropertiesVM.linearunits_SelectedIndex);
            massPropertiesVM.decimalPlaces_SelectedIndex = massPropertiesVM.RTB_MassProperties.DecimalPlaces_SelectedIndex;
            massPropertiesVM.linearunits_SelectedIndex = massPropertiesVM.RTB_MassProperties.Linearunits_SelectedIndex;
            // Only the data object is stored here; the two index dictionaries keep what they held.
            UpdateDataContexts(massPropertiesVM.RTB_MassProperties);
        }


        /// <summary>
        /// Updates the data contexts.
        /// </summary>
        void UpdateDataContexts(Models.MassPropertiesData f_MassPropsDataContext)
        {
            // Replaces an existing entry only, so a document that never went through SetDocument
            // gets none.
            if (DataContextDictionary != null && DataContextDictionary.ContainsKey(theDoc))
            {
                DataContextDictionary[theDoc] = f_MassPropsDataContext;
            }

        }

        /// <summary>
        /// Removes the outstanding items from the dictionary
        /// </summary>
        /// <param name="RemoveDocumentsMsg">RemoveDocumentMsg</param>
        void RemoveDocument_Execute(RemoveDocumentMsg RemoveDocumentsMsg)
        {
            RemoveDocument(DocumentContext.Doc);
        }

        /// <summary>
        /// Removes the specificed documents from the Dictionaries
        /// </summary>
        /// <param name="doc">doc</param>
        void RemoveDocument(IEdw_Doc doc)
        {
            // Removing an absent document does nothing. theDoc and the view model are not cleared,
            // even when doc is the current one.
            if (DataContextDictionary != null && DataContextDictionary.ContainsKey(doc))
                DataContextDictionary.Remove(doc);

            if (linearunitsDictionary != null && linearunitsDictionary.ContainsKey(doc))
                linearunitsDictionary.Remove(doc);

            if (decimalPlacesDictionary != null && decimalPlacesDictionary.ContainsKey(doc))
                decimalPlacesDictionary.Remove(doc);
        }
    }
}

using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IEdw;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    /// <summary>
    /// The file properties panel: the kind of the active document, its custom properties and those
    /// of its active configuration. It follows the document through the messages sent with its
    /// view as token.
    /// </summary>
    public class FilePropertiesVM : ObservableObject
    {
        #region Fields

        private bool mIsPart;
        private bool mIsAssembly;
        private bool mIsDrawing;
        private Dictionary<string, string> mCustomProperties;
        private Dictionary<string, string> mConfigProperties;
        private bool mNoCustomProperties;
        private bool mNoConfigProperties;

        #endregion

        #region Public  Fields

        public bool IsPart
        {
            get { return mIsPart; }
            private set { Set(() => IsPart, ref mIsPart, value); }
        }

        public bool IsAssembly
        {
            get { return mIsAssembly; }
            private set { Set(() => IsAssembly, ref mIsAssembly, value); }
        }

        public bool IsDrawing
        {
            get { return mIsDrawing; }
            private set { Set(() => IsDrawing, ref mIsDrawing, value); }
        }

        public Dictionary<string, string> CustomProperties
        {
            get { return mCustomProperties; }
            private set { Set(() => CustomProperties, ref mCustomProperties, value); }
        }

        public Dictionary<string, string> ConfigProperties
        {
            get { return mConfigProperties; }
            private set { Set(() => ConfigProperties, ref mConfigProperties, value); }
        }

        /// <summary>
        /// True when a document is shown and it has no custom properties.
        /// </summary>
        public bool NoCustomProperties
        {
            get { return mNoCustomProperties; }
            private set { Set(() => NoCustomProperties, ref mNoCustomProperties, value); }
        }

        /// <summary>
        /// True when a document is shown and its active configuration has no properties.
        /// </summary>
        public bool NoConfigProperties
        {
            get { return mNoConfigProperties; }
            private set { Set(() => NoConfigProperties, ref mNoConfigProperties, value); }
        }

        #endregion

        #region Constructors

        public FilePropertiesVM(FileProperties view)
        {
            Messenger.Default.Register<SetDocumentMsg>(this, view, message => ShowDocument(DocumentContext.Doc));
            Messenger.Default.Register<SwitchDataContextMsg>(this, view, message => ShowDocument(DocumentContext.Doc));
            Messenger.Default.Register<SwitchConfigMsg>(this, view, message => ShowDocument(DocumentContext.Doc));
            Messenger.Default.Register<UnregisterMsg>(this, view, message => Messenger.Default.Unregister(this));
        }

        #endregion

        /// <summary>
        /// A null document clears the panel.
        /// </summary>
        private void ShowDocument(IEdw_Doc doc)
        {
            IsPart = doc != null && doc.isPart;
            IsAssembly = doc != null && doc.isAssembly;
            IsDrawing = doc != null && !doc.isPart && !doc.isAssembly;
            CustomProperties = doc?.CustomProperties;
            ConfigProperties = doc?.GetConfigMgr().ActiveConfig.Properties;
            NoCustomProperties = doc != null && CustomProperties.Count == 0;
            NoConfigProperties = doc != null && ConfigProperties.Count == 0;
        }
    }
}

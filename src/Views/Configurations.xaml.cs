using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using IEdw;
using edLib.Services;

namespace edLib.Views
{
    /// <summary>
    /// The configurations of the active document. Picking one, or a 3D view asking for one, makes
    /// it active in the engine and tells the panels that depend on the configuration.
    /// </summary>
    public partial class Configurations : UserControl
    {
        private IEdw_Doc theDoc;
        // Set while the list is filled or follows the engine, so that is not taken for a pick.
        private bool mUpdatingList;

        public Configurations()
        {
            InitializeComponent();
            Messenger.Default.Register<SetDocumentMsg>(this, this, message => ShowConfigs(DocumentContext.Doc));
            Messenger.Default.Register<SwitchDataContextMsg>(this, this, message => ShowConfigs(DocumentContext.Doc));
            Messenger.Default.Register<SetConfigMsg>(this, this, message => ShowConfiguration(message.ConfigToShow));
            Messenger.Default.Register<SetDisplayStateMsg>(this, this, message =>
            {
                if (theDoc != null && !string.IsNullOrEmpty(message.DisplayStateToShow))
                    theDoc.GetConfigMgr().ShowDisplayState(message.DisplayStateToShow);
            });
            Messenger.Default.Register<UnregisterMsg>(this, this, message => Messenger.Default.Unregister(this));
        }

        private void ShowConfigs(IEdw_Doc doc)
        {
            theDoc = doc;
            mUpdatingList = true;
            List_Configs.ItemsSource = doc?.GetConfigMgr().Configs;
            List_Configs.SelectedItem = doc?.GetConfigMgr().ActiveConfig;
            mUpdatingList = false;
        }

        private void List_Configs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!mUpdatingList && List_Configs.SelectedItem is IEdw_Config config)
                ShowConfiguration(config.Name);
        }

        /// <summary>
        /// Makes the named configuration active; an unknown or already active one changes nothing.
        /// </summary>
        private void ShowConfiguration(string name)
        {
            if (theDoc == null || theDoc.GetConfigMgr().ActiveConfig.Name == name
                || !theDoc.GetConfigMgr().Configs.Any(config => config.Name == name))
                return;

            IEdw_ConfigMgr configMgr = theDoc.GetConfigMgr();
            configMgr.ShowConfiguration(name);
            mUpdatingList = true;
            List_Configs.SelectedItem = configMgr.ActiveConfig;
            mUpdatingList = false;

            var window = (BaseWindow)Window.GetWindow(this);
            BtbControl panels = window.BtbControl;
            var switchConfigMsg = new SwitchConfigMsg();
            Messenger.Default.Send(switchConfigMsg, panels.massproperties);
            Messenger.Default.Send(switchConfigMsg, panels.modelbreakviews);
            Messenger.Default.Send(switchConfigMsg, panels.fileproperties);
            window.DocProps.HasMBVs = switchConfigMsg.HasMBVs;
            window.HudControl.namedviews.NamedViewsList.IsHitTestVisible = !window.DocProps.IsMBVSelected;
            window.HasExplodes = panels.explodes.SwitchConfig();
            Messenger.Default.Send(new ResetAnnotationsOnConfigSwitchMsg(), panels.annotations);
            Messenger.Default.Send(new _3DViewHas3DViewDataInActiveConfigMsg { Doc = theDoc, Has3dViews = configMgr.ActiveConfig.Has3dViews }, panels._3dviews);
            // The first call only clears a 3D view that was applied; with none selected the
            // list is rebuilt for the new configuration.
            panels._3dviews._3DViewsVM._3DViewsSVC.Reset3dViews();
            panels._3dviews._3DViewsVM._3DViewsSVC.Reset3dViews();
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using IEdw;
using E_NET;
using edLib.Services;

namespace edLib
{
    /// <summary>
    /// A main window: the menu, the toolbar of panels, the heads-up bar and a tab per open
    /// document. Opening, switching and closing a tab tell every panel through the document
    /// messages, each panel's view being its messenger token.
    /// </summary>
    public partial class BaseWindow : Window
    {
        public static List<BaseWindow> mainWindowCollection = new List<BaseWindow>();

        private readonly ApplicationDataModel mApplicationDataModel;
        // Set while a tab is added or removed, so the tab control's own selection changes do not
        // switch the panels to a document they have not been given yet.
        private bool mChangingTabs;

        public static IEdw_App EdwApp => MultipleInstanceSDIApplication.CurrentApplication.edwapp;

        public static bool IsRemote => System.Windows.Forms.SystemInformation.TerminalServerSession;

        public BtbControl BtbControl => mBtbControl;
        public HudControl HudControl => mHudControl;
        public eTabControl MainTabControl => mTabCtrlControl.MainTabControl;
        public DocProps DocProps { get; } = new DocProps();
        public IEdw_App docs => EdwApp;
        public MenuItem RecentDocs => mRecentDocs;
        public List<SceneMain> ScenesPerMainWindow { get; } = new List<SceneMain>();
        public bool IsRenderSystem => DocProps.is_rendersystem;
        public bool IsViewPanelInUse { get; set; }
        public bool Do3DViewReset { get; set; }
        public bool HasExplodes { get => DocProps.HasExplodes; set => DocProps.HasExplodes = value; }

        private SceneMain ActiveScene => MainTabControl.SelectedItem as SceneMain;
        public IEdw_Doc Doc => ActiveScene?.Doc;
        public E_NET_View_Base GetView => ActiveScene?.View;

        /// <summary>
        /// The scene a failed load leaves behind is the newest one; CloseOrExitCallback(iDel)
        /// closes it.
        /// </summary>
        public int iDel => ScenesPerMainWindow.Count - 1;

        public BaseWindow()
        {
            InitializeComponent();
            DocProps.is_rendersystem = EdwApp.GetOptions().GetOptionInt("Render system") != 0;
            mRender.Visibility = IsRenderSystem ? Visibility.Visible : Visibility.Collapsed;
            BtbControl.SetRenderMode(IsRenderSystem);
            BtbControl.DataContext = DocProps;
            BtbControl.IsEnabled = false;
            HudControl.IsEnabled = false;
            mCloudLogOff.IsEnabled = _3DExperienceHostWindow.IsLoggedIn;
            DocProps.PropertyChanged += (sender, e) => Title = DocProps.filename + DocProps.fileext;
            MainTabControl.SelectionChanged += MainTabControl_SelectionChanged;
            mApplicationDataModel = new ApplicationDataModel(this);
            UpdateRecentDocs();
            Activated += (sender, e) =>
            {
                if (Doc != null)
                    EdwApp.ActivateDocument(Doc);
            };
        }

        public static BaseWindow GetNewMainWindow(out Type windowType)
        {
            var window = new BaseWindow();
            mainWindowCollection.Add(window);
            window.Show();
            windowType = window.GetType();
            return window;
        }

        /// <summary>
        /// The tab, in any main window, of the document with that engine ID; null when none shows
        /// it.
        /// </summary>
        public static eTabItem GetTab(int id)
        {
            return mainWindowCollection.SelectMany(window => window.ScenesPerMainWindow)
                .FirstOrDefault(scene => scene.Doc != null && scene.Doc.ID == id);
        }

        /// <summary>
        /// The menu items that need a login follow it, in every main window.
        /// </summary>
        public static void ToggleAll3DExpMenuStateCallback(bool loggedIn)
        {
            foreach (BaseWindow window in mainWindowCollection)
                window.mCloudLogOff.IsEnabled = loggedIn;
        }

        #region Tabs

        /// <summary>
        /// Adds the scene's tab (at tabIndex, or last for -1) and gives its document to the panels.
        /// </summary>
        public SceneMain AddScene(SceneMain scene, int tabIndex, bool activateWindow, bool selectTab)
        {
            SceneMain previous = ActiveScene;
            ScenesPerMainWindow.Add(scene);
            SceneMain.SceneCollection.Add(scene);
            mChangingTabs = true;
            if (tabIndex < 0 || tabIndex > MainTabControl.Items.Count)
                MainTabControl.Items.Add(scene);
            else
                MainTabControl.Items.Insert(tabIndex, scene);
            if (scene.LoadSuccess)
                MainTabControl.SelectedItem = scene;
            mChangingTabs = false;
            if (!scene.LoadSuccess)
                return scene;

            BtbControl.IsEnabled = true;
            HudControl.IsEnabled = true;
            SetDocumentContext(scene);
            // A new document has no break view applied.
            DocProps.IsMBVSelected = false;
            var setDocumentMsg = new SetDocumentMsg();
            SendToPanels(setDocumentMsg);
            SendToPanels(new SetDocumentAndViewMsg());
            BtbControl.tAttachments.IsEnabled = setDocumentMsg.HasAttachments;
            ShowPanelAnswers(setDocumentMsg.HasAttachments, setDocumentMsg.HasAnnotations, setDocumentMsg.HasMBVs);
            if (!selectTab && previous != null && previous.LoadSuccess)
                MainTabControl.SelectedItem = previous;

            foreach (BaseWindow window in mainWindowCollection)
                window.UpdateRecentDocs();
            if (activateWindow)
                Activate();
            return scene;
        }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != MainTabControl || mChangingTabs)
                return;
            if (ActiveScene != null && ActiveScene.LoadSuccess)
                SwitchToScene(ActiveScene);
        }

        /// <summary>
        /// The panels show the scene's document again, from what they kept of it.
        /// </summary>
        private void SwitchToScene(SceneMain scene)
        {
            SetDocumentContext(scene);
            var switchDataContextMsg = new SwitchDataContextMsg();
            SendToPanels(switchDataContextMsg);
            ShowPanelAnswers(switchDataContextMsg.HasAttachments, switchDataContextMsg.HasAnnotations, switchDataContextMsg.HasMBVs);
        }

        private void SetDocumentContext(SceneMain scene)
        {
            DocumentContext.Doc = scene.Doc;
            DocumentContext.View = scene.View;
            EdwApp.ActivateDocument(scene.Doc);
            scene.Host.setAsActiveHwndHost();
            ShowFileName(scene.Doc.FilenameAndPath());
            DocProps.is_drawing = !scene.Doc.isPart && !scene.Doc.isAssembly;
        }

        /// <summary>
        /// The window title is the active document's file name.
        /// </summary>
        private void ShowFileName(string path)
        {
            DocProps.filename = Path.GetFileNameWithoutExtension(path);
            DocProps.fileext = Path.GetExtension(path);
        }

        /// <summary>
        /// Reads back what the panels reported for the active document into DocProps and the
        /// toggles. The attachments panel enables its toggle itself when it knows the document,
        /// so the answer here only disables it.
        /// </summary>
        private void ShowPanelAnswers(bool hasAttachments, bool hasAnnotations, bool hasMBVs)
        {
            if (!hasAttachments)
                BtbControl.tAttachments.IsEnabled = false;
            DocProps.HasAnnotations = hasAnnotations;
            DocProps.HasMBVs = hasMBVs;
            DocProps.HasNoSection = DocumentContext.Doc.HasNoSection;
            BtbControl.tSection.IsEnabled = !DocProps.HasNoSection && !DocProps.IsMBVSelected;
            HudControl.namedviews.NamedViewsList.IsHitTestVisible = !DocProps.IsMBVSelected;
            var measureSVC = BtbControl.measure.MeasureVM.MeasureSVC;
            DocProps.measure_enabled = !DocProps.IsMBVSelected && measureSVC.MeasureMgr_Doc != null && measureSVC.MeasureMgr_Doc.Allowed
                && measureSVC.MeasureMgr_View != null && measureSVC.MeasureMgr_View.Allowed;
            HasExplodes = BtbControl.explodes.SwitchConfig();
            BtbControl.magnifier.SetDoc(DocumentContext.Doc);
        }

        /// <summary>
        /// Closes the scene's tab and tells the panels to forget its document; the tab is made the
        /// active one first, so the panels forget the right one.
        /// </summary>
        public void CloseScene(SceneMain scene)
        {
            if (scene.LoadSuccess)
            {
                if (ActiveScene != scene)
                    MainTabControl.SelectedItem = scene;
                DocumentContext.Doc = scene.Doc;
                DocumentContext.View = scene.View;
                SendToPanels(new RemoveEventHandlersMsg());
                SendToPanels(new RemoveDocumentMsg());
                DocumentContext.Doc = null;
                DocumentContext.View = null;
                SendToPanels(new SetDocumentMsg());
                SendToPanels(new SetDocumentAndViewMsg());
                EdwApp.CloseDocument(scene.Doc);
                scene.Host.Dispose();
            }

            ScenesPerMainWindow.Remove(scene);
            SceneMain.SceneCollection.Remove(scene);
            int index = MainTabControl.Items.IndexOf(scene);
            // Removing the selected tab selects another; the panels are switched to it below.
            mChangingTabs = true;
            MainTabControl.Items.Remove(scene);
            if (MainTabControl.SelectedItem == null && MainTabControl.Items.Count > 0)
                MainTabControl.SelectedIndex = Math.Max(0, index - 1);
            mChangingTabs = false;
            if (ActiveScene != null && ActiveScene.LoadSuccess)
            {
                if (scene.LoadSuccess)
                    SwitchToScene(ActiveScene);
            }
            else
            {
                // No document is shown: the toolbar and the heads-up bar wait for the next one.
                ShowFileName("");
                HasExplodes = BtbControl.explodes.SwitchConfig();
                BtbControl.IsEnabled = false;
                HudControl.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes the scene at that position (iDel, after a failed load); a window left with no
        /// tab closes too while other main windows are open.
        /// </summary>
        public void CloseOrExitCallback(int sceneIndex)
        {
            if (sceneIndex >= 0 && sceneIndex < ScenesPerMainWindow.Count)
                CloseScene(ScenesPerMainWindow[sceneIndex]);
            if (ScenesPerMainWindow.Count == 0 && mainWindowCollection.Count > 1)
                Close();
        }

        private void SendToPanels<T>(T message)
        {
            foreach (object panel in BtbControl.Panels)
                Messenger.Default.Send(message, panel);
            Messenger.Default.Send(message, HudControl.namedviews);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
                return;
            foreach (SceneMain scene in ScenesPerMainWindow.ToList())
                CloseScene(scene);
            SendToPanels(new UnregisterMsg());
        }

        /// <summary>
        /// The program ends with its last main window, even while the cloud window is open.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            mainWindowCollection.Remove(this);
            if (mainWindowCollection.Count == 0)
                Application.Current.Shutdown();
        }

        #endregion

        #region Opening

        /// <summary>
        /// Opens the file in a new tab of this window, or of a new window.
        /// </summary>
        public void OpenFileCallback(string fileName, bool activateWindow, bool readOnly, bool inNewWindow, int reserved)
        {
            BaseWindow window = inNewWindow ? GetNewMainWindow(out Type windowType) : this;
            SceneMain scene = SceneMain.OpenFileInNewTab(window, fileName, activateWindow, readOnly, -1, true, reserved);
            if (!scene.LoadSuccess)
                window.CloseOrExitCallback(window.iDel);
        }

        /// <summary>
        /// Opens an attachment extracted to tempFile in a new tab, under its original name; its
        /// document knows its parent and its attachment ID.
        /// </summary>
        public void OpenTempFile(string tempFile, string originalName, IEdw_Doc parentDoc, int attachmentId)
        {
            IEdw_Doc doc = EdwApp.OpenAttachment(tempFile, originalName, parentDoc, attachmentId);
            SceneMain scene = AddScene(new SceneMain(this, doc, Path.GetFileName(originalName)), -1, false, true);
            if (!scene.LoadSuccess)
                CloseOrExitCallback(iDel);
        }

        private void UpdateRecentDocs()
        {
            mApplicationDataModel.UpdateListOfRecentFiles();
            RecentDocs.Items.Clear();
            foreach (RecentFileViewModel recentFile in mApplicationDataModel.RecentFiles)
            {
                RecentDocs.Items.Add(new MenuItem
                {
                    Header = recentFile.FullName,
                    Command = mApplicationDataModel.ImportRecentItemCommand,
                    CommandParameter = recentFile.FileName
                });
            }
        }

        #endregion

        #region File menu

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "All files (*.*)|*.*" };
            if (dialog.ShowDialog(this) == true)
                COMCallbackManager.OpenFile(dialog.FileName);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (Doc != null)
                COMCallbackManager.SaveFile(0);
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (Doc == null)
                return;
            var dialog = new SaveFileDialog { FileName = Path.GetFileName(Doc.FilenameAndPath()), Filter = "All files (*.*)|*.*" };
            if (dialog.ShowDialog(this) != true)
                return;
            COMCallbackManager.SaveAs(dialog.FileName);
            ActiveScene.SetTitle(Path.GetFileName(dialog.FileName));
            ShowFileName(dialog.FileName);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            COMCallbackManager.CloseActiveDocument(0);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            COMCallbackManager.ExitApp(0);
        }

        #endregion

        #region Cloud menu

        /// <summary>
        /// Logs in with a remembered cookie if it can; a cloud action then shows its dialog, or the
        /// login screen, which shows the dialog once the user has logged in.
        /// </summary>
        private static void ShowCloudDialog(IntentAfterSplashScreen intent, Action<_3DExperienceHostWindow> showDialog)
        {
            _3DExperienceHostWindow window = _3DExperienceHostWindow.Get3DExpWindow();
            window.DoAutoLogin();
            if (_3DExperienceHostWindow.IsLoggedIn)
                showDialog(window);
            else
                window.ShowSplashScreenDialog(intent);
        }

        private void CloudOpen_Click(object sender, RoutedEventArgs e)
        {
            ShowCloudDialog(IntentAfterSplashScreen.eOpen, window => window.ShowOpenDialog());
        }

        private void CloudSave_Click(object sender, RoutedEventArgs e)
        {
            _3DExperienceHostWindow.Get3DExpWindow().FileToSave = Doc != null ? Doc.FilenameAndPath() : "";
            ShowCloudDialog(IntentAfterSplashScreen.eSave, window => window.ShowSaveDialog());
        }

        private void CloudSaveAsNew_Click(object sender, RoutedEventArgs e)
        {
            _3DExperienceHostWindow.Get3DExpWindow().FileToSave = Doc != null ? Doc.FilenameAndPath() : "";
            ShowCloudDialog(IntentAfterSplashScreen.eSaveAsNew, window => window.ShowSaveAsNewDialog());
        }

        private void CloudDashboard_Click(object sender, RoutedEventArgs e)
        {
            ShowCloudDialog(IntentAfterSplashScreen.eDashboard, window => window.Open3DDashboard());
        }

        private void CloudLogOff_Click(object sender, RoutedEventArgs e)
        {
            _3DExperienceHostWindow.Get3DExpWindow().ShowLogOffMessage();
        }

        #endregion

        #region Panels

        /// <summary>
        /// A 2D/model switch changes which annotation views show, so the annotations panel is
        /// refreshed for the active document.
        /// </summary>
        public void OnUpdateAllAnnotations()
        {
            if (Doc == null)
                return;
            var switchDataContextMsg = new SwitchDataContextMsg();
            Messenger.Default.Send(switchDataContextMsg, BtbControl.annotations);
            DocProps.HasAnnotations = switchDataContextMsg.HasAnnotations;
        }

        #endregion

        #region Render mode

        private void AddARDevice_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new AddARDevice();
            if (dialog.ShowDialog() != true)
                return;
            // Kept where the dialog reads it back the next time it opens.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\eDrawings\\" + eModelUtilities.GetVersion() + "\\General"))
                key.SetValue("IPAddress", dialog.IPaddr);
        }

        public void SetSceneSettings(IEdw_SceneSettings settings) => Doc?.SetSceneSettings(settings);
        public IEdw_Info GetInfo() => Doc?.GetInfo();
        public void GetNSnode(IEdw_NSnode node) => Doc?.GetNSnode(node);
        public void SelectNSnode(long nodeID, int type) => Doc?.SelectNSnode(nodeID, type);

        public void SetSelectedSky(string sky)
        {
            if (Doc != null)
                Doc.SelectedSky = sky;
        }

        public void SetSelectedFloor(string floor)
        {
            if (Doc != null)
                Doc.SelectedFloor = floor;
        }

        public void SetSelectedLightIntensity(int intensity)
        {
            if (Doc != null)
                Doc.SelectedLightIntensity = intensity;
        }

        public void SetSelectedFloorSize(int floorSize)
        {
            if (Doc != null)
                Doc.SelectedFloorSize = floorSize;
        }

        public void SetHorizonFadeEnabled(bool enabled)
        {
            if (Doc != null)
                Doc.HorizonFadeEnabled = enabled;
        }

        public void SetShadowEnabled(bool enabled)
        {
            if (Doc != null)
                Doc.ShadowEnabled = enabled;
        }

        /// <summary>
        /// The window's own skies and floors, listed after the engine's; a window starts with none.
        /// </summary>
        public List<ImageFile> GetCustomSkies() => mCustomSkies;
        public List<ImageFile> GetCustomFloors() => mCustomFloors;
        private readonly List<ImageFile> mCustomSkies = new List<ImageFile>();
        private readonly List<ImageFile> mCustomFloors = new List<ImageFile>();

        #endregion
    }
}

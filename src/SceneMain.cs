using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using IEdw;
using E_NET;

namespace edLib
{
    /// <summary>
    /// The tab of one document: the engine's document and its view, hosted in the tab through a
    /// ControlHost.
    /// </summary>
    public class SceneMain : eTabItem
    {
        /// <summary>
        /// Every scene of every main window, in the order they were opened.
        /// </summary>
        public static Collection<SceneMain> SceneCollection { get; } = new Collection<SceneMain>();

        private readonly Grid mHostGrid = new Grid();

        public IEdw_Doc Doc { get; }
        public E_NET_View View { get; }
        public ControlHost Host { get; }
        public BaseWindow GetMainWindow { get; }
        public bool LoadSuccess => Doc != null;

        /// <summary>
        /// A scene for the document in the window; a null document (a failed load) gives a scene
        /// with no view.
        /// </summary>
        public SceneMain(BaseWindow window, IEdw_Doc doc, string title)
        {
            mSceneWindow = this;
            GetMainWindow = window;
            Doc = doc;
            SetTitle(title);
            Content = mHostGrid;
            if (doc == null)
                return;

            View = new E_NET_View(doc);
            // The native window takes the host's size when it is created, so the host follows the
            // size of the tab's content area.
            Host = new ControlHost(doc, View)
            {
                Width = window.MainTabControl.ActualWidth > 0 ? window.MainTabControl.ActualWidth : 800,
                Height = window.MainTabControl.ActualHeight > 0 ? window.MainTabControl.ActualHeight : 600
            };
            mHostGrid.SizeChanged += (sender, e) =>
            {
                Host.Width = e.NewSize.Width;
                Host.Height = e.NewSize.Height;
            };
            mHostGrid.Children.Add(Host);
        }

        /// <summary>
        /// Opens the file in the engine and adds its tab to the window; on a failed load the tab is
        /// there with LoadSuccess false, for the caller to close. The last argument is always 0
        /// from the callers and is not used.
        /// </summary>
        public static SceneMain OpenFileInNewTab(BaseWindow window, string fileName, bool activateWindow, bool readOnly, int tabIndex, bool selectTab, int reserved)
        {
            IEdw_Doc doc = BaseWindow.EdwApp.OpenDocument(fileName, readOnly);
            return window.AddScene(new SceneMain(window, doc, Path.GetFileName(fileName)), tabIndex, activateWindow, selectTab);
        }
    }
}

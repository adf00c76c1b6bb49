using System;
using System.Collections.Generic;
using System.Windows;

namespace edLib
{
    /// <summary>
    /// The program: the engine's application object, the string table, and one main window per
    /// SDI window, each holding a tab per document.
    /// </summary>
    public class MultipleInstanceSDIApplication : Application
    {
        public static MultipleInstanceSDIApplication CurrentApplication
        {
            get { return Current as MultipleInstanceSDIApplication; }
        }

        public IEdw.IEdw_App edwapp;

        /// <summary>
        /// Kept for the life of the program: its delegates are what the engine's native side calls.
        /// </summary>
        private COMCallbackManager mCOMCallbackManager;
        private readonly IList<string> mStartFiles;

        public MultipleInstanceSDIApplication(IList<string> startFiles)
        {
            mStartFiles = startFiles;
            Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/edLib;component/Strings.xaml", UriKind.Relative)));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            edwapp = new IEdw.IEdw_App();
            mCOMCallbackManager = new COMCallbackManager();
            mCOMCallbackManager.SetupCOMCallbacks();
            BaseWindow.GetNewMainWindow(out Type windowType);
            OpenFiles(mStartFiles);
        }

        /// <summary>
        /// Opens each file in a new tab of the newest main window, as the engine's open callback
        /// does.
        /// </summary>
        public void OpenFiles(IEnumerable<string> files)
        {
            foreach (string file in files)
            {
                COMCallbackManager.OpenFile(file);
            }
        }

        public string GetResourceString(ResourceStrings id)
        {
            return (string)FindResource(id.ToString());
        }
    }
}

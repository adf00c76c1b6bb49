/*
 * Starts the program through a single-instance manager and lets native code in EModelView.dll call
 * back into managed handlers. COMCallbackManager wraps its static handlers as Cdecl delegates,
 * turns them into function pointers and registers each under a string code, so native menu actions
 * run managed code. The handlers act either on the last window in BaseWindow.mainWindowCollection
 * or on the engine's active document. SetupCOMCallbacks must run before native code invokes any of
 * these codes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace edLib
{
    public class EntryPoint
    {
        /// <summary>
        /// Held in a static field so the manager stays referenced for the life of the process.
        /// </summary>
        public static SingleInstanceManager manager;

        /// <summary>
        /// WPF and Windows Forms UI both require the main thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }

	/// <summary>
	/// Bridges native menu callbacks to managed handlers, and keeps the delegates and pointers that
	/// native code holds on to.
	/// </summary>
	public class COMCallbackManager
    {
        #region [----  C# call into C calls: used for replacing menu item callbacks  ----

        // This is needed to call into the C callback plumbing
        [DllImport("EModelView.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCSharpIFunctionPointer(string code, IntPtr fctPointer);

        [DllImport("EModelView.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCSharpSFunctionPointer(string code, IntPtr fctPointer);

        // Function pointer markup need to match marshalling
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        delegate void CplusplusIFPtr(int nb);

        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        delegate void CplusplusSFPtr(string nb);

        // Keep these around. Otherwise, the GC may close out these 
        // function pointers and crash when the callback is executed.
        private static IntPtr mExitIntPointer;
        private static IntPtr mOpenFilePointer;
        private static IntPtr mSaveFilePointer;
        private static IntPtr mSaveAsPointer;
        private static IntPtr mClosePointer;
        private static IntPtr mSetTitlePtr;
        private static IntPtr mSetTabTitlePtr;

        /// <summary>
        /// These delegates are instance fields, so they stay reachable only while this manager
        /// object does.
        /// </summary>
        private CplusplusIFPtr mExitDelegate;
        private CplusplusSFPtr mOpenDelegate;
        private CplusplusIFPtr mSaveFileDelegate;
        private CplusplusSFPtr mSaveAsDelegate;
        private CplusplusIFPtr mCloseDelegate;
        private CplusplusSFPtr mSetTitleDelegate;
        private CplusplusSFPtr mSetTabTitleDelegate;

        /// <summary>
        /// The int argument is ignored; exit code 0 is posted, which ends the message loop.
        /// </summary>
        public static void ExitApp(int value)
        {
            DllImports.PostQuitMessage(0);
        }

        public static void OpenFile(string sb)
        {
            // Open up new window if there are no open windows
            // This might happen when the system tray is the only thing left.
            if (BaseWindow.mainWindowCollection.Count < 1)
                BaseWindow.GetNewMainWindow(out Type dummy);

            // The newest window is the target; with three windows open, index 2 is used.
            BaseWindow win = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];

            SceneMain scm = SceneMain.OpenFileInNewTab(win, sb, false, false, -1, true, 0);

            // On a failed load the window's close-or-exit callback runs and the new tab is removed
            // again.
            if (!scm.LoadSuccess)
            {
                win.CloseOrExitCallback(win.iDel);
                win.MainTabControl.Items.Remove(scm);
                return;
            }

            if (win.IsRenderSystem)
            {
                win.BtbControl.ResetVR();
            }
        }
        /// <summary>
        /// Splits the path into name and extension, e.g. "scenes\car.obj" gives filename "car" and
        /// fileext ".obj".
        /// </summary>
        public static void SetWindowTitle(string sb)
        {
            BaseWindow win = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            win.DocProps.filename = Path.GetFileNameWithoutExtension(sb);
            win.DocProps.fileext = Path.GetExtension(sb);
        }

        /// <summary>
        /// Titles the tab at the last scene index of the newest window with the file name and its
        /// extension; with two scenes, tab 1 gets "car.obj". With no scenes nothing changes.
        /// </summary>
        public static void SetTabTitle(string sb)
        {
            BaseWindow win = BaseWindow.mainWindowCollection[BaseWindow.mainWindowCollection.Count - 1];
            if (win.ScenesPerMainWindow.Count > 0)
                win.MainTabControl.GetTabItem(win.ScenesPerMainWindow.Count - 1).SetTitle(Path.GetFileName(sb));
        }

        /// <summary>
        /// The int argument is ignored; the engine's active document is saved, whichever window
        /// shows it.
        /// </summary>
        public static void SaveFile(int i)
        {
            BaseWindow.EdwApp.ActiveDocument().Save();    
        }

        public static void SaveAs(string sb)
        {
            BaseWindow.EdwApp.ActiveDocument().SaveAs(sb);
        }

        public static void CloseActiveDocument(int dummy)
        {
            Collection<SceneMain> scenes = SceneMain.SceneCollection;
            // The tab of the engine's active document is closed, in whichever window holds it. With
            // no such tab nothing is closed.
            SceneMain active = scenes.FirstOrDefault(scene => scene.Doc != null && scene.Doc == BaseWindow.EdwApp.ActiveDocument());
            if (active != null)
                active.GetMainWindow.CloseScene(active);
        }

        /// <summary>
        /// Builds the delegates, takes a function pointer for each, then hands the pointers to
        /// native code under their codes.
        /// </summary>
        public void SetupCOMCallbacks()
        {
            mExitDelegate = new CplusplusIFPtr(ExitApp);
            mOpenDelegate = new CplusplusSFPtr(OpenFile);
            mSaveFileDelegate = new CplusplusIFPtr(SaveFile);
            mSaveAsDelegate = new CplusplusSFPtr(SaveAs);
            mCloseDelegate = new CplusplusIFPtr(CloseActiveDocument);
            mSetTitleDelegate = new CplusplusSFPtr(SetWindowTitle);
            mSetTabTitleDelegate = new CplusplusSFPtr(SetTabTitle);

            mExitIntPointer = Marshal.GetFunctionPointerForDelegate(mExitDelegate);
            mOpenFilePointer = Marshal.GetFunctionPointerForDelegate(mOpenDelegate);
            mSaveFilePointer = Marshal.GetFunctionPointerForDelegate(mSaveFileDelegate);
            mSaveAsPointer = Marshal.GetFunctionPointerForDelegate(mSaveAsDelegate);
            mClosePointer = Marshal.GetFunctionPointerForDelegate(mCloseDelegate);
            mSetTitlePtr = Marshal.GetFunctionPointerForDelegate(mSetTitleDelegate);
            mSetTabTitlePtr = Marshal.GetFunctionPointerForDelegate(mSetTabTitleDelegate);

            // This calls the Marshaled callback function into C callback plumbing
            SetCSharpIFunctionPointer("exit", mExitIntPointer);
            SetCSharpIFunctionPointer("save", mSaveFilePointer);
            SetCSharpIFunctionPointer("close", mClosePointer);
            SetCSharpSFunctionPointer("open", mOpenFilePointer);
            SetCSharpSFunctionPointer("saveas", mSaveAsPointer);
            SetCSharpSFunctionPointer("setwindowtitle", mSetTitlePtr);
            SetCSharpSFunctionPointer("settitleforlasttab", mSetTabTitlePtr);
        }

        #endregion [----------]
    }




}

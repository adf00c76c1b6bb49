// Stand-in for the viewer engine (a CAD renderer that cannot be had here): the view of a document, a plain Win32 child window with nothing drawn in it.
using System;
using System.IO;
using System.Runtime.InteropServices;
using IEdw;

namespace E_NET
{
    public class E_NET_View_Base : IDisposable
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;

        private IntPtr mWindow = IntPtr.Zero;

        protected E_NET_View_Base(IEdw_Doc doc)
        {
            Doc = doc;
        }

        protected IEdw_Doc Doc { get; }

        protected IntPtr Window
        {
            get { return mWindow; }
        }

        /// <summary>
        /// True in render mode (the option "Render system").
        /// </summary>
        public bool IsRenderSystem()
        {
            return Doc.isRenderSystem;
        }

        /// <summary>
        /// Creates the view's window as a child of parent, sized as asked, and returns its handle.
        /// </summary>
        public IntPtr CreateWindowAndAttach(IntPtr parent, int width, int height)
        {
            mWindow = CreateWindowExW(0, "STATIC", "", WS_CHILD | WS_VISIBLE, 0, 0,
                Math.Max(0, width), Math.Max(0, height), parent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return mWindow;
        }

        public void Dispose()
        {
            if (mWindow != IntPtr.Zero)
            {
                DestroyWindow(mWindow);
                mWindow = IntPtr.Zero;
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowExW(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyWindow(IntPtr window);
    }

    public class E_NET_View : E_NET_View_Base
    {
        private const int OFN_OVERWRITEPROMPT = 0x2;
        private const int OFN_NOCHANGEDIR = 0x8;
        private const int OFN_PATHMUSTEXIST = 0x800;
        private const int MaxPath = 32768;

        public E_NET_View(IEdw_Doc doc)
            : base(doc)
        {
        }

        /// <summary>
        /// Asks for a path with the Save As dialog and saves the document there.
        /// </summary>
        public void FileSaveAs()
        {
            string current = Doc.FilenameAndPath();
            string extension = Path.GetExtension(current);
            OPENFILENAME dialog = new OPENFILENAME();
            dialog.lStructSize = Marshal.SizeOf(typeof(OPENFILENAME));
            dialog.hwndOwner = Window;
            dialog.lpstrFilter = (extension.Length > 0 ? "*" + extension + "\0*" + extension + "\0" : "") + "*.*\0*.*\0";
            dialog.lpstrInitialDir = Path.GetDirectoryName(current);
            dialog.lpstrDefExt = extension.TrimStart('.');
            dialog.Flags = OFN_OVERWRITEPROMPT | OFN_NOCHANGEDIR | OFN_PATHMUSTEXIST;
            dialog.nMaxFile = MaxPath;
            dialog.lpstrFile = Marshal.AllocHGlobal(MaxPath * 2);
            try
            {
                char[] name = (Path.GetFileName(current) + "\0").ToCharArray();
                Marshal.Copy(name, 0, dialog.lpstrFile, Math.Min(name.Length, MaxPath));
                if (GetSaveFileNameW(ref dialog))
                    Doc.SaveAs(Marshal.PtrToStringUni(dialog.lpstrFile));
            }
            finally
            {
                Marshal.FreeHGlobal(dialog.lpstrFile);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OPENFILENAME
        {
            public int lStructSize;
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public string lpstrFilter;
            public IntPtr lpstrCustomFilter;
            public int nMaxCustFilter;
            public int nFilterIndex;
            public IntPtr lpstrFile;
            public int nMaxFile;
            public IntPtr lpstrFileTitle;
            public int nMaxFileTitle;
            public string lpstrInitialDir;
            public string lpstrTitle;
            public int Flags;
            public short nFileOffset;
            public short nFileExtension;
            public string lpstrDefExt;
            public IntPtr lCustData;
            public IntPtr lpfnHook;
            public IntPtr lpTemplateName;
            public IntPtr pvReserved;
            public int dwReserved;
            public int FlagsEx;
        }

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetSaveFileNameW(ref OPENFILENAME dialog);
    }
}

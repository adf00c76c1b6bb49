/*
 * Hosts a native window inside WPF. When WPF asks for the window, the view creates it under the
 * given parent at the element's current size, and the returned handle is kept for HostHWND and for
 * marking the active host. Messages reaching this host are passed back unhandled. Destroying the
 * window drops the document reference, and an explicit dispose disposes the view before the base
 * teardown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Threading;

namespace edLib
{
    public class ControlHost : System.Windows.Interop.HwndHost
    {
        static int InstanceCount = 0; 
        /// <summary>
        /// Shared by all instances; setAsActiveHwndHost writes it only when this host's view
        /// reports that it is a render system.
        /// </summary>
        static IntPtr ActiveHwndHost = IntPtr.Zero;
        private IntPtr hwndHost;
        IEdw.IEdw_Doc theDoc;
        E_NET.E_NET_View_Base theView;
        static Thread RenderThread;
        public IntPtr HostHWND
        {
            get { return hwndHost; }
        }

        public IEdw.IEdw_Doc Document
        {
            get
            {
                return theDoc;
            }
            set
            {
                theDoc = value;
            }
        }
        public ControlHost(IEdw.IEdw_Doc thisdoc, E_NET.E_NET_View_Base thisview)
        {
            theDoc = thisdoc;
            theView = thisview;
        }
        public void setAsActiveHwndHost()
        {
            if (theView.IsRenderSystem())
                ActiveHwndHost = hwndHost;
        }
        internal E_NET.E_NET_View_Base View
        {
            get { return theView; }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // Width and Height are truncated to whole pixels before being passed to the view.
            hwndHost = theView.CreateWindowAndAttach(hwndParent.Handle, (int)Width, (int)Height);
            return new HandleRef(this, hwndHost);
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Leaving handled false hands every message on to default processing.
            handled = false;
            return IntPtr.Zero;
        }
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            theDoc = null;
        }
        protected override void Dispose(bool disposing)
        {
            // On an explicit dispose, the view is disposed before the base class tears down the
            // hosted window; the finalizer leaves it to its own.
            if (disposing)
                theView.Dispose();
            base.Dispose(disposing);
        }
    }
}

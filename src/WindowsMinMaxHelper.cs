/*
 * Reads monitor geometry through user32 for window sizing. SetMaximalRectangleForWindow rewrites a
 * MINMAXINFO in native memory, such as the one sent with WM_GETMINMAXINFO, so that a maximized
 * window fills the nearest monitor's work area. GetMonitorArea fills a MonitorData with that
 * monitor's full and work rectangles as x, y, width and height.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows;

namespace edLib
{
	public class WindowsMinMaxHelper
	{
        /// <summary>
        /// Field order matches the Win32 RECT layout, because MONITORINFO embeds it when
        /// marshalled.
        /// </summary>
        public struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [DllImport("user32.dll")] private static extern IntPtr MonitorFromWindow(IntPtr iHwnd, int iFlag);
        [DllImport("user32.dll")] private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO info);

        public struct MonitorData
        {
            public Rectangle workArea;
            public Rectangle monitorArea;

            /// <summary>
            /// Converts edge coordinates to origin and size. For example, rcWork 0,0,1920,1040
            /// gives X 0, Y 0, Width 1920, Height 1040.
            /// </summary>
            public void SetFromMONITORINFO(MONITORINFO iR)
            {
                monitorArea.X = iR.rcMonitor.Left;
                monitorArea.Y = iR.rcMonitor.Top;
                monitorArea.Height = iR.rcMonitor.Bottom - iR.rcMonitor.Top;
                monitorArea.Width = iR.rcMonitor.Right - iR.rcMonitor.Left;
                workArea.X = iR.rcWork.Left;
                workArea.Y = iR.rcWork.Top;
                workArea.Height = iR.rcWork.Bottom - iR.rcWork.Top;
                workArea.Width = iR.rcWork.Right - iR.rcWork.Left;
            }
        }

        public static void SetMaximalRectangleForWindow(IntPtr hwnd, IntPtr lParam)
        {
            // Copies the native struct into managed memory. The changes take effect only when
            // written back below.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            // Asks for the nearest monitor when the window lies on none.
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitorPtr = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitorPtr != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                // GetMonitorInfo requires cbSize to be set to the struct size before the call.
                monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
                GetMonitorInfo(monitorPtr, ref monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;

                // The maximized position is relative to the monitor. With a 40-pixel taskbar on
                // top, work top 40 minus monitor top 0 gives Y 40.
                mmi.ptMaxPosition.X = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                mmi.ptMaxPosition.Y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                mmi.ptMaxSize.X = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                mmi.ptMaxSize.Y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);
            }
            // Always written back; when no monitor was found, the original values are restored
            // unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Returns false and leaves data untouched when MonitorFromWindow yields no handle.
        /// </summary>
        public static Boolean GetMonitorArea(IntPtr hwnd, ref MonitorData data)
        {
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitorPtr = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            Boolean retVal = false;

            if (monitorPtr != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
                GetMonitorInfo(monitorPtr, ref monitorInfo);
                data.SetFromMONITORINFO(monitorInfo);
                retVal = true;
            }
            return retVal;
        }
    }
}

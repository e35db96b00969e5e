using System;
using System.Runtime.InteropServices;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// Win32's MINMAXINFO (WM_GETMINMAXINFO's lParam), as the login window reads and writes it to
    /// keep a maximized window inside the monitor's work area.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }

    /// <summary>Win32's POINT.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }
}

using System;
using System.Runtime.InteropServices;

namespace WELVAVEX.Client.Connection
{
    /// <summary>Win32's MONITORINFO, filled by GetMonitorInfo (the login window's work area).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MONITORINFO
    {
        public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
        public RECT rcMonitor;
        public RECT rcWork;
        public int dwFlags;
    }
}

/*
 * Win32 rectangle given by its four edges, the type of MONITORINFO's rcMonitor and rcWork.
 */
using System;
using System.Runtime.InteropServices;

namespace WELVAVEX.Client.Connection
{
    /// <summary>Win32's RECT.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}

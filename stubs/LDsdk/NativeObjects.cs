// Stand-in for the native LD SDK (not available here): only the members that TelreVik calls, written from its callers.
// The native message, record and group interfaces are unmanaged blocks that carry a GCHandle to the
// managed object holding the data, so the adapters can keep their raw pointers.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native message block: a GCHandle to an <see cref="LDsdk.FastMessage"/>.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct IFastMessage
{
    internal IntPtr Handle;

    internal LDsdk.FastMessage Target
    {
        get { return (LDsdk.FastMessage)GCHandle.FromIntPtr(Handle).Target; }
    }
}

/// <summary>
/// Native record block: a GCHandle to an <see cref="LDsdk.Record"/>.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct IRecord
{
    internal IntPtr Handle;

    internal LDsdk.Record Target
    {
        get { return (LDsdk.Record)GCHandle.FromIntPtr(Handle).Target; }
    }
}

/// <summary>
/// Native group block: a GCHandle to an <see cref="LDsdk.Group"/>.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct IGroup
{
    internal IntPtr Handle;

    internal LDsdk.Group Target
    {
        get { return (LDsdk.Group)GCHandle.FromIntPtr(Handle).Target; }
    }
}

namespace LDsdk
{
    /// <summary>
    /// A managed object that hands out one unmanaged block (holding a GCHandle to itself) on
    /// first use and frees it again with the message it belongs to.
    /// </summary>
    internal abstract class NativeObject
    {
        private IntPtr block;
        private GCHandle handle;

        internal IntPtr Block
        {
            get
            {
                if (block == IntPtr.Zero)
                {
                    handle = GCHandle.Alloc(this);
                    block = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.WriteIntPtr(block, GCHandle.ToIntPtr(handle));
                }
                return block;
            }
        }

        internal void FreeBlock()
        {
            if (block != IntPtr.Zero)
            {
                Marshal.WriteIntPtr(block, IntPtr.Zero);
                Marshal.FreeHGlobal(block);
                block = IntPtr.Zero;
                handle.Free();
            }
        }
    }
}

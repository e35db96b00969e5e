/*
 * Opaque 16-byte native layout holding one 4-byte int, marked UnsafeValueType so the runtime
 * applies buffer-overrun checks.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct tagRECT
{
	private int value;
}

/*
 * Opaque 36-byte native layout, nine times the size of the 4-byte int it declares, marked
 * UnsafeValueType.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct tm
{
	private int value;
}

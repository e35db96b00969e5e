/*
 * Opaque 24-byte native C++ class with one long; the remaining 16 bytes come from the StructLayout
 * Size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
[UnsafeValueType]
internal struct type_info
{
	private long value;
}

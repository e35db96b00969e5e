/*
 * Fixes an 8-byte native C++ class layout, the same shape as MarshalDetailB, with one long field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace msclr.interop.details;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MarshalDetailA
{
	private long value;
}

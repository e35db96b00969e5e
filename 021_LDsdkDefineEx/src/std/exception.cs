/*
 * Opaque 24-byte native C++ class: one declared long plus 16 bytes reserved by the StructLayout
 * Size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace std;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct exception
{
	private long value;
}

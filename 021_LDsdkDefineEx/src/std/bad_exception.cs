/*
 * Opaque 24-byte native C++ class whose single long fills bytes 0 to 7, with 16 bytes reserved
 * beyond it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace std;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct bad_exception
{
	private long value;
}

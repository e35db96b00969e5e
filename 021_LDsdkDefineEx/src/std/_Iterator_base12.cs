/*
 * Opaque 16-byte native C++ class whose sequential long sits at offset 0, leaving 8 bytes reserved
 * by Size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace std;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _Iterator_base12
{
	private long value;
}

/*
 * Opaque 8-byte native C++ class whose one long field fills the whole declared Size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace std;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _Container_base12
{
	private long value;
}

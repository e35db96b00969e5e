/*
 * Opaque 16-byte native C++ class declaring one long, so Size alone reserves the other 8 bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace std;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _Ref_count_base
{
	private long value;
}

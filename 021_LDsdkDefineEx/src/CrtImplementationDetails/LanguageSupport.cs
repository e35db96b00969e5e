/*
 * Reserves an opaque 8-byte native C++ class layout whose only declared long field fills all eight
 * bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace CrtImplementationDetails;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct LanguageSupport
{
	private long value;
}

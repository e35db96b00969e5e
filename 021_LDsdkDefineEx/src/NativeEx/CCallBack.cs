/*
 * Fixes a 16-byte native C++ class layout whose declared long covers only the first 8 bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace NativeEx;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CCallBack
{
	private long value;
}

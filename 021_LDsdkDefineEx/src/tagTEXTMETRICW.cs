/*
 * Opaque 60-byte native layout, 4 bytes larger than tagTEXTMETRICA, that declares one int field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;

[StructLayout(LayoutKind.Sequential,Size=60)]
[UnsafeValueType]
[NativeCppClass]
internal struct tagTEXTMETRICW
{
	private int value;
}

/*
 * Extends LDUnKnownAdapter with a public raw IRecord pointer, which LDFastMessageAdapter inherits.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace LDsdkDefineEx;

public partial class LDRecordAdapter : LDUnKnownAdapter
{
	public unsafe IRecord* Record;
}

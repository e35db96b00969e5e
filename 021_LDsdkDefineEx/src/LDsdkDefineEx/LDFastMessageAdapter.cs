/*
 * Extends the record adapter, which already exposes a public Record pointer, with a public raw
 * IFastMessage pointer.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace LDsdkDefineEx;

public partial class LDFastMessageAdapter : LDRecordAdapter
{
	public unsafe IFastMessage* FastMessage;
}

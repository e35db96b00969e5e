using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace LDsdkDefineEx;

/// <summary>
/// The byte base keeps each code one byte wide.
/// </summary>
public enum ELDDATATYPE : byte
{
	LD_DATATYPE_STRING = 0x53,
	LD_DATATYPE_BIGDECIMAL = 0x42,
	LD_DATATYPE_CHAR = 0x43,
	LD_DATATYPE_INT = 0x49,
	LD_DATATYPE_LONG = 0x4C,
	LD_DATATYPE_DOUBLE = 0x44,
	LD_DATATYPE_BINARY = 0x52
}

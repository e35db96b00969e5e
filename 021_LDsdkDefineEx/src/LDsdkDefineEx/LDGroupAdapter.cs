/*
 * Extends LDUnKnownAdapter with one public raw pointer field of type IGroup, usable only from
 * unsafe code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace LDsdkDefineEx
{
	public partial class LDGroupAdapter : LDUnKnownAdapter
	{
		public unsafe IGroup* ld;
	}
}

/*
 * Lists connection states as uint codes; the nonzero codes are separate bits: 1, 2 and 4.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
namespace LDsdkDefineEx;

public enum ConnectionStatus : uint
{
	Disconnected = 0u,
	Connected = 1u,
	Registered = 2u,
	IsClosing = 4u
}

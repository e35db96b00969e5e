/*
 * Callback signature with no parameters and no return value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
using NativeEx;
namespace LDsdkDefineEx;

public delegate void RspOnConnect();

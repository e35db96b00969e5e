/*
 * Callback signature that passes a single int hSend and returns nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
using NativeEx;
namespace LDsdkDefineEx;

public delegate void RspOnSent(int hSend);

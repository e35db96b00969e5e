/*
 * Callback signature that takes one message string and returns nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
using NativeEx;
namespace LDsdkDefineEx;

public delegate void RspOnClose(string msg);

/*
 * Callback signature that passes an int hSend, a fast message adapter and an int result.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
using NativeEx;
namespace LDsdkDefineEx;

public delegate void RspOnReceivedEx(int hSend, LDFastMessageAdapter lpFastMsg, int result);

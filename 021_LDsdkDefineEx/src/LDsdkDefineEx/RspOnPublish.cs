/*
 * Callback signature that passes a topic name string and a fast message adapter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;
using NativeEx;
namespace LDsdkDefineEx;

public delegate void RspOnPublish(string strTopicName, LDFastMessageAdapter lpFastMsg);

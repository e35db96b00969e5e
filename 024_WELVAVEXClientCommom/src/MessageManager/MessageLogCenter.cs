// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class MessageLogCenter
    {
        public static global::WELVAVEX.Client.MessageManager.MessageLogCenter Instance { get; set; }
        public void AddErrorMessage(string arg0, int arg1, int arg2, object arg3) { }
        public void AddErrorMessage(object arg0) { }
        public void AddErrorMessage(string centerInfo, int arg1, int arg2, object arg3, object arg4, bool arg5) { }
        public void AddErrorMessage(object arg0, int arg1, int arg2) { }
        public void AddErrorMessage(string errorInfo, object arg1) { }
        public void AddErrorMessage(string errInfo, int arg1, int arg2, object arg3, object arg4) { }
        public static string FormatErrorText(string arg0, int arg1, int arg2, object arg3, object arg4, bool arg5) { return default; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.LogHelper
{
    public partial class Logger
    {
        public static void Debug(object arg0) { }
        public static void Error(string arg0) { }
        public static void Info(object info) { }
        public static void Warn(string arg0) { }
    }
}

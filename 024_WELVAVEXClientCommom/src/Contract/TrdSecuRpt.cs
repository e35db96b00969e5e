// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class TrdSecuRpt
    {
        public static dynamic GetFunctdsecuL_2_111Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack) { return default; }
        public static dynamic GetFunctdsecuL_2_112Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack) { return default; }
        public static dynamic GetFunctdsecuL_5_122Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack) { return default; }
        public static dynamic GetFunctdsecuL_5_123Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack) { return default; }
        public static void GetFunctdsecuL_5_52Models(object arg1, global::LDsdkDefineEx.LDFastMessageAdapter arg2) { }
    }
}

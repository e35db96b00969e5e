// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Service
{
    public partial class ValidCode
    {
        public ValidCode(int arg0, object aZ_Medium_Number) { }
        public static dynamic CodeType { get; set; }
        public dynamic CreateCheckCodeImage(out string code) { code = default; return default; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDC.Ins
{
    public partial class ExchGroupDatas
    {
        public static dynamic FindAll(global::System.Func<object, object> arg0) { return default; }
    }
}

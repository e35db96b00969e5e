// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class TrdFutuRpt
    {
        public static dynamic GetFunctdfutuL_5_122Models(object arg0, global::LDsdkDefineEx.LDFastMessageAdapter packer) { return default; }
    }
}

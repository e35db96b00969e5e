// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    public partial class TrdFutuAppr
    {
        public static dynamic GetFunctdfutuL_3_1Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { return default; }
    }
}

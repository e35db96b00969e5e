// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class SecuQuotServer
    {
        public static dynamic GetFuncpubL_16_16Models(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { return default; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class BaseFutuData
    {
        public static dynamic GetFuncpubL_13_161Models(global::WELVAVEX.Client.Commom.Interface.ReqFuncpubL_13_161DTO req, global::LDsdkDefineEx.LDFastMessageAdapter taskadapter) { return default; }
    }
}

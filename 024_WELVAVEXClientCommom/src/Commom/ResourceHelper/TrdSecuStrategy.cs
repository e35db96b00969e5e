using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class TrdSecuStrategy
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.ResourceHelper.FunctdsecuL_11_101Model> GetFunctdsecuL_11_101Models(global::WELVAVEX.Client.Commom.ResourceHelper.ReqFunctdsecuL_11_101DTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.ResourceHelper.FunctdsecuL_11_101Model>(unpacker);
        }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ClearSecuSett
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncclsecuL_3_204Model> GetFuncclsecuL_3_204Models(global::WELVAVEX.Client.DataCenter.Model.ReqFuncclsecuL_3_204DTO req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage) { return default; }
        public static dynamic GetFuncclsecuL_3_4Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage) { return default; }
    }
}

/*
 * Parses a reply into FuncrksecuL_4_7Model rows through MessageMapping.Parse; the model comes from
 * the DataCenter.Model namespace, and the req argument is not read.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class RiskSecuRisk
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncrksecuL_4_7Model> GetFuncrksecuL_4_7Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncrksecuL_4_7Model>(unpacker);
        }
    }
}

/*
 * Parses a reply into FuncpubL_18_303Model rows with a margin_ratio by passing the unpacker to
 * MessageMapping.Parse; the ReqBaseDTO argument is not read.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class FeeFutuClient
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Model.FuncpubL_18_303Model> GetFuncpubL_18_303Models(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Model.FuncpubL_18_303Model>(unpacker);
        }
    }
}

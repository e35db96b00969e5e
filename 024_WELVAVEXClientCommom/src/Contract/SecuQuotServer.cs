/*
 * Parses the reply held in the adapter into FuncpubL_16_16Model rows through
 * MessageMapping.Parse<T>; the request must be a ReqBaseDTO, though the parse reads only the
 * adapter.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class SecuQuotServer
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_16_16Model> GetFuncpubL_16_16Models(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_16_16Model>(unpacker);
        }
    }
}

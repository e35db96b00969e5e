/*
 * Parses two replies into typed lists: each method hands the adapter to MessageMapping.Parse<T>
 * and returns its list, and both take the request as ReqBaseDTO.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class TrdSecuStrategy
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_11_11Model> GetFunctdsecuL_11_11Models(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_11_11Model>(unpacker);
        }
        /// <summary>
        /// The 11_101 model is taken from Commom.ResourceHelper, not Contract, so its full name
        /// must track where that type lives.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.ResourceHelper.FunctdsecuL_11_101Model> GetFunctdsecuL_11_101Models(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.ResourceHelper.FunctdsecuL_11_101Model>(unpacker);
        }
    }
}

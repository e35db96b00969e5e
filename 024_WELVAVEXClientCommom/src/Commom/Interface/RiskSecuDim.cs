/*
 * Turns a server reply into typed rows: each method hands the unpacker to MessageMapping.Parse for
 * its own model type and returns the list that call builds.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class RiskSecuDim
    {
        /// <summary>
        /// The req argument is not read; only the unpacker decides which rows come back.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncrksecuL_3_1Model> GetFuncrksecuL_3_1Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncrksecuL_3_1Model>(unpacker);
        }
        /// <summary>
        /// Same as above, for the 3_2 model; req is ignored.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncrksecuL_3_2Model> GetFuncrksecuL_3_2Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncrksecuL_3_2Model>(unpacker);
        }
    }
}

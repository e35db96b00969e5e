/*
 * Static helpers that each turn a reply adapter's rows into a list of one model type through
 * MessageMapping.Parse; none of them reads its req argument.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class TrdSecuT0
    {
        /// <summary>
        /// Returns the FunctdsecuL_6_122Model list that Parse builds from unpacker; req is passed
        /// in but unused.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.SetParamDlg.FunctdsecuL_6_122Model> GetFunctdsecuL_6_122Models(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.SetParamDlg.FunctdsecuL_6_122Model>(unpacker);
        }
        /// <summary>
        /// Same pattern, with req typed as object and the FunctdsecuL_6_1Model type.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.SetParamDlg.FunctdsecuL_6_1Model> GetFunctdsecuL_6_1Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.SetParamDlg.FunctdsecuL_6_1Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_6_201Model> GetFunctdsecuL_6_201Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_6_201Model>(unpack);
        }
    }
}

/*
 * Gathers seven static parsers, each turning an LDFastMessageAdapter that already holds an
 * unpacked reply into a list of one model by calling MessageMapping.Parse<T>. The methods share no
 * state and do not call one another. The request argument does not reach Parse, so the adapter
 * alone decides the rows.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class TrdSecuTrd
    {
        /// <summary>
        /// Parses into FunctdsecuL_4_101Model, which is not the same model as
        /// FunctdsecuL_4_102Model below; that one comes from a different namespace.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_4_101Model> GetFunctdsecuL_4_101Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_4_101Model>(unpack);
        }
        /// <summary>
        /// The 4_102 and 4_11 models come from Commom.Interface, 4_130 comes from
        /// DataCenter.EventArgs, and the rest come from Contract.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FunctdsecuL_4_102Model> GetFunctdsecuL_4_102Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FunctdsecuL_4_102Model>(unpack);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FunctdsecuL_4_11Model> GetFunctdsecuL_4_11Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FunctdsecuL_4_11Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.EventArgs.FunctdsecuL_4_130Model> GetFunctdsecuL_4_130Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.EventArgs.FunctdsecuL_4_130Model>(unpacker);
        }
        /// <summary>
        /// The 4_138 and 4_16 parsers follow the same one-line pattern; adding a parser means
        /// copying one with a new type argument.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_4_138Model> GetFunctdsecuL_4_138Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_4_138Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_4_16Model> GetFunctdsecuL_4_16Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_4_16Model>(unpacker);
        }
        /// <summary>
        /// Only this parser types its request, as TradingInfo.ReqFunctdsecuL_4_44DTO, so callers
        /// must pass that DTO or null; the adapter alone still decides the rows.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_4_44Model> GetFunctdsecuL_4_44Models(global::WELVAVEX.Client.TradingInfo.ReqFunctdsecuL_4_44DTO reqobj, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_4_44Model>(unpacker);
        }
    }
}

/*
 * Turns unpacked replies into typed lists for three reply models. Each method passes its
 * LDFastMessageAdapter to MessageMapping.Parse<T> with the model it names and returns that list
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class TrdSecuAcco
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_2_37Model> GetFunctdsecuL_2_37Models(object reqReList, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_2_37Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.BondModel.FunctdsecuL_2_43Model> GetFunctdsecuL_2_43Models(object reqGetTrdInfoList, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.BondModel.FunctdsecuL_2_43Model>(unpacker);
        }
        /// <summary>
        /// Only this method types its request, as ReqFunctdsecuL_2_7DTO, so callers must hold that
        /// DTO; the argument still takes no part in the parse, which reads aMessage alone.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FunctdsecuL_2_7Model> GetFunctdsecuL_2_7Models(global::WELVAVEX.Client.DataCenter.Model.ReqFunctdsecuL_2_7DTO req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FunctdsecuL_2_7Model>(aMessage);
        }
    }
}

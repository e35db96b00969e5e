/*
 * Parses reply adapters into lists of four models, one method per model, all delegating to
 * MessageMapping.Parse<T>. The models come from three namespaces, BondModel, Contract and
 * ContractCode, so each name is written in full to pick the right type.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class TrdSecuAppr
    {
        /// <summary>
        /// Takes its request as ReqBaseDTO, unlike its siblings' object, so only request DTOs can
        /// be passed here.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.BondModel.FunctdsecuL_3_1Model> GetFunctdsecuL_3_1Models(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.BondModel.FunctdsecuL_3_1Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_3_6Model> GetFunctdsecuL_3_6Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_3_6Model>(unpacker);
        }
        /// <summary>
        /// The 3_70 model is the one taken from ContractCode; a type of the same name in another
        /// namespace would not be picked up.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.ContractCode.FunctdsecuL_3_70Model> GetFunctdsecuL_3_70Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.ContractCode.FunctdsecuL_3_70Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_3_8Model> GetFunctdsecuL_3_8Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_3_8Model>(unpacker);
        }
    }
}

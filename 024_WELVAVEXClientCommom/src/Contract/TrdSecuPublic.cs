/*
 * Supplies four static parsers that turn an LDFastMessageAdapter holding a reply into a list of
 * the named model through MessageMapping.Parse<T>. These methods keep no state of their own and do
 * not call one another.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class TrdSecuPublic
    {
        /// <summary>
        /// The 1_11 model is taken from DataCenter.Data.Basket, while the other three come from
        /// Contract.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Basket.FunctdsecuL_1_11Model> GetFunctdsecuL_1_11Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Data.Basket.FunctdsecuL_1_11Model>(unpack);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_1_14Model> GetFunctdsecuL_1_14Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_1_14Model>(unpacker);
        }
        /// <summary>
        /// Each call parses whatever the adapter holds at that moment, so pass the adapter of the
        /// reply that matches this model.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_1_21Model> GetFunctdsecuL_1_21Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_1_21Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_1_24Model> GetFunctdsecuL_1_24Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_1_24Model>(unpacker);
        }
    }
}

/*
 * Holds eight static parsers for FuncpubL_19 models. Each passes an LDFastMessageAdapter to
 * MessageMapping.Parse<T> and returns the resulting list of the model it names. They keep no state
 * and are independent of one another, so a caller needs only the adapter already filled with the
 * reply, and must choose the method whose model fits that reply.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class UserClient
    {
        /// <summary>
        /// req is typed object and does not reach Parse, so only the unpacker's content shapes the
        /// returned rows.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_304Model> GetFuncpubL_19_304Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_19_304Model>(unpacker);
        }
        /// <summary>
        /// Each of these parsers differs from its neighbors only in the model type given to Parse.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_404Model> GetFuncpubL_19_404Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_19_404Model>(unpacker);
        }
        /// <summary>
        /// The 19_408 model is the one taken from Commom.Interface.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncpubL_19_408Model> GetFuncpubL_19_408Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncpubL_19_408Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_412Model> GetFuncpubL_19_412Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_19_412Model>(unpacker);
        }
        /// <summary>
        /// The 19_419 model comes from Commom.Extensions; the remaining models here are in
        /// Contract.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Extensions.FuncpubL_19_419Model> GetFuncpubL_19_419Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Extensions.FuncpubL_19_419Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_424Model> GetFuncpubL_19_424Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_19_424Model>(unpacker);
        }
        /// <summary>
        /// The 19_68 and 19_72 parsers follow 19_424 because the methods are in text order, not
        /// numeric order, so search by the full number.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_68Model> GetFuncpubL_19_68Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_19_68Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_72Model> GetFuncpubL_19_72Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_19_72Model>(unpacker);
        }
    }
}

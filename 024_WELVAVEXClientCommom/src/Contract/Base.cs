/*
 * Static helpers that turn a reply message into typed rows for several pub functions, each handing
 * its model type to MessageMapping.Parse. The request argument is never read; only the message
 * counts. So a null reply, a reply without a body, or one whose error number is non-zero gives an
 * empty list, and a reply with no result-set group gives exactly one row.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class Base
    {
        /// <summary>
        /// Untyped static slot: members used on it bind only at run time, so a misspelt member
        /// fails then, not at compile time.
        /// </summary>
        public static dynamic OrderSideType { get; set; }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Connection.FuncpubL_3_18Model> GetFuncpubL_3_18Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Connection.FuncpubL_3_18Model>(unpacker);
        }
        /// <summary>
        /// Unlike its neighbours, the first parameter is typed ReqBaseDTO rather than object, yet
        /// it is still unused.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Connection.FuncpubL_3_303Model> GetFuncpubL_3_303Models(global::WELVAVEX.Client.Contract.ReqBaseDTO arg0, global::LDsdkDefineEx.LDFastMessageAdapter msgReceive)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Connection.FuncpubL_3_303Model>(msgReceive);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model> GetFuncpubL_3_305Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_306Model> GetFuncpubL_3_306Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_306Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_309Model> GetFuncpubL_3_309Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_309Model>(unpacker);
        }
    }
}

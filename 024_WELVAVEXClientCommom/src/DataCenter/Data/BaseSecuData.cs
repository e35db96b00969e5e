/*
 * Static helpers that turn a server reply, read through an LDFastMessageAdapter, into typed model
 * lists by handing the adapter to MessageMapping.Parse with a model type. The four methods differ
 * only in that model type and in the declared type of the request argument. Each returns whatever
 * list Parse builds.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class BaseSecuData
    {
        /// <summary>
        /// To support another reply type, follow the same pattern: a static method returning a List
        /// of the model that calls Parse with that model type on the adapter.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.Dialogs.FuncpubL_1_35Model> GetFuncpubL_1_35Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.TradingInfo.Dialogs.FuncpubL_1_35Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.ResourceHelper.FuncpubL_1_74Model> GetFuncpubL_1_74Models(global::WELVAVEX.Client.Commom.ResourceHelper.ReqFuncpubL_1_74DTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.ResourceHelper.FuncpubL_1_74Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.FuncpubL_1_77Model> GetFuncpubL_1_77Models(global::WELVAVEX.Client.Commom.ResourceHelper.ReqFuncpubL_1_77DTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Data.FuncpubL_1_77Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_1_84Model> GetFuncpubL_1_84Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpubL_1_84Model>(unpacker);
        }
    }
}

/*
 * Reads the rows of a pubL.13.161 reply from a message adapter into a list of FuncpubL_13_161Model
 * objects.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class BaseFutuData
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncpubL_13_161Model> GetFuncpubL_13_161Models(global::WELVAVEX.Client.Commom.Interface.ReqFuncpubL_13_161DTO req, global::LDsdkDefineEx.LDFastMessageAdapter taskadapter)
        {
            // The rows come from taskadapter alone, so the caller must pass the adapter that holds
            // this request's reply.
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncpubL_13_161Model>(taskadapter);
        }
    }
}

/*
 * Static helpers that each turn a reply held in an LDFastMessageAdapter into a typed list of
 * models. Both hand the work to MessageMapping.Parse, which decides how the rows are read.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class BaseClient
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.MessageManager.FuncpubL_17_126Model> GetFuncpubL_17_126Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Parses the reply as FuncpubL_17_126Model rows.
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.MessageManager.FuncpubL_17_126Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncpubL_17_8Model> GetFuncpubL_17_8Models(object reqSerTime, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Parses the reply as FuncpubL_17_8Model rows.
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncpubL_17_8Model>(unpacker);
        }
    }
}

/*
 * Static helpers that each turn a reply message from the trading server into a typed list of rows.
 * There is one helper per reply function, and each hands the message to
 * Connection.MessageMapping.Parse with that function's row model. They share no state and may be
 * called in any order. The result depends on the message passed, so the caller must pass the reply
 * that belongs to the function named.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ProductSecuPosi
    {
        /// <summary>
        /// Rows of the 3_22 reply, typed as the DataCenter.Model row.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_22Model> GetFuncpdsecuL_3_22Models(global::WELVAVEX.Client.DataCenter.Model.ReqFuncpdsecuL_3_22DTO req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage)
        {
            // The type argument decides which row model Parse fills; changing it changes what
            // every caller of this helper receives.
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_22Model>(aMessage);
        }
        /// <summary>
        /// The 3_37 rows use the row model in this Contract namespace, not DataCenter.Model.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpdsecuL_3_37Model> GetFuncpdsecuL_3_37Models(object reqReList, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncpdsecuL_3_37Model>(unpacker);
        }
        /// <summary>
        /// The 3_39 rows use the model from DataCenter.BondModel, unlike their neighbours, so
        /// callers get that type.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.BondModel.FuncpdsecuL_3_39Model> GetFuncpdsecuL_3_39Models(object reqGetMagInfoList, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.BondModel.FuncpdsecuL_3_39Model>(unpacker);
        }
        /// <summary>
        /// The 3_647, 3_648 and 3_649 helpers follow the same pattern, each with its own
        /// DataCenter.Model row type.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_647Model> GetFuncpdsecuL_3_647Models(global::WELVAVEX.Client.DataCenter.Model.ReqFuncpdsecuL_3_647DTO req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_647Model>(aMessage);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_648Model> GetFuncpdsecuL_3_648Models(global::WELVAVEX.Client.DataCenter.Model.ReqFuncpdsecuL_3_648DTO req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_648Model>(aMessage);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_649Model> GetFuncpdsecuL_3_649Models(global::WELVAVEX.Client.DataCenter.Model.ReqFuncpdsecuL_3_649DTO req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncpdsecuL_3_649Model>(aMessage);
        }
    }
}

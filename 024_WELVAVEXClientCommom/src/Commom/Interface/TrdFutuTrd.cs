/*
 * Turns futures trade replies into typed rows through MessageMapping.Parse: one method for the
 * 4_102 reply, one for 4_11, whose model comes from the EventArgs.Arguments namespace.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class TrdFutuTrd
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FunctdfutuL_4_102Model> GetFunctdfutuL_4_102Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FunctdfutuL_4_102Model>(unpack);
        }
        /// <summary>
        /// Takes a typed ReqFunctdfutuL_4_11DTO but, like the other method, reads only the adapter
        /// when it builds the rows.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.Arguments.FunctdfutuL_4_11Model> GetFunctdfutuL_4_11Models(global::WELVAVEX.Client.Contract.ReqFunctdfutuL_4_11DTO req, global::LDsdkDefineEx.LDFastMessageAdapter rsldFstAdapter)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.EventArgs.Arguments.FunctdfutuL_4_11Model>(rsldFstAdapter);
        }
    }
}

/*
 * A static helper that turns the packer's fast message into a list of FunctdfutuL_5_122Model rows;
 * the generic argument tells MessageMapping.Parse which row type to build.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class TrdFutuRpt
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.FunctdfutuL_5_122Model> GetFunctdfutuL_5_122Models(object arg0, global::LDsdkDefineEx.LDFastMessageAdapter packer)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.EventArgs.FunctdfutuL_5_122Model>(packer);
        }
    }
}

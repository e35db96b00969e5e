/*
 * Parses reply adapters into lists of five models through MessageMapping.Parse<T>. The first four
 * name their models unqualified, resolved from the enclosing WELVAVEX.Client.Contract namespace,
 * while the last spells its model out in full.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class TrdSecuRpt
    {
        public static List<FunctdsecuL_2_111Model> GetFunctdsecuL_2_111Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<FunctdsecuL_2_111Model>(unpack);
        }

        public static List<FunctdsecuL_2_112Model> GetFunctdsecuL_2_112Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<FunctdsecuL_2_112Model>(unpack);
        }

        /// <summary>
        /// The 5_122 and 5_123 parsers sit beside the 2_111 and 2_112 ones; each differs from the
        /// others only in its type argument.
        /// </summary>
        public static List<FunctdsecuL_5_122Model> GetFunctdsecuL_5_122Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<FunctdsecuL_5_122Model>(unpack);
        }

        public static List<FunctdsecuL_5_123Model> GetFunctdsecuL_5_123Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<FunctdsecuL_5_123Model>(unpack);
        }

        /// <summary>
        /// Here the request is named arg1 and the adapter arg2; as in the other methods, only the
        /// adapter reaches Parse.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FunctdsecuL_5_52Model> GetFunctdsecuL_5_52Models(object arg1, global::LDsdkDefineEx.LDFastMessageAdapter arg2)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FunctdsecuL_5_52Model>(arg2);
        }
    }
}

/*
 * Turns replies held in an LDFastMessageAdapter into typed lists. Each static method pairs one
 * reply model with the shared MessageMapping.Parse<T>, passes it the adapter and returns the list
 * Parse builds for that model. The first argument, the request, is not passed to Parse, so the
 * rows depend only on the adapter's content. A caller therefore needs the reply already unpacked
 * into the adapter, and must pick the method whose model matches the function that produced that
 * reply.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class RptAsset
    {
        /// <summary>
        /// Parses the adapter into FuncrptL_4_106Model rows; req is typed object, so any request
        /// instance compiles here.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncrptL_4_106Model> GetFuncrptL_4_106Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncrptL_4_106Model>(unpack);
        }
        /// <summary>
        /// The 4_116 model lives in Commom.EventArgs, not Contract; moving that type means updating
        /// this fully qualified name.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.FuncrptL_4_116Model> GetFuncrptL_4_116Models(object reqTradeDate, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.EventArgs.FuncrptL_4_116Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncrptL_4_1Model> GetFuncrptL_4_1Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncrptL_4_1Model>(unpack);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncrptL_4_2Model> GetFuncrptL_4_2Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncrptL_4_2Model>(unpack);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.FuncrptL_4_32Model> GetFuncrptL_4_32Models(object reqAccseetDate, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.EventArgs.FuncrptL_4_32Model>(unpacker);
        }
        /// <summary>
        /// The 4_33, 4_38 and 4_44 models come from Commom.Interface; only the type argument
        /// differs between these methods, so a new reply model needs just another copy with its own
        /// T.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncrptL_4_33Model> GetFuncrptL_4_33Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncrptL_4_33Model>(unpack);
        }
        /// <summary>
        /// The 4_36 model also comes from Commom.EventArgs; the position-date parameter is only
        /// carried and never reaches Parse.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.FuncrptL_4_36Model> GetFuncrptL_4_36Models(object reqPosiDate, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.EventArgs.FuncrptL_4_36Model>(unpacker);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncrptL_4_38Model> GetFuncrptL_4_38Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncrptL_4_38Model>(unpack);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.FuncrptL_4_44Model> GetFuncrptL_4_44Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Commom.Interface.FuncrptL_4_44Model>(unpack);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncrptL_4_46Model> GetFuncrptL_4_46Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncrptL_4_46Model>(unpack);
        }
        /// <summary>
        /// Parses into FuncrptL_4_4Model, a different model from FuncrptL_4_44Model above despite
        /// the similar name, so pick the method by its full number.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncrptL_4_4Model> GetFuncrptL_4_4Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncrptL_4_4Model>(unpack);
        }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncrptL_4_5Model> GetFuncrptL_4_5Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.Contract.FuncrptL_4_5Model>(unpack);
        }
    }
}

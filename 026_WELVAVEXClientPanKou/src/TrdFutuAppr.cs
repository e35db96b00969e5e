using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>The futures desk's replies as rows (MessageMapping.Parse, as TrdSecuAppr reads the securities desk's).</summary>
    public partial class TrdFutuAppr
    {
        /// <summary>The rows of a futures command's reply (tdfutuL.3.1): the new command's number.</summary>
        public static List<FunctdfutuL_3_1Model> GetFunctdfutuL_3_1Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<FunctdfutuL_3_1Model>(unpacker);
        }
    }

    /// <summary>A row of the trading server's reply to tdfutuL.3.1.</summary>
    public class FunctdfutuL_3_1Model
    {
        public ulong comm_id { get; set; }
    }
}

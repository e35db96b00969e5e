using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// The reply to an order (tdsecuL.4.138): the order as the server keeps it, with its number.
    /// </summary>
    public class FunctdsecuL_4_138Model
    {
        public long order_id { get; set; }
    }
}

/*
 * Two dynamic values, an exchange number and an instrument id, with no logic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class SelectedFutuMultOrderCustonQuotationArgs
    {
        public dynamic ExchangeNo { get; set; }
        public dynamic InstrumentId { get; set; }
    }
}

/*
 * Carries an exchange number and an instrument id, both dynamic and checked only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class SelectedFutuMultCommCustonQuotationArgs
    {
        public dynamic ExchangeNo { get; set; }
        public dynamic InstrumentId { get; set; }
    }
}

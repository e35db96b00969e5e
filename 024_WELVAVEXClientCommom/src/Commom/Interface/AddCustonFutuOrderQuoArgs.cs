/*
 * Groups five dynamic values (contract, exchange and instrument fields), so any assigned type
 * compiles and is checked only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class AddCustonFutuOrderQuoArgs
    {
        public dynamic Contract_code_no { get; set; }
        public dynamic ExchangeName { get; set; }
        public dynamic ExchangeNo { get; set; }
        public dynamic InstrumentId { get; set; }
        public dynamic InstrumentName { get; set; }
    }
}

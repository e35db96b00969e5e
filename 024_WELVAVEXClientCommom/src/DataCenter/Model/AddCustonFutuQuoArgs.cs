/*
 * Carries an instrument's id and name, an exchange's number and name, and Contract_code_no, all
 * dynamic and resolved only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class AddCustonFutuQuoArgs
    {
        public dynamic Contract_code_no { get; set; }
        public dynamic ExchangeName { get; set; }
        public dynamic ExchangeNo { get; set; }
        public dynamic InstrumentId { get; set; }
        public dynamic InstrumentName { get; set; }
    }
}

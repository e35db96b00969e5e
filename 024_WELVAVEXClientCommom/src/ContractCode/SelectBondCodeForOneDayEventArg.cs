/*
 * Event data with four dynamic members, an exchange's name and number and a stock's code and name,
 * bound only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class SelectBondCodeForOneDayEventArg
    {
        public dynamic Exchange_name { get; set; }
        public dynamic Exchange_no { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
    }
}

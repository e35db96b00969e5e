/*
 * Holds one order's fields for a hint as plain auto-properties: code, name, direction, price,
 * volume, precision, remark and return flag are typed, while the product, exchange, account and
 * offset fields are dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class HintOrderInfo
    {
        /// <summary>
        /// Dynamic: any runtime type fits, and comparisons or conversions on it bind only at run
        /// time, so a wrong type fails there rather than at compile time.
        /// </summary>
        public dynamic Asset_Acco_No { get; set; }
        public dynamic CombOffsetFlag { get; set; }
        public int Direction { get; set; }
        public double LimitPrice { get; set; }
        public dynamic comm_id { get; set; }
        public string ContrcCode { get; set; }
        public string ContrcName { get; set; }
        public dynamic Exch_Group_Name { get; set; }
        public dynamic Exch_Group_No { get; set; }
        public dynamic ExchangeName { get; set; }
        public dynamic ExchangeNo { get; set; }
        public double Execution_amt { get; set; }
        public dynamic Hedge_Type { get; set; }
        public int Precision { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public string Remark { get; set; }
        public bool ReturnFlag { get; set; }
        public double VolumeTotalOriginal { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    /// <summary>A reverse repo code: its security and the days the lent cash is tied up.</summary>
    public partial class ReverseRepoData
    {
        public int StockCodeNo { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public int ExchNo { get; set; }
        public double CashCaptDays { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradeBase
{
    public partial class AccountItem
    {
        public dynamic AccountInfo { get; set; }
        public dynamic AssetAccountName { get; set; }
        public double DiscountCoeffi { get; set; }
        public dynamic ExchGroupName { get; set; }
        public double FinancingLiabilities { get; set; }
        public string FreeMargin { get; set; }
        public bool IsSelect { get; set; }
        public long MarginDebt { get; set; }
        public double OrderPrice { get; set; }
        public int PdNo { get; set; }
        public string ProductName { get; set; }
        public double QtyParameter { get; set; }
        public dynamic StockPositionInfo { get; set; }
        public double WeightRatio { get; set; }
    }
}

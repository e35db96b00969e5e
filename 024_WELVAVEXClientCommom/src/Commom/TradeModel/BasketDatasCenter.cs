using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    /// <summary>The data the basket screens share: the stock code table (ContractCodeCenter's).</summary>
    public partial class BasketDatasCenter
    {
        public List<global::WELVAVEX.Client.DataCenter.StockCodeInfo> AllStockCodeInfos
        {
            get { return global::WELVAVEX.Client.DataCenter.ContractCodeCenter.StockCodeInfos; }
        }

        public static global::WELVAVEX.Client.Commom.TradeModel.BasketDatasCenter Instance { get; set; } = new BasketDatasCenter();
    }
}

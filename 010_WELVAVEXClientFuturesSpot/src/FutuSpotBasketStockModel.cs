/*
 * Plain data row for one stock in an index basket: its index position, code and exchange, last
 * price, quantity and weight figures, open and close market values, and halted, limit-up and
 * limit-down flags. It does not derive from BindableBase, so setting a property does not refresh a
 * bound view.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指篮子股票模型
    /// </summary>
    public class FutuSpotBasketStockModel
    {
        public int IndexNo { get; set; }

        public int StockCodeNo { get; set; }
        public string StockCode { get; set; }

        public int ExchangeNo { get; set; }

        public double LastPrice { get; set; }

        public double ParNum { get; set; }
        public double ComposRatio { get; set; }
        /// <summary>
        /// 开仓市值
        /// </summary>
        public double OpenMarketValue { get; set; }

        /// <summary>
        /// 平仓市值
        /// </summary>
        public double CloseMarketValue { get; set; }

        public bool IsStop { get; set; }
        public bool IsUp { get; set; }
        public bool IsDown { get; set; }
    }
}

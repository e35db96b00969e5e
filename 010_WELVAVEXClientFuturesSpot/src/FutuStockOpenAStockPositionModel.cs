/*
 * Builds one stock position row for display from a StockPositionInfoModel and keeps it current
 * from quotes. The constructor copies identity fields once and stamps InitDate from the current
 * operator. It then calls UpdateByNewPosi, which refreshes quantities, cost and an optional NAV,
 * and in turn calls UpdateByQuo to price the holding. UpdateByQuo can also be called on its own on
 * each quote tick: it reads the latest quote from QuotationDataCenter and recomputes price, change
 * ratio, market value, suspension status, floating profit and NAV share. Only properties with
 * backing fields raise PropertyChanged; the auto-properties, ProNAV included, do not.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuStockOpenAStockPositionModel: BindableBase
    {
        public int InitDate { get; set; }
        public int Product_No { get; set; }
        public string Product_Name { get; set; }
        public int StockAssetAccountNo { get; set; }
        public string StockAssetAccountName { get; set; }
        public int ExchGroupNo { get; set; }
        public string ExchGroupName { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public int StockCodeNo { get; set; }  //证券编码
        public int StockType { get; set; }
        public int ExchNo { get; set; }
        public string ExchName { get; set; }
        public double ProNAV { get; set; }

        /// <summary>
        /// These setters call SetProperty without an outer guard. Prism's BindableBase already
        /// skips the assignment and the notification when the value is equal.
        /// </summary>
        private double _HoldQty;
        public double HoldQty
        {
            get { return _HoldQty; }
            set { SetProperty(ref _HoldQty, value); }
        }

        private double _AvailableQty;
        public double AvailableQty
        {
            get { return _AvailableQty; }
            set { SetProperty(ref _AvailableQty, value); }
        }

        private double _HoldPosiMarketValue;
        public double HoldPosiMarketValue
        {
            get { return _HoldPosiMarketValue; }
            set { SetProperty(ref _HoldPosiMarketValue, value); }
        }

        private double _CostPrice;
        public double CostPrice
        {
            get { return _CostPrice; }
            set { SetProperty(ref _CostPrice, value); }
        }

        private double _CurrCostAmt;
        public double CurrCostAmt
        {
            get { return _CurrCostAmt; }
            set { SetProperty(ref _CurrCostAmt, value); }
        }

        private double _last_price;
        public double LastPrice
        {
            get { return _last_price; }
            set { SetProperty(ref _last_price, value); }
        }

        private double _HoldNAVRatio;
        public double HoldNAVRatio
        {
            get { return _HoldNAVRatio; }
            set { SetProperty(ref _HoldNAVRatio, value); }
        }

        private double _FloatPandl;
        public double FloatPandl
        {
            get { return _FloatPandl; }
            set { SetProperty(ref _FloatPandl,value); }
        }

        private double _FloatPandlRadio;
        public double FloatPandlRadio
        {
            get { return _FloatPandlRadio; }
            set { SetProperty(ref _FloatPandlRadio, value); }
        }

        private int _StopFlag;
        public int StopFlag
        {
            get { return _StopFlag; }
            set { SetProperty(ref _StopFlag, value); }
        }

        private string _StopFlagStr;
        public string StopFlagStr
        {
            get { return _StopFlagStr; }
            set { SetProperty(ref _StopFlagStr, value); }
        }

        private double _FloatPriceRadio;
        /// <summary>
        /// 相对昨收价的涨幅
        /// </summary>
        public double FloatPriceRadio
        {
            get { return _FloatPriceRadio; }
            set { SetProperty(ref _FloatPriceRadio, value); }
        }

        /// <summary>
        /// The parameterless constructor leaves every value at its default and performs no quote
        /// lookup.
        /// </summary>
        public FutuStockOpenAStockPositionModel() { }
        public FutuStockOpenAStockPositionModel(StockPositionInfoModel newPosition, double nav = 0)
        {
            // InitDate comes from the logged-in operator's info, not from the position record.
            InitDate = OperatorManager.Instance.GetOperatorInfo().InitDate;

            // The exchange name is looked up in the dictionary under the field "exch_no", using
            // the exchange number converted to text.
            ExchName = DictSubEntryConverter.GetDictByFiled("exch_no", newPosition.Exchange_no.ToString());
            ExchNo = newPosition.Exchange_no;
            Product_Name = newPosition.Product_Name;
            Product_No = newPosition.Product_No;
            StockAssetAccountName = newPosition.Asset_account_name;
            StockAssetAccountNo = newPosition.AssetAccoNo;
            StockCode = newPosition.Stock_code;
            StockCodeNo = newPosition.StockCodeNo;
            StockType = newPosition.Stock_type;
            StockName = newPosition.Stock_name;

            ExchGroupNo = newPosition.Exch_group_No;
            ExchGroupName = newPosition.Exch_group_name;

            // Running the shared update path here means a new row gets its quantities, cost and
            // quote-based figures through the same code as later refreshes.
            UpdateByNewPosi(newPosition,nav);
        }

        public void UpdateByNewPosi(StockPositionInfoModel newPosition, double nav = 0)
        {
            AvailableQty = newPosition.Order_available_qty;
            CostPrice = newPosition.Cost_price;
            // The current cost is the sum of four cost amounts. For example, 1000 + 0 + 500 + 0 =
            // 1500.
            CurrCostAmt = newPosition.Intrst_cost_amt + newPosition.Pre_Intrst_cost_amt +
                          newPosition.Current_cost_amt + newPosition.Pre_cost_amt;
            HoldQty = newPosition.Current_qty;
            // With a positive holding, the cost price is replaced by cost divided by quantity:
            // 1500 / 100 gives 15, overriding Cost_price. With zero or negative quantity, the
            // Cost_price copied from the position stays.
            if (HoldQty > 0)
            {
                CostPrice = CurrCostAmt / HoldQty;
            }

            // A nav of 0 means "not supplied" and keeps the previous ProNAV. A row built without
            // nav therefore keeps ProNAV at 0.
            if (nav != 0)
            {
                ProNAV = nav;
            }

            UpdateByQuo();
        }

        public void UpdateByQuo()
        {
            var quo = QuotationDataCenter.Instance.GetLastQuotation(StockCodeNo, ExchNo, StockCode);
            // Without a quote or its stock data, nothing below runs, and the row keeps its earlier
            // price and P&L figures.
            if (quo != null && quo.stockData != null)
            {
                // Raw prices are scaled by PriceUnit: NewPrice 123400 with PriceUnit 10000 gives
                // 12.34. Multiplying by 1.0 makes the division floating point even if the raw
                // fields are integers.
                LastPrice = quo.stockData.NewPrice*1.0/quo.stockData.PriceUnit;
                var preClose = quo.stockData.PrevClose*1.0/quo.stockData.PriceUnit;

                // A last price below 0.00001, such as 0 before the first trade, falls back to the
                // previous close.
                if (LastPrice < 0.00001)
                {
                    LastPrice = preClose;
                }
                // The change ratio is only updated when both prices are positive; otherwise it
                // keeps its old value. For example, (12.34 - 12.00) / 12.00 gives about 0.0283.
                if (preClose > 0 && LastPrice>0)
                {
                    FloatPriceRadio = (LastPrice - preClose)/preClose;
                }
                HoldPosiMarketValue = LastPrice*HoldQty;
                StopFlag = quo.stockData.StopFlag;
                StopFlagStr = quo.stockData.StopFlag == 0 ? "正常" : "停牌";

                // With 100 shares at 12.34, market value 1234 minus cost 1500 gives -266, and the
                // ratio is -266 / 1500, about -0.177. The NAV share divides the same market value
                // by ProNAV.
                FloatPandl = HoldPosiMarketValue - CurrCostAmt;
                FloatPandlRadio = FloatPandl/CurrCostAmt;
                HoldNAVRatio = HoldPosiMarketValue/ProNAV;
            }
        }
    }
}

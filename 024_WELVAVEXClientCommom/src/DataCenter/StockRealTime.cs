using System;
using LDsdkDefineEx;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The quote row of the order and command screens (their RealTimeData, shown by the quote
    /// panels): made from a market data record as the screens get it pushed, a stock's
    /// (StockLevelRealTimeData, prices as integers over PriceUnit) or a future's
    /// (FutuLevelRealTimeData, plain prices). The screens pass the code number, the name and,
    /// for a future, the contract's step price (null for a stock); the arguments after it carry
    /// nothing the row keeps.
    /// </summary>
    public partial class StockRealTime
    {
        /// <summary>
        /// The stop flag of a suspended code, as the order screens compare it (SingleOrderViewModel,
        /// SingleStrategyOrderViewModel: StopFlag == 4); the record flags a suspended stock with 1.
        /// </summary>
        private const int Stopped = 4;

        public StockRealTime(int codeNo, string name, object marketData, object stepPrice, object arg4, object arg5)
        {
            this.Fill(codeNo, marketData, stepPrice);
        }

        public StockRealTime(object contrc_code_no, object contract_name, object marketData, object stepPrice)
        {
            this.Fill(contrc_code_no, marketData, stepPrice);
        }

        public StockRealTime(int stockCodeNo, string stock_name, global::LDsdkDefineEx.StockLevelRealTimeData marketData)
        {
            this.Fill(stockCodeNo, marketData, null);
        }

        public StockRealTime(int stockCodeNo, string stockName, object stockData, object stepPrice, object arg4)
        {
            this.Fill(stockCodeNo, stockData, stepPrice);
        }

        /// <summary>No quote: every price 0 (the screens hand it on where they have no quote).</summary>
        public StockRealTime() { }

        public double AvgPrice { get; set; }
        public dynamic BeginDelistinglDate { get; set; }
        public double BuyPrice1 { get; set; }
        public double BuyPrice2 { get; set; }
        public double BuyPrice3 { get; set; }
        public double BuyPrice4 { get; set; }
        public double BuyPrice5 { get; set; }

        /// <summary>The volumes at the buy levels (the quote panels offer a clicked level's volume).</summary>
        public int BuyVolume1 { get; set; }
        public int BuyVolume2 { get; set; }
        public int BuyVolume3 { get; set; }
        public int BuyVolume4 { get; set; }
        public int BuyVolume5 { get; set; }
        public double HightestPrice { get; set; }
        public double LastPrice { get; set; }

        /// <summary>The highest price an order may take (the screens' "limit price" of a buy): the limit-up price.</summary>
        public double LimitMaxPrice { get; set; }

        /// <summary>The lowest price an order may take (the "limit price" of a sell): the limit-down price.</summary>
        public double LimitMinPrice { get; set; }
        public double LowerLimitPrice { get; set; }
        public double LowestPrice { get; set; }
        public dynamic OnPublicAgainDate { get; set; }
        public double PrevClose { get; set; }
        public double PrevSett { get; set; }

        /// <summary>The price decimals: the record's for a stock, the step price's for a future (0.2 gives 1).</summary>
        public int PriceDecimal { get; set; }
        public double SellPrice1 { get; set; }
        public double SellPrice2 { get; set; }
        public double SellPrice3 { get; set; }
        public double SellPrice4 { get; set; }
        public double SellPrice5 { get; set; }

        /// <summary>The volumes at the sell levels.</summary>
        public int SellVolume1 { get; set; }
        public int SellVolume2 { get; set; }
        public int SellVolume3 { get; set; }
        public int SellVolume4 { get; set; }
        public int SellVolume5 { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }

        /// <summary>4 when the code is suspended, else 0.</summary>
        public int StopFlag { get; set; }

        /// <summary>The volume traded today (the record's total; the order screens' market rate divides by it).</summary>
        public int TodayAmount { get; set; }
        public double UpperLimitPrice { get; set; }

        /// <summary>The volume traded today.</summary>
        public double Volumes { get; set; }

        /// <summary>
        /// GetPrice's price, or where the quote has none there the last price, or else the
        /// previous close.
        /// </summary>
        public double GetNotZeroPrice(bool isBuy, bool isSell, int buyPriceType, int sellPriceType)
        {
            double price = this.GetPrice(isBuy, isSell, buyPriceType, sellPriceType);
            if (price <= 0)
            {
                price = this.LastPrice;
            }
            if (price <= 0)
            {
                price = this.PrevClose;
            }
            return price;
        }

        /// <summary>
        /// The price of the buy price type (isBuy) or else the sell price type, as the order
        /// screens number them: 0 latest, 1 average, 2 previous close, 3 price upper limit,
        /// 4 price lower limit, 11-15 buy 1-5, 21-25 sell 1-5; any other the latest price.
        /// </summary>
        public double GetPrice(bool isBuy, bool isSell, int buyPriceType, int sellPriceType)
        {
            switch (isBuy ? buyPriceType : sellPriceType)
            {
                case 1: return this.AvgPrice;
                case 2: return this.PrevClose;
                case 3: return ContractCodeCenter.GetLimitMaxPrice(this);
                case 4: return ContractCodeCenter.GetLimitMinPrice(this);
                case 11: return this.BuyPrice1;
                case 12: return this.BuyPrice2;
                case 13: return this.BuyPrice3;
                case 14: return this.BuyPrice4;
                case 15: return this.BuyPrice5;
                case 21: return this.SellPrice1;
                case 22: return this.SellPrice2;
                case 23: return this.SellPrice3;
                case 24: return this.SellPrice4;
                case 25: return this.SellPrice5;
                default: return this.LastPrice;
            }
        }

        /// <summary>Fills the row from the record of the code (a future's with the code's step price).</summary>
        public void UpdateQuotation(object stockData, global::WELVAVEX.Client.DataCenter.Data.CodeInfo stockCode)
        {
            this.Fill(stockCode == null ? null : (object)stockCode.CodeNo, stockData, stockData is FutuLevelRealTimeData && stockCode != null ? (object)stockCode.StepPrice : null);
        }

        private void Fill(object codeNo, object marketData, object stepPrice)
        {
            this.StockCodeNo = codeNo;
            var stock = marketData as StockLevelRealTimeData;
            if (stock != null)
            {
                this.FillStock(stock);
            }
            var futures = marketData as FutuLevelRealTimeData;
            if (futures != null)
            {
                this.FillFutures(futures);
            }
            if (stepPrice != null)
            {
                this.PriceDecimal = DecimalsOf(Convert.ToDouble(stepPrice));
            }
        }

        private void FillStock(StockLevelRealTimeData data)
        {
            // A record without a price unit carries no prices: they stay 0.
            Func<int, double> price = raw => data.PriceUnit == 0 ? 0 : (double)raw / data.PriceUnit;
            this.StockCode = data.StockCode == null ? null : new string(data.StockCode).TrimEnd('\0', ' ');
            this.PriceDecimal = data.Decimal;
            this.LastPrice = price(data.NewPrice);
            this.AvgPrice = price(data.AvgPrice);
            this.PrevClose = price(data.PrevClose);
            this.HightestPrice = price(data.HighPrice);
            this.LowestPrice = price(data.LowPrice);
            this.UpperLimitPrice = this.LimitMaxPrice = price(data.UpPrice);
            this.LowerLimitPrice = this.LimitMinPrice = price(data.DownPrice);
            this.BuyPrice1 = price(data.BuyPrice1);
            this.BuyPrice2 = price(data.BuyPrice2);
            this.BuyPrice3 = price(data.BuyPrice3);
            this.BuyPrice4 = price(data.BuyPrice4);
            this.BuyPrice5 = price(data.BuyPrice5);
            this.SellPrice1 = price(data.SellPrice1);
            this.SellPrice2 = price(data.SellPrice2);
            this.SellPrice3 = price(data.SellPrice3);
            this.SellPrice4 = price(data.SellPrice4);
            this.SellPrice5 = price(data.SellPrice5);
            this.BuyVolume1 = (int)data.BuyCount1;
            this.BuyVolume2 = (int)data.BuyCount2;
            this.BuyVolume3 = (int)data.BuyCount3;
            this.BuyVolume4 = (int)data.BuyCount4;
            this.BuyVolume5 = (int)data.BuyCount5;
            this.SellVolume1 = (int)data.SellCount1;
            this.SellVolume2 = (int)data.SellCount2;
            this.SellVolume3 = (int)data.SellCount3;
            this.SellVolume4 = (int)data.SellCount4;
            this.SellVolume5 = (int)data.SellCount5;
            this.Volumes = data.Total;
            this.TodayAmount = (int)Math.Min(data.Total, int.MaxValue);
            this.StopFlag = data.StopFlag == 1 ? Stopped : 0;
        }

        private void FillFutures(FutuLevelRealTimeData data)
        {
            this.StockCode = data.InstrumentID;
            this.LastPrice = data.LastPrice;
            this.AvgPrice = data.AveragePrice;
            this.PrevSett = data.PreSettlementPrice;
            this.UpperLimitPrice = this.LimitMaxPrice = data.UpperLimitPrice;
            this.LowerLimitPrice = this.LimitMinPrice = data.LowerLimitPrice;
            this.BuyPrice1 = data.BidPrice1;
            this.BuyVolume1 = data.BidVolume1;
            this.SellPrice1 = data.AskPrice1;
            this.SellVolume1 = data.AskVolume1;
            this.Volumes = data.Volume;
            this.TodayAmount = data.Volume;
        }

        /// <summary>The decimals of a step price: 1 gives 0, 0.2 gives 1, 0.05 gives 2 (a float's noise ignored).</summary>
        private static int DecimalsOf(double step)
        {
            int decimals = 0;
            for (double scaled = Math.Abs(step); decimals < 8 && Math.Abs(scaled - Math.Round(scaled)) > 1e-6; scaled *= 10)
            {
                decimals++;
            }
            return decimals;
        }
    }
}

using System;
using LDsdkDefineEx;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// One row of a quote panel's tick list: the time, price and volume traded since the row
    /// before, and whether the price went up or down from it.
    /// </summary>
    public partial class StockQuotationItem
    {
        public StockQuotationItem(StockLevelRealTimeData marketData, StockQuotationItem previous)
            : this(marketData, previous, false)
        {
        }

        public StockQuotationItem(StockLevelRealTimeData marketData, StockQuotationItem previous, bool isBlackBackGroud)
        {
            var unit = marketData.PriceUnit > 0 ? marketData.PriceUnit : 1;
            this.Price = (double)marketData.NewPrice / unit;
            this.Decimal = marketData.Decimal;
            this.Total = marketData.Total;
            this.TimeTick = marketData.TimeTick;
            this.IsBlackBackGroud = isBlackBackGroud;
            if (previous != null)
            {
                this.Volume = this.Total >= previous.Total ? this.Total - previous.Total : 0;
                this.Direction = Math.Sign(this.Price - previous.Price);
            }
        }

        /// <summary>
        /// The quote time as the feed gives it, hhmmss (93000 is 09:30:00).
        /// </summary>
        public uint TimeTick { get; }

        public string Time
        {
            get { return string.Format("{0:00}:{1:00}:{2:00}", this.TimeTick / 10000, this.TimeTick / 100 % 100, this.TimeTick % 100); }
        }

        public double Price { get; }

        public int Decimal { get; }

        public string PriceText
        {
            get { return this.Price.ToString("F" + Math.Max(this.Decimal, 0)); }
        }

        /// <summary>
        /// The volume traded in total by this quote.
        /// </summary>
        public uint Total { get; }

        /// <summary>
        /// The volume traded since the row before (0 for the first row).
        /// </summary>
        public uint Volume { get; }

        /// <summary>
        /// 1 when the price rose from the row before, -1 when it fell, else 0.
        /// </summary>
        public int Direction { get; }

        /// <summary>
        /// Whether the panel has a dark background (its colours follow).
        /// </summary>
        public bool IsBlackBackGroud { get; }
    }
}

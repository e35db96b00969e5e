/*
 * Bindable display row for one index position. Product, futures account, exchange group, index
 * code, exchange, long/short type and net asset value are plain properties. Floating profit,
 * closed value, margin, contract unit, held market value, hedge flag, price change and long and
 * short market values notify on change. The class computes none of these, so callers must fill
 * every figure, and a bound view refreshes only for the notifying ones.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指的持仓信息
    /// </summary>
    public class FutuStockOpenIndexPosiModel : BindableBase
    {
        public int InitDate { get; set; }
        public int Product_No { get; set; }
        public string Product_Name { get; set; }
        public int FutuAssetAccountNo { get; set; }

        public string FutuAssetAccountName { get; set; }

        public int ExchGroupNo { get; set; }

        public string ExchGroupName { get; set; }

        public int IndexCodeNo { get; set; }

        public string IndexName { get; set; }

        public string IndexCode { get; set; }

        public int ExchNo { get; set; }

        public string ExchName { get; set; }

        public int LongshortType { get; set; }

        /// <summary>
        /// ProNAV and the identity fields above raise no change notification, so changing them
        /// after binding does not update a view.
        /// </summary>
        public double ProNAV { get; set; }

        private double _FloatPandl;
        public double FloatPandl
        {
            get
            {
                return _FloatPandl;
            }
            set
            {
                // Each notifying setter calls SetProperty directly, which raises PropertyChanged
                // only when the value differs.
                this.SetProperty(ref _FloatPandl, value);
            }
        }
        private double _ClosePosiMarketValue;
        public double ClosePosiMarketValue
        {
            get
            {
                return _ClosePosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _ClosePosiMarketValue, value);
            }
        }
        private double _CurrMargin;
        public double CurrMargin
        {
            get
            {
                return _CurrMargin;
            }
            set
            {
                this.SetProperty(ref _CurrMargin, value);
            }
        }
        private int _ContractUnit;
        public int ContractUnit
        {
            get
            {
                return _ContractUnit;
            }
            set
            {
                this.SetProperty(ref _ContractUnit, value);
            }
        }
        private double _HoldPosiMarketValue;
        public double HoldPosiMarketValue
        {
            get
            {
                return _HoldPosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _HoldPosiMarketValue, value);
            }
        }
        /// <summary>
        /// HedgeFlag is held as a double here, as in the futures position model, rather than as an
        /// int.
        /// </summary>
        private double _HedgeFlag;
        public double HedgeFlag
        {
            get
            {
                return _HedgeFlag;
            }
            set
            {
                this.SetProperty(ref _HedgeFlag, value);
            }
        }
        /// <summary>
        /// Open_amount is a plain property without notification.
        /// </summary>
        public double Open_amount { get; set; }

        /// <summary>
        /// Like its namesake in the futures position model, this is a number (a price difference),
        /// not a colour.
        /// </summary>
        private double _Last_Price_Color;
        public double Last_Price_Color
        {
            get
            {
                return _Last_Price_Color;
            }
            set
            {
                this.SetProperty(ref _Last_Price_Color, value);
            }
        }

        /// <summary>
        /// Long and short market values are kept apart; nothing here nets or totals them.
        /// </summary>
        private double _LongMarketValue;
        public double LongMarketValue
        {
            get
            {
                return _LongMarketValue;
            }
            set
            {
                this.SetProperty(ref _LongMarketValue, value);
            }
        }

        private double _ShortMarketValue;
        public double ShortMarketValue
        {
            get
            {
                return _ShortMarketValue;
            }
            set
            {
                this.SetProperty(ref _ShortMarketValue, value);
            }
        }


    }
}

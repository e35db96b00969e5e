/*
 * Holds one option contract's quote as a bindable row. The constructor copies fixed contract data
 * from a CodeData. UpdateQuot overwrites the market fields from a level real-time snapshot, each
 * setter raising its own change notification through SetProperty. The two selection properties
 * also raise their own events, with false for the sell side and true for the buy side, so one
 * handler can serve both.
 */
using System;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using LDsdkDefineEx;

namespace TradeBase.Option.Model
{
    public class OptionTQuotInfo : LDBindBase
    {
        private bool _isSellSelect;
        public bool IsSellSelect
        {
            get
            {
                return this._isSellSelect;
            }
            set
            {
                // The event fires on every set, whether or not the value changed. It is invoked
                // without a null check, so a handler must be subscribed before this property is
                // assigned or the call throws NullReferenceException.
                this.SetProperty(ref this._isSellSelect, value, "IsSellSelect");
                IsSellSelectedChangedHandler(this, false);
            }
        }

        private bool _isBuySelect;
        public bool IsBuySelect
        {
            get
            {
                return this._isBuySelect;
            }
            set
            {
                // Same rule as the sell side: unconditional, needs a subscriber, and passes true
                // so a shared handler can tell the two sides apart.
                this.SetProperty(ref this._isBuySelect, value, "IsBuySelect");
                IsBuySelectedChangedHandler(this, true);
            }
        }


        private string _background;
        public string Background
        {
            get
            {
                return this._background;
            }
            set
            {
                this.SetProperty(ref this._background, value, "Background");
            }
        }





        private int _contrcCodeNo;
        public int ContrcCodeNo
        {
            get
            {
                return this._contrcCodeNo;
            }
            set
            {
                this.SetProperty(ref this._contrcCodeNo, value, "ContrcCodeNo");
            }
        }
        private int _exchNo;
        public int ExchNo
        {
            get
            {
                return this._exchNo;
            }
            set
            {
                this.SetProperty(ref this._exchNo, value, "ExchNo");
            }
        }
        private string _contrcCode;
        public string ContrcCode
        {
            get
            {
                return this._contrcCode;
            }
            set
            {
                this.SetProperty(ref this._contrcCode, value, "ContrcCode");
            }
        }
        private string _contrcName;
        public string ContrcName
        {
            get
            {
                return this._contrcName;
            }
            set
            {
                this.SetProperty(ref this._contrcName, value, "ContrcName");
            }
        }
        private int _contrcUnit;
        public int ContrcUnit
        {
            get
            {
                return this._contrcUnit;
            }
            set
            {
                this.SetProperty(ref this._contrcUnit, value, "ContrcUnit");
            }
        }
        private double _timeValue;
        public double TimeValue
        {
            get
            {
                return this._timeValue;
            }
            set
            {
                this.SetProperty(ref this._timeValue, value, "TimeValue");
            }
        }
        private double _strikeAmount;
        public double StrikeAmount
        {
            get
            {
                return this._strikeAmount;
            }
            set
            {
                this.SetProperty(ref this._strikeAmount, value, "StrikeAmount");
            }
        }
        private double _strikeQty;
        public double StrikeQty
        {
            get
            {
                return this._strikeQty;
            }
            set
            {
                this.SetProperty(ref this._strikeQty, value, "StrikeQty");
            }
        }
        private double _posiQty;
        public double PosiQty
        {
            get
            {
                return this._posiQty;
            }
            set
            {
                this.SetProperty(ref this._posiQty, value, "PosiQty");
            }
        }
        private double _sell1Qty;
        public double Sell1Qty
        {
            get
            {
                return this._sell1Qty;
            }
            set
            {
                this.SetProperty(ref this._sell1Qty, value, "Sell1Qty");
            }
        }
        private double _sell1Price;
        public double Sell1Price
        {
            get
            {
                return this._sell1Price;
            }
            set
            {
                this.SetProperty(ref this._sell1Price, value, "Sell1Price");
            }
        }
        private double _buy1Qty;
        public double Buy1Qty
        {
            get
            {
                return this._buy1Qty;
            }
            set
            {
                this.SetProperty(ref this._buy1Qty, value, "Buy1Qty");
            }
        }
        private double _buy1Price;
        public double Buy1Price
        {
            get
            {
                return this._buy1Price;
            }
            set
            {
                this.SetProperty(ref this._buy1Price, value, "Buy1Price");
            }
        }
        private double _increaseRatio;
        public double IncreaseRatio
        {
            get
            {
                return this._increaseRatio;
            }
            set
            {
                this.SetProperty(ref this._increaseRatio, value, "IncreaseRatio");
            }
        }
        private string _increaseRatioStr;
        public string IncreaseRatioStr
        {
            get
            {
                return this._increaseRatioStr;
            }
            set
            {
                this.SetProperty(ref this._increaseRatioStr, value, "IncreaseRatioStr");
            }
        }
        private double _increase;
        public double Increase
        {
            get
            {
                return this._increase;
            }
            set
            {
                this.SetProperty(ref this._increase, value, "Increase");
            }
        }
        private double _lastPrice;
        public double LastPrice
        {
            get
            {
                return this._lastPrice;
            }
            set
            {
                this.SetProperty(ref this._lastPrice, value, "LastPrice");
            }
        }

        /// <summary>
        /// The bool argument tells the side apart: false from IsSellSelect, true from IsBuySelect.
        /// </summary>
        public event EventHandler<bool> IsSellSelectedChangedHandler;
        public event EventHandler<bool> IsBuySelectedChangedHandler;

        /// <summary>
        /// Only the five contract fields are filled here; all quote numbers stay at zero until the
        /// first UpdateQuot. A null baseInfo or CodeInfo throws.
        /// </summary>
        public OptionTQuotInfo(CodeData baseInfo)
        {
            this.ContrcCodeNo = baseInfo.CodeInfo.CodeNo;
            this.ExchNo = baseInfo.CodeInfo.ExchangeNo;
            this.ContrcCode = baseInfo.CodeInfo.Code;
            this.ContrcName = baseInfo.CodeInfo.Name;
            this.ContrcUnit = baseInfo.CodeInfo.MinUnit;
        }

        /// <summary>
        /// Each assignment raises its own notification, so bound views may see a mix of new and old
        /// fields until the method finishes.
        /// </summary>
        public void UpdateQuot(FutuLevelRealTimeData quot)
        {
            // The Buy1 pair is filled from the ask level and the Sell1 pair from the bid level.
            this.Buy1Price = quot.AskPrice1;
            this.Buy1Qty = quot.AskVolume1;
            this.Sell1Price = quot.BidPrice1;
            this.Sell1Qty = quot.BidVolume1;
            this.StrikeQty = quot.Volume;
            // Traded amount is volume times average price; for example, 200 at 0.5 gives 100.
            this.StrikeAmount = quot.Volume * quot.AveragePrice;
            // PosiQty takes the snapshot's open interest, not any account holding.
            this.PosiQty = quot.OpenInterest;
            // Change is measured against the previous settlement price; a last price of 0.55
            // against 0.50 gives 0.05.
            this.Increase = (quot.LastPrice - quot.PreSettlementPrice);
            // Continuing the example, 0.05 / 0.50 gives 0.1. A zero settlement price gives
            // infinity or NaN in double arithmetic rather than an exception.
            this.IncreaseRatio = (quot.LastPrice - quot.PreSettlementPrice) / quot.PreSettlementPrice;
            // Reads IncreaseRatio after it is assigned, so it must stay below that line; 0.1
            // becomes "10.00%".
            this.IncreaseRatioStr = string.Format("{0:N2}%", this.IncreaseRatio * 100);
            this.LastPrice = quot.LastPrice;
        }
    }
}

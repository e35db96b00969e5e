/*
 * Extends the futures command record with per-row state for an account list. It adds a selection
 * flag that raises OnIsSelectedChanged, a cancel order quantity, and StrTemp, a text summary
 * rebuilt from each incoming model. StrTemp is set both when the object is built from a model and
 * on each Update, so it stays in step with the base data.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Util;
using WELVAVEX.Client.TradingInfo;
using System;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 指令账户数据类
    /// </summary>
    public class FutuCommandAccuntInfo : FutuCommandInfo
    {
        /// <summary>
        /// 事件，选择改变
        /// </summary>
        public event Action<bool> OnIsSelectedChanged;
        /// <summary>
        /// 是否选中
        /// </summary>

        private bool isSelected;
        /// <summary>
        /// 撤单数量
        /// </summary>

        private long _calcOrderQty;

        /// <summary>
        /// Holds the strike, order and command quantities joined by slashes; for example,
        /// strike_qty 100, order_qty 300 and comm_qty 500 give "100/300/500". The parameterless
        /// constructor leaves it null.
        /// </summary>
        private string _strTemp;

        public string StrTemp
        {
            get
            {
                return _strTemp;
            }
            set
            {
                if (_strTemp != value)
                {
                    SetProperty(ref _strTemp, value);
                }

            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // OnIsSelectedChanged fires only on a real change and only after the field is
                // stored, so assigning the same value again raises nothing.
                if (isSelected != value)
                {
                    SetProperty(ref isSelected, value);
                    if (OnIsSelectedChanged != null)
                    {
                        OnIsSelectedChanged(value);
                    }
                }
            }
        }

        public long CalcelOrderQty
        {
            get
            {
                return _calcOrderQty;
            }
            set
            {
                if (_calcOrderQty != value)
                {
                    SetProperty(ref _calcOrderQty, value);
                }
            }
        }

        public FutuCommandAccuntInfo()
        {

        }

        public FutuCommandAccuntInfo(FutuCommandInfoModel newInfo):base(newInfo)
        {
            StrTemp = newInfo.strike_qty + "/" + newInfo.order_qty + "/" + newInfo.comm_qty;

        }

        public override void Update(FutuCommandInfoModel newInfo)
        {
            // The base update runs first, then the summary is rebuilt from the same model.
            base.Update(newInfo);

            StrTemp = newInfo.strike_qty +"/" + newInfo.order_qty + "/" + newInfo.comm_qty;
        }
    }
}

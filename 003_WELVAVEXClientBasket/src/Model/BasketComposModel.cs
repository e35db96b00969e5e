/*
 * Holds one security row of a basket composition for display and editing: identity and exchange
 * fields, composition quantity and ratios, position and market-value figures, prices, profit and
 * loss, and daily buy, sell, freeze and thaw quantities. Most properties simply store their value
 * through SetProperty. Only price and order_qty drive anything else: each recomputes order_value
 * as quantity times price, and order_value in turn raises OnOrderValueChanged. The sign of that
 * amount depends on the display mode fixed at construction and on order_dir.
 * BasketComposModelComparer lets collections treat rows with the same StockCodeNo as one security.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.Model
{
    public class BasketComposModel : LDViewModelBase
    {
        /// <summary>
        /// Sets how order_value is signed. A value of 1 makes it negative when order_dir is 2. Any
        /// other value keeps plain quantity times price, including the 0 left by the parameterless
        /// constructor. It is assigned only in the constructor.
        /// </summary>
        private int intOrderAmountDisplayMode;
        public BasketComposModel()
        {

        }
        public BasketComposModel(int OrderAmountDisplayMode)
        {
            this.intOrderAmountDisplayMode = OrderAmountDisplayMode;
        }

        /// <summary>
        /// Raised from the order_value setter with the new amount, and only when the amount
        /// actually changes. Handlers run inside that setter, after the new value is stored.
        /// </summary>
        public event Action<decimal> OnOrderValueChanged;

        private int _Exch_group_No;

        public int Exch_group_No
        {
            get { return _Exch_group_No; }
            set { SetProperty(ref _Exch_group_No, value); }
        }

        private string _ExchGroupName;

        public string ExchGroupName
        {
            get { return _ExchGroupName; }
            set { SetProperty(ref _ExchGroupName, value); }
        }

        private int _StockCodeNo;

        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set { SetProperty(ref _StockCodeNo, value); }
        }

        private string _StockCode;

        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty(ref _StockCode, value); }
        }

        private string _StockName;

        public string StockName
        {
            get { return _StockName; }
            set { SetProperty(ref _StockName, value); }
        }

        /// <summary>
        /// Unlike its neighbours, this is an auto-property, so assigning it bypasses SetProperty.
        /// </summary>
        public int Exchange_no
        {
            get;
            set;
        }

        /// <summary>
        /// 交易所简称
        /// </summary>
        string _Exchange_name;

        public string Exchange_name
        {
            get { return _Exchange_name; }
            set { SetProperty(ref _Exchange_name, value); }
        }

        private int _StockType;

        public int StockType
        {
            get { return _StockType; }
            set { SetProperty(ref _StockType, value); }
        }

        private decimal _compos_qty;

        public decimal compos_qty
        {
            get { return _compos_qty; }
            set { SetProperty(ref _compos_qty, value); }
        }

        private decimal _compos_ratio;

        public decimal compos_ratio
        {
            get { return _compos_ratio; }
            set { SetProperty(ref _compos_ratio, value); }
        }

        /// <summary>
        /// Kept separately from compos_ratio. Nothing in this class derives one from the other.
        /// </summary>
        private decimal _compos_ratio_new;

        public decimal compos_ratio_new
        {
            get { return _compos_ratio_new; }
            set { SetProperty(ref _compos_ratio_new, value); }
        }

        /// <summary>
        /// Position and available quantities are long, while the composition and order quantities
        /// are decimal.
        /// </summary>
        private long _posi_qty;

        public long posi_qty
        {
            get { return _posi_qty; }
            set { SetProperty(ref _posi_qty, value); }
        }

        private long _trade_avail_qty;

        public long trade_avail_qty
        {
            get { return _trade_avail_qty; }
            set { SetProperty(ref _trade_avail_qty, value); }
        }

        private decimal _posi_market_value;

        public decimal posi_market_value
        {
            get { return _posi_market_value; }
            set { SetProperty(ref _posi_market_value, value); }
        }

        private decimal _pre_close_price;

        public decimal pre_close_price
        {
            get { return _pre_close_price; }
            set { SetProperty(ref _pre_close_price, value); }
        }

        private decimal _last_price;

        public decimal last_price
        {
            get { return _last_price; }

            set { SetProperty(ref _last_price, value); }
        }

        private decimal _price;

        public decimal price
        {
            get { return _price; }
            set
            {
                // Assigning the same price again does not recompute order_value, even if order_dir
                // has changed since. Setting order_dir never triggers a recompute, so it should be
                // set before price or order_qty.
                if (_price != value)
                {
                    SetProperty(ref _price, value);
                    // For example, order_qty 100 and price 10.5 give -1050 with mode 1 and
                    // order_dir 2, and 1050 in every other case.
                    if (this.intOrderAmountDisplayMode == 1 && order_dir == 2)
                    {
                        order_value = _order_qty * price * -1;
                    }
                    else
                    {
                        order_value = _order_qty * price;
                    }
                }
            }
        }

        private decimal _limited_price;

        public decimal limited_price
        {
            get { return _limited_price; }
            set { SetProperty(ref _limited_price, value); }
        }

        /// <summary>
        /// 组合中证券的头寸占比
        /// </summary>
        private decimal _per_secu_posi_ratio;

        public decimal per_secu_posi_ratio
        {
            get { return _per_secu_posi_ratio; }
            set { SetProperty(ref _per_secu_posi_ratio, value); }
        }

        private int _order_dir;

        public int order_dir
        {
            get { return _order_dir; }
            set { SetProperty(ref _order_dir, value); }
        }

        private decimal _order_qty;

        public decimal order_qty
        {
            get { return _order_qty; }
            set
            {
                // Uses the currently stored price, so a quantity set before any price yields 0.
                // For example, order_qty 300 with price 0 keeps order_value at 0 and raises
                // nothing; setting price to 8 afterwards produces 2400.
                if (_order_qty != value)
                {
                    SetProperty(ref _order_qty, value);
                    if (this.intOrderAmountDisplayMode == 1 && order_dir == 2)
                    {
                        order_value = _order_qty * price * -1;
                    }
                    else
                    {
                        order_value = _order_qty * price;
                    }
                }
            }
        }

        private decimal _order_value;

        public decimal order_value
        {
            get { return _order_value; }
            set
            {
                // This guard stops repeated assignments of the same amount from firing
                // OnOrderValueChanged. The null check skips raising the event when nothing is
                // subscribed.
                if (_order_value != value)
                {
                    SetProperty(ref _order_value, value);
                    if (OnOrderValueChanged != null) OnOrderValueChanged(_order_value);
                }
            }
        }

        /// <summary>
        /// The "after changed" quantity, ratio and market value are stored next to the current
        /// figures. Nothing here computes them from the order.
        /// </summary>
        private decimal _posi_qty_after_changed;
        /// <summary>
        /// 证券头寸数量 new
        /// </summary>
        public decimal posi_qty_after_changed
        {
            get { return _posi_qty_after_changed; }
            set { SetProperty(ref _posi_qty_after_changed, value); }
        }


        /// <summary>
        ///% 组合中证券的头寸占比 new
        /// </summary>
        private decimal _changed_per_secu_posi_ratio;

        public decimal changed_per_secu_posi_ratio
        {
            get { return _changed_per_secu_posi_ratio; }
            set { SetProperty(ref _changed_per_secu_posi_ratio, value); }
        }

        private decimal _posi_market_value_after_changed;

        /// <summary>
        /// 证券头寸市值 new
        /// </summary>
        public decimal posi_market_value_after_changed
        {
            get { return _posi_market_value_after_changed; }
            set { SetProperty(ref _posi_market_value_after_changed, value); }
        }

        private string _StopStatus;

        public string StopStatus
        {
            get { return _StopStatus; }
            set { SetProperty(ref _StopStatus, value); }
        }

        private string _LimitUpDownStatus;

        public string LimitUpDownStatus
        {
            get { return _LimitUpDownStatus; }
            set { SetProperty(ref _LimitUpDownStatus, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _IsSelected;

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }

        private decimal _Profit_and_loss_ratio;

        public decimal Profit_and_loss_ratio
        {
            get { return _Profit_and_loss_ratio; }
            set { SetProperty(ref _Profit_and_loss_ratio, value); }
        }


        private decimal _amount_to_cost;

        public decimal amount_to_cost
        {
            get { return _amount_to_cost; }
            set { SetProperty(ref _amount_to_cost, value); }
        }


        private decimal _cost_price;

        public decimal cost_price
        {
            get { return _cost_price; }
            set { SetProperty(ref _cost_price, value); }
        }


        private decimal _Profit_and_loss;

        /// <summary>
        /// 盈亏额
        /// </summary>
        public decimal Profit_and_loss
        {
            get { return _Profit_and_loss; }
            set { SetProperty(ref _Profit_and_loss, value); }
        }

        /// <summary>
        /// 昨日持仓
        /// </summary>
        private decimal _FBegQty;

        public decimal FBegQty
        {
            get { return _FBegQty; }
            set { SetProperty(ref _FBegQty, value); }
        }

        /// <summary>
        /// 当日买入
        /// </summary>
        private decimal _On_that_day_to_buy;

        public decimal On_that_day_to_buy
        {
            get { return _On_that_day_to_buy; }
            set { SetProperty(ref _On_that_day_to_buy, value); }
        }

        /// <summary>
        /// 当日卖出
        /// </summary>
        private decimal _On_that_day_to_sell;

        public decimal On_that_day_to_sell
        {
            get { return _On_that_day_to_sell; }
            set { SetProperty(ref _On_that_day_to_sell, value); }
        }

        /// <summary>
        /// 冻结数量
        /// </summary>
        private decimal _Number_of_frozen;

        public decimal Number_of_frozen
        {
            get { return _Number_of_frozen; }
            set { SetProperty(ref _Number_of_frozen, value); }
        }

        /// <summary>
        /// 解冻数量
        /// </summary>
        private decimal _Thaw_the_number;

        public decimal Thaw_the_number
        {
            get { return _Thaw_the_number; }
            set { SetProperty(ref _Thaw_the_number, value); }
        }

    }

    /// <summary>
    /// Equates rows by StockCodeNo alone, so rows for the same security compare equal even when
    /// their quantities or prices differ.
    /// </summary>
    public class BasketComposModelComparer : IEqualityComparer<BasketComposModel>
    {
        public bool Equals(BasketComposModel x, BasketComposModel y)
        {
            // Both arguments are dereferenced, so both must be non-null.
            return x.StockCodeNo == y.StockCodeNo;
        }

        public int GetHashCode(BasketComposModel obj)
        {
            // Hashes the same key that Equals compares, so rows that compare equal also hash
            // alike. Distinct or a HashSet using this comparer relies on that.
            return obj.StockCodeNo.GetHashCode();
        }
    }
}

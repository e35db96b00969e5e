/*
 * Holds one sell-order row for a data-bound trading view. Most fields raise change notifications
 * through Prism's SetProperty, and several setters recompute dependent values. Setting Price or
 * Qty recomputes Amt, and the Amt setter converts it to Amt_RMB with a rate from HKRateDC. For
 * exchanges 3 and 4, Price is also snapped to a tick first. Outside code hooks quantity and
 * hold-ratio edits through two delegates registered with AddEventHandler, and boolean flags stop a
 * handler's own writes from calling handlers again. The constructor copies a CalcPositionInfo and
 * then runs CalcHoldNavRatio and CalcCostShareRatio, which turn holdings into percentages of NAV.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// SetProperty assigns the field and raises PropertyChanged only when the new value differs
    /// from the stored one.
    /// </summary>
    public class SellCommandInfo : BindableBase, IDisposable
    {
        private double stock_gains;
        public double Stock_gains
        {
            set { SetProperty(ref stock_gains, value, "Stock_gains"); }
            get { return stock_gains; }
        }

        public double Update_Time = 0;

        /// <summary>
        /// Called from both TargetHold...Ratio setters with the new ratio. It is filled from the
        /// ParameterHandler argument of AddEventHandler.
        /// </summary>
        private event EventHandler<double> m_QtyParameter_ChangedHandler;
        /// <summary>
        /// Called from the Qty setter with the new quantity. It is filled from the QtyHandler
        /// argument of AddEventHandler.
        /// </summary>
        private event EventHandler<double> m_OrderQtyToQtyParameter_ChangedHandler;

        /// <summary>
        /// Appends each non-null delegate to its chain, and a null argument leaves that chain as it
        /// is. Passing the same delegate twice subscribes it twice, so it runs twice per change.
        /// The wiring crosses: QtyHandler runs when Qty changes, and ParameterHandler runs when a
        /// hold ratio changes.
        /// </summary>
        public void AddEventHandler(EventHandler<double> QtyHandler, EventHandler<double> ParameterHandler)
        {
            if (QtyHandler != null)
            {
                if (m_OrderQtyToQtyParameter_ChangedHandler == null)
                {
                    m_OrderQtyToQtyParameter_ChangedHandler = new EventHandler<double>(QtyHandler);
                }
                else
                {
                    m_OrderQtyToQtyParameter_ChangedHandler += QtyHandler;
                }
            }

            if (ParameterHandler != null)
            {
                if (m_QtyParameter_ChangedHandler == null)
                {
                    m_QtyParameter_ChangedHandler = new EventHandler<double>(ParameterHandler);
                }
                else
                {
                    m_QtyParameter_ChangedHandler += ParameterHandler;
                }
            }
        }
        /// <summary>
        /// Re-entrancy guards. While a handler runs, its flag is false, so if the handler writes
        /// the property back, the setter stores the value without calling the handler again. The
        /// Calc methods also clear m_IsNeedChangeOrderQty, so computed ratios never reach the ratio
        /// handler.
        /// </summary>
        public bool m_IsNeedChangeOrderQty = true;
        public bool m_IsNeedChangeQtyParameter = true;

        /// <summary>
        /// Tells the ratio handler which ratio changed. The TargetHoldNavRatio setter writes "exgp"
        /// and the TargetHoldPdNavRatio setter writes "pd" just before calling it.
        /// </summary>
        public string holdNavChangeType = "exgp";

        double _CostShareRatio;
        public double CostShareRatio
        {
            get
            {
                return this._CostShareRatio;
            }
            set
            {
                base.SetProperty(ref this._CostShareRatio, value, "CostShareRatio");
            }
        }

        bool? _IslimitUp = null;
        public bool? IslimitUp
        {
            get
            {
                return this._IslimitUp;
            }
            set
            {
                base.SetProperty(ref this._IslimitUp, value, "IslimitUp");
            }
        }

        public int Product_No { get; set; }
        public string Product_Name { get; set; }
        public int Exch_group_No { get; set; }
        public string ExchGroupName { get; set; }
        public int AssetAccoNo { get; set; }
        public string AssetAccoName { get; set; }
        public int OperatorID { get; set; }
        public string StockName { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public int StockType { get; set; }
        int _Exchange_no;

        public int Exchange_no
        {
            get { return this._Exchange_no; }
            set
            {
                this.SetProperty(ref this._Exchange_no, value, "Exchange_no");
                // Exchange_name follows every assignment. It is looked up in the "exch_no"
                // dictionary with the number passed as text.
                this.Exchange_name = WELVAVEX.Client.DataCenter.DictSubEntryConverter.GetDictByFiled("exch_no", value.ToString());
            }
        }

        string _Exchange_name;
        public string Exchange_name
        {
            get { return this._Exchange_name; }
            set { this.SetProperty(ref this._Exchange_name, value, "Exchange_name"); }
        }

        /// <summary>
        /// A plain field, so changing Min_Qty raises no PropertyChanged.
        /// </summary>
        int _Min_Qty = 100;

        public int Min_Qty
        {
            get { return _Min_Qty; }
            set { _Min_Qty = value; }
        }

        int _Precision = 2;

        /// <summary>
        /// The getter derives the decimal count from step_price through GetPrecision. With the
        /// default tick of 0.01 it reads 2.
        /// </summary>
        public int Precision
        {
            get
            {
                return GetPrecision(step_price);
            }
            set
            {
                _Precision = value;
            }
        }
        float _step_price = 0.01F;

        public float step_price
        {
            set
            {
                this.SetProperty(ref this._step_price, value, "step_price");
            }
            get
            {
                return _step_price;
            }
        }

        public int OrderDir { get; set; }
        public double FloatPrice { get; set; }

        double current_qty;
        public double Current_qty
        {
            set { SetProperty(ref current_qty, value, "Current_qty"); }
            get { return current_qty; }
        }

        double available_qty;
        public double Available_qty
        {
            set { SetProperty(ref available_qty, value, "Available_qty"); }
            get { return available_qty; }
        }

        double hold_amting;
        public double Hold_amting
        {
            set { SetProperty(ref this.hold_amting, value, "Hold_amting"); }
            get { return hold_amting; }
        }

        double price;

        public double Price
        {
            set
            {
                // Snapping below runs only when the incoming raw value differs from the stored
                // price.
                if (value != this.price)
                {
                    if (this.Exchange_no == 3 || this.Exchange_no == 4)
                    {
                        // Picks the band whose half-open range begin_price <= value < end_price
                        // holds the raw price and whose stock_type matches StockType. With no
                        // match, the tick falls back to 0.001.
                        var v = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= value && value < o.end_price && this.StockType == o.stock_type);
                        double price_step = 0.001;
                        if (v != null)
                        {
                            price_step = v.step_price;
                        }


                        // The tick is stored before snapping, so Precision follows the band that
                        // was chosen.
                        this.step_price = (float)price_step;
                        // Snaps to the nearest tick multiple. With a tick of 0.05, 10.23 / 0.05 =
                        // 204.6, which rounds to 205 and gives 10.25. Math.Round defaults to
                        // round-half-to-even at exact midpoints.
                        value = Math.Round(value / step_price, 0) * step_price;
                    }
                    this.SetProperty(ref this.price, value, "Price");
                    // FloatPrice is used only when Price is effectively zero. If both are at or
                    // below 1e-6, Amt keeps its old value. Either assignment also refreshes
                    // Amt_RMB through the Amt setter.
                    if (this.Price < 1e-6 && this.FloatPrice > 1e-6)
                    {
                        this.Amt = this.Qty * this.FloatPrice;
                    }
                    else if (this.Price > 1e-6)
                    {
                        this.Amt = this.Qty * this.Price;
                    }

                    // Raised after Amt is updated, so listeners see the new amount.
                    OnPriceChangeEvent?.Invoke(this);
                }
            }
            get { return price; }
        }

        public Action<SellCommandInfo> OnPriceChangeEvent;

        double qty;
        public double Qty
        {
            set
            {
                // Unlike Price, nothing here checks for an unchanged value, so every assignment
                // recomputes Amt and calls the handler.
                this.SetProperty(ref this.qty, value, "Qty");

                if (this.Price < 1e-6 && this.FloatPrice > 1e-6)
                {
                    this.Amt = this.Qty * this.FloatPrice;
                }
                else if (this.Price > 1e-6)
                {
                    this.Amt = this.Qty * this.Price;
                }
                // The flag is cleared around the call, so a handler that writes Qty again does not
                // call itself back.
                if (m_IsNeedChangeQtyParameter && m_OrderQtyToQtyParameter_ChangedHandler != null)
                {
                    m_IsNeedChangeQtyParameter = false;
                    m_OrderQtyToQtyParameter_ChangedHandler(this, value);
                    m_IsNeedChangeQtyParameter = true;
                }
            }
            get { return qty; }
        }
        double targetHoldNavRatio;
        public double TargetHoldNavRatio
        {
            set
            {
                this.SetProperty(ref this.targetHoldNavRatio, value, "TargetHoldNavRatio");
                // Fires only outside the Calc methods and outside the handler's own call.
                // holdNavChangeType is written first so the handler can read it.
                if (m_IsNeedChangeOrderQty && m_QtyParameter_ChangedHandler != null)
                    {
                    holdNavChangeType ="exgp";
                    m_IsNeedChangeOrderQty = false;
                    m_QtyParameter_ChangedHandler(this, value);
                    m_IsNeedChangeOrderQty = true;
                }
            }
            get { return this.targetHoldNavRatio; }
        }

        double targetHoldPdNavRatio;

        public double TargetHoldPdNavRatio
        {
            set
            {
                this.SetProperty(ref this.targetHoldPdNavRatio, value, "TargetHoldPdNavRatio");
                // Same guard as TargetHoldNavRatio, but it marks the change as "pd" for the
                // handler.
                if (m_IsNeedChangeOrderQty && m_QtyParameter_ChangedHandler != null)
                {
                    holdNavChangeType = "pd";
                    m_IsNeedChangeOrderQty = false;
                    m_QtyParameter_ChangedHandler(this, value);
                    m_IsNeedChangeOrderQty = true;
                }
            }
            get { return this.targetHoldPdNavRatio; }
        }

        double amt;
        public double Amt
        {
            set
            {
                this.SetProperty(ref this.amt, value, "Amt");

                // The rate is fetched on every Amt assignment, keyed by product, asset account,
                // exchange group and Exchange_no, so those must be set before Amt changes. For
                // example, Amt 1000 at rate 0.9 gives Amt_RMB 900.
                var rate = DC.HKRateDC.Ins.GetRate(new AccountKey(this.Product_No, this.AssetAccoNo, this.Exch_group_No), this.Exchange_no, 2);
                this.Amt_RMB = this.Amt * rate;
            }
            get { return amt; }
        }
        double amt_RMB;
        public double Amt_RMB
        {
            set { this.SetProperty(ref this.amt_RMB, value, "Amt_RMB"); }
            get { return amt_RMB; }
        }

        double up_price;
        public double UpPrice
        {
            set { this.SetProperty(ref this.up_price, value, "UpPrice"); }
            get { return up_price; }
        }

        double down_price;
        public double DownPrice
        {
            set { this.SetProperty(ref this.down_price, value, "DownPrice"); }
            get { return down_price; }
        }

        double last_price;
        public double Last_price
        {
            set { this.SetProperty(ref this.last_price, value, "Last_price"); }
            get { return last_price; }
        }

        public string QtyTypeName { get; set; }
        public string QtyTypeValue { get; set; }
        public string QtyTypeUnit { get; set; }

        public double ProductNAV { get; set; }
        public string AllotType { get; set; }
        public double PositionQty { get; set; }
        public double Availableamt { get; set; }
        public string OtherStr { get; set; }
        public string BasketName { get; set; }

        int GetPrecision(float priceTick)
        {
            // Formats with up to ten optional decimals, drops trailing zeros, and counts the
            // characters after the point. For 0.005 the text is "0.005", with the dot at 1 and
            // length 5, so the result is 3. For 1 the text is "1" with no point, so the result is
            // 0.
            var priceStr = priceTick.ToString("0.##########");
            var index = priceStr.IndexOf('.');
            if (index <= 0)
                return 0;
            return priceStr.Length - index - 1;
        }

        public SellCommandInfo()
        {

        }

        /// <summary>
        /// Copies a calculated position, and the order matters. Account keys and Exchange_no come
        /// before Price, so the tick snap and the rate lookup in Amt use them. Price and then Qty
        /// each recompute Amt and Amt_RMB. No handlers are attached yet, so Qty and ratio writes
        /// notify only through PropertyChanged.
        /// </summary>
        public SellCommandInfo(CalcPositionInfo item, bool isCommand)
        {
            this.Product_No = item.Product_No;
            this.Product_Name = item.Product_Name;
            this.AssetAccoNo = item.AssetAccoNo;
            this.AssetAccoName = item.Asset_account_name;
            this.Exch_group_No = item.Exch_group_No;
            this.ExchGroupName = item.Exch_group_name;
            this.Exchange_no = item.Exchange_no;
            this.Available_qty = item.Command_available_qty;
            this.Current_qty = item.Current_qty;
            this.Hold_amting = item.Holding_amt;
            this.OperatorID = item.OperatorID;
            // StockType is set here so the band lookup in the Price setter matches the stock type.
            this.StockType = item.Stock_type;
            // Rounded to the item's precision first, then possibly snapped to the band tick by the
            // setter.
            this.Price = Math.Round(item.LimtPrice, item.Precision);
            this.Qty = item.CalcQty;
            this.OrderDir = item.Dir;
            // Replaces the Amt_RMB that the Price and Qty setters just derived with the amount
            // computed for the item.
            this.Amt_RMB = item.CalcAmt;
            this.StockCode = item.StockCode;
            this.StockCodeNo = item.StockCodeNo;
            this.StockName = item.StockName;
            this.Last_price = item.Last_price;
            this.Min_Qty = item.Min_Qty;
            // Assigned after Price, so it replaces any tick the Price setter picked from the band
            // table.
            this.step_price = item.step_price;
            this.FloatPrice = item.FloatPrice;
            this.QtyTypeName = item.QtyTypeName;
            this.QtyTypeUnit = item.QtyTypeUnit;
            this.QtyTypeValue = item.QtyTypeValue;
            this.AllotType = item.AllotType;
            this.ProductNAV = item.ProductNAV;
            this.PositionQty = item.PositionQty;
            this.Availableamt = item.Availableamt;
            this.OtherStr = item.OtherStr;
            this.BasketName = item.BasketName;
            // If the lookup returns null, both calculations return without setting anything.
            var account = DC.AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
            CalcHoldNavRatio(account);
            CalcCostShareRatio(account);
        }

        /// <summary>
        /// The ratio is (hold_amting - Last_price * Qty) / NAV as a percent, which is the holding
        /// left after selling Qty at the last price. For example, 100000 held less 2000 at 10
        /// leaves 80000, and over a NAV of 1000000 that is 0.08, or 8. Pd_Nav is the denominator of
        /// the second ratio. A double divided by 0 gives infinity or NaN.
        /// </summary>
        public void CalcHoldNavRatio(AccountModel account)
        {
            if (account == null)
                return;

            // Cleared so that the ratio writes, including the interim fraction before the multiply
            // by 100, do not call the ratio handler.
            this.m_IsNeedChangeOrderQty = false;

            if (this.Exchange_no == 3)
            {
                // For exchange 3, the net amount is scaled by the mean of the buy and sell
                // reference rates before dividing.
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate) / account.NAV;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate) / account.Pd_Nav;
            }
            else if (this.Exchange_no == 4)
            {
                // Exchange 4 uses the mean of the sz_hk buy and sell reference rates in the same
                // way.
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) / account.NAV;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) / account.Pd_Nav;
            }
            else
            {
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) / account.NAV;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) / account.Pd_Nav;
            }

            // Each ratio property is set twice, first as a fraction and then as a percent, so
            // PropertyChanged fires twice.
            this.TargetHoldNavRatio *= 100;
            this.TargetHoldPdNavRatio *= 100;
            this.m_IsNeedChangeOrderQty = true;
        }
        /// <summary>
        /// Same formula as the AccountModel overload, with account.Nav and
        /// StockPositionInfo.ProductNAV as the denominators.
        /// </summary>
        public void CalcHoldNavRatio(AccountItem account)
        {
            if (account == null)
                return;

            this.m_IsNeedChangeOrderQty = false;

            if (this.Exchange_no == 3)
            {
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate) / account.Nav;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate) / account.StockPositionInfo.ProductNAV;
            }
            else if (this.Exchange_no == 4)
            {
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) / account.Nav;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) / account.StockPositionInfo.ProductNAV;
            }
            else
            {
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) / account.Nav;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) / account.StockPositionInfo.ProductNAV;
            }

            this.TargetHoldNavRatio *= 100;
            this.TargetHoldPdNavRatio *= 100;
            this.m_IsNeedChangeOrderQty = true;
        }

        /// <summary>
        /// Returns without changing the ratios when the exchange-group NAV is missing or below
        /// 1e-6. The rate mean scales the whole net amount, as in the other overloads.
        /// </summary>
        public void CalcHoldNavRatio(AccountData account)
        {
            if (account == null || account.ExchGroup == null || account.ExchGroup.NavAsset < 1e-6)
                return;

            // The guard above checks only the exchange-group NAV. The product denominator,
            // account.Product.Nav.nav_asset, is used as it is.
            this.m_IsNeedChangeOrderQty = false;

            if (this.Exchange_no == 3)
            {
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate) / account.ExchGroup.NavAsset;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate) / account.Product.Nav.nav_asset;
            }
            else if (this.Exchange_no == 4)
            {
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) / account.ExchGroup.NavAsset;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) / account.Product.Nav.nav_asset;
            }
            else
            {
                this.TargetHoldNavRatio = (-this.Last_price * this.Qty + this.hold_amting) / account.ExchGroup.NavAsset;
                this.TargetHoldPdNavRatio = (-this.Last_price * this.Qty + this.hold_amting) / account.Product.Nav.nav_asset;
            }

            this.TargetHoldNavRatio *= 100;
            this.TargetHoldPdNavRatio *= 100;
            this.m_IsNeedChangeOrderQty = true;
        }

        /// <summary>
        /// Cost share is hold_amting / exchange-group NAV * 100, so 50000 / 1000000 = 0.05 gives 5.
        /// A null account or group, or a NAV below 1e-6, leaves CostShareRatio unchanged.
        /// </summary>
        public void CalcCostShareRatio(AccountData account)
        {
            if (account == null || account.ExchGroup == null || account.ExchGroup.NavAsset < 1e-6)
                return;

            this.m_IsNeedChangeOrderQty = false;

            this.CostShareRatio = this.hold_amting / account.ExchGroup.NavAsset;

            this.CostShareRatio *= 100;
            this.m_IsNeedChangeOrderQty = true;
        }

        /// <summary>
        /// Clears both handler chains so this object no longer holds their subscribers.
        /// OnPriceChangeEvent is a public field and is left as it is.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases anything. The finalizer passes false, so nothing is
        /// done on that path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_QtyParameter_ChangedHandler = null;
                m_OrderQtyToQtyParameter_ChangedHandler = null;
            }
        }

        ~SellCommandInfo()
        {
            Dispose(false);
        }
    }
}

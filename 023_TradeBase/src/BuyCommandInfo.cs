/*
 * Holds one editable order line as a bindable model, built from a CalcPositionInfo, that keeps
 * price, quantity and amount consistent. Setting Price or Qty recomputes Amt, and every Amt set
 * recomputes Amt_RMB through a rate lookup. For exchanges 3 and 4, Price is first snapped to a
 * tick taken from HKMinimumPriceDataCenter price bands. The CalcHoldNavRatio overloads and
 * CalcCostShareRatio turn holdings plus the pending order into percentage ratios. Registered
 * handlers run when Qty or a target ratio changes, and boolean flags stop re-entry so editors of
 * quantity and ratio can drive each other without looping. FileCommandInfo is a plain holder of
 * imported order fields, with the numeric ones kept as strings.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.DataCenter.Helper;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// Most properties notify through Prism's BindableBase.SetProperty, but the auto-properties
    /// (Product_No, StockType, OrderDir and the like) and Min_Qty raise no change notification.
    /// </summary>
    public class BuyCommandInfo : BindableBase, IDisposable
    {
        #region 数据交易指令相关
        public double Stock_gains
        {
            get { return stock_gains; }
            set { SetProperty(ref this.stock_gains, value); }
        }
        private double stock_gains = 0.0;


        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, both private handler delegates are dropped, so later Qty or ratio
        /// changes call nothing back; the finalizer path passes false and leaves them as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_QtyParameter_ChangedHandler = null;
                m_OrderQtyToQtyParameter_ChangedHandler = null;
            }
        }

        ~BuyCommandInfo()
        {
            Dispose(false);
        }

        #endregion 数据交易指令相关
        public double Update_Time = 0.0;

        /// <summary>
        /// Invoked at the end of the Price setter, after Amt is updated, and only when the new
        /// value differed from the stored price.
        /// </summary>
        public Action<BuyCommandInfo> OnPriceChangeEvent;

        private double _CostShareRatio = 0.0;

        public double CostShareRatio
        {
            get { return _CostShareRatio; }
            set { SetProperty(ref this._CostShareRatio, value); }
        }

        public BuyCommandInfo()
        {

        }
        /// <summary>
        /// Exchange_no is set before Price because the Price setter uses it to decide on tick
        /// snapping, and Price is set before Qty so the Qty setter computes Amt from the new price.
        /// </summary>
        public BuyCommandInfo(CalcPositionInfo item)
        {
            Product_No = item.Product_No;
            this.OrderDir = item.Dir;
            Product_Name = item.Product_Name;
            AssetAccoNo = item.AssetAccoNo;
            AssetAccoName = item.Asset_account_name;
            Exch_group_No = item.Exch_group_No;
            ExchGroupName = item.Exch_group_name;
            Exchange_no = item.Exchange_no;
            Current_qty = item.Current_qty;
            OperatorID = item.OperatorID;
            // StockType is set before Price so the band lookup in the Price setter matches it.
            StockType = item.Stock_type;
            Price = Math.Round(item.LimtPrice, item.Precision);
            Qty = item.CalcQty;
            StockCode = item.StockCode;
            StockCodeNo = item.StockCodeNo;
            StockName = item.StockName;
            Last_price = item.Last_price;
            // Overwrites the Amt that the Qty setter just produced, valuing the order at
            // FloatPrice per QuotCalcUnit: with FloatPrice 10, QuotCalcUnit 1 and CalcQty 200, Amt
            // is 2000, and Amt_RMB follows from the rate.
            Amt = (item.FloatPrice / item.QuotCalcUnit) * item.CalcQty;
            Min_Qty = item.Min_Qty;
            // Assigned after Price, so any tick set by the band lookup in the Price setter is
            // replaced by the item's own step_price.
            step_price = item.step_price;
            FloatPrice = item.FloatPrice;
            QtyTypeName = item.QtyTypeName;
            QtyTypeUnit = item.QtyTypeUnit;
            QtyTypeValue = item.QtyTypeValue;
            ProductNAV = item.ProductNAV;
            AllotType = item.AllotType;
            PositionQty = item.PositionQty;
            Availableamt = item.Availableamt;
            OtherStr = item.OtherStr;
            BasketName = item.BasketName;

            // Either lookup can return null; CalcHoldNavRatio and CalcCostShareRatio then return
            // early or treat the holding as zero.
            AccountData accountData = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
            StockPosiData posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No, item.StockCodeNo));

            CalcHoldNavRatio(accountData, posi);
            CalcCostShareRatio(accountData, posi);
            // The 0.000001 floor keeps the division away from a zero or negative NAV; NAVRatio
            // then keeps its default of 0.
            if (accountData != null && accountData.ExchGroup!=null && accountData.ExchGroup.NavAsset > 0.000001)
            {
                // Counts current and planned quantity at the last price and is not scaled by 100:
                // price 10, quantity 100 plus 200, NavAsset 30000 gives 0.1.
                NAVRatio = item.Last_price * (item.CalcQty + item.Current_qty) / accountData.ExchGroup.NavAsset;
            }
        }

        #region 订单 数据
        public int OperatorID { get; set; }

        public int Product_No { get; set; }

        public string Product_Name { get; set; }

        public int Exch_group_No { get; set; }
        public string ExchGroupName { get; set; }

        public int AssetAccoNo { get; set; }
        public string AssetAccoName { get; set; }

        private double current_qty;
        /// <summary>
        /// 持仓数量
        /// </summary>
        public double Current_qty
        {
            get { return this.current_qty; }
            set { SetProperty(ref this.current_qty, value); }
        }

        public string StockName { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }

        private bool? _IslimitUp = null;
        public bool? IslimitUp
        {
            get { return _IslimitUp; }
            set { SetProperty(ref _IslimitUp, value); }
        }
        public int StockType { get; set; }


        private int _Exchange_no;
        public int Exchange_no
        {
            get { return _Exchange_no; }
            set
            {
                SetProperty(ref _Exchange_no, value);
                // Re-derives the display name from the "exch_no" dictionary on every set, so
                // Exchange_name follows Exchange_no.
                Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", value.ToString());
            }
        }

        private string _Exchange_name;
        public string Exchange_name
        {
            get { return _Exchange_name; }
            set { SetProperty(ref _Exchange_name, value); }
        }

        /// <summary>
        /// Defaults to 100 when no value is supplied.
        /// </summary>
        private int _Min_Qty = 100;
        public int Min_Qty
        {
            get { return _Min_Qty; }
            set { _Min_Qty = value; }
        }

        private int _Precision = 2;
        /// <summary>
        /// 小数位数
        /// </summary>
        public int Precision
        {
            get
            {
                // Derived from step_price on every read, so the result changes as soon as
                // step_price changes.
                return GetPrecision(this.step_price);
            }
            set { this._Precision = value; }
        }

        private float _step_price;
        public float step_price
        {
            get { return _step_price; }
            set { SetProperty(ref _step_price, value); }
        }

        /// <summary>
        /// 获取报价精度
        /// </summary>
        /// <param name="priceTick">报价单位</param>
        /// <returns></returns>
        private int GetPrecision(float priceTick)
        {
            string s = priceTick.ToString("0.##########");
            int n = s.IndexOf('.');
            if (n <= 0)
            {
                return 0;
            }
            else
            {
                return s.Length - n - 1;
            }
        }

        /// <summary>
        /// 报价浮动边界价
        /// </summary>
        public double FloatPrice { get; set; }

        private double price;
        public double Price
        {
            get { return this.price; }
            set
            {
                // Compared against the raw value before snapping, so an unchanged value skips the
                // amount update and the price event.
                if (value != this.price)
                {
                    // Picks the first band whose [begin_price, end_price) range holds the value
                    // and whose stock_type matches; with no match the tick falls back to 0.001.
                    if (Exchange_no == 3 || Exchange_no == 4)
                    {
                        HKMinimumPriceModel model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= value && value < o.end_price && this.StockType == o.stock_type);
                        double stepprice = 0.001;
                        if (model != null)
                        { stepprice = model.step_price; }
                        step_price = (float)stepprice;
                        // Rounds to the nearest multiple of the tick: with tick 0.01, 3.456 / 0.01
                        // = 345.6, which rounds to 346, giving 3.46.
                        value = (Math.Round(value / step_price, 0)) * step_price;
                    }

                    SetProperty(ref this.price, value);

                    // A zero price falls back to FloatPrice for the amount; when both are zero,
                    // Amt keeps its previous value.
                    if (this.Price < 0.000001 && this.FloatPrice > 0.000001)
                    {
                        this.Amt = this.Qty * this.FloatPrice;
                    }
                    else if (this.Price > 0.000001)
                    {
                        this.Amt = this.Qty * this.Price;
                    }
                    if (this.OnPriceChangeEvent != null)
                    {
                        this.OnPriceChangeEvent(this);
                    }
                }
            }
        }


        /// <summary>
        /// 标示指令产生后仓位发生变化
        /// </summary>
        public bool m_IsNeedChangeOrderQty = true;
        /// <summary>
        /// 标示指令产生后，调整参数发生变化
        /// </summary>
        public bool m_IsNeedChangeQtyParameter = true;
        /// <summary>
        /// The setter does not compare the new quantity with the old one, so Amt is recomputed and
        /// the quantity handler runs on every assignment, including repeats.
        /// </summary>
        private double qty;
        public double Qty
        {
            get { return this.qty; }
            set
            {
                SetProperty(ref this.qty, value);

                if (this.Price < 0.000001 && this.FloatPrice > 0.000001)
                    this.Amt = this.Qty * this.FloatPrice;
                else if (this.Price > 0.000001)
                    this.Amt = this.Qty * this.Price;

                // The flag is cleared while the handler runs, so if the handler assigns Qty on
                // this object again, the nested set updates Amt but does not call the handler a
                // second time.
                if (m_IsNeedChangeQtyParameter && m_OrderQtyToQtyParameter_ChangedHandler != null)
                {
                    m_IsNeedChangeQtyParameter = false;
                    this.m_OrderQtyToQtyParameter_ChangedHandler(this, value);
                    m_IsNeedChangeQtyParameter = true;
                }

            }
        }


        private event EventHandler<double> m_QtyParameter_ChangedHandler;
        private event EventHandler<double> m_OrderQtyToQtyParameter_ChangedHandler;
        /// <summary>
        /// QtyHandler is chained to Qty changes and ParameterHandler to target-ratio changes; null
        /// arguments are skipped, and each call adds another subscription, so registering the same
        /// handler twice makes it run twice until Dispose clears both.
        /// </summary>
        public void AddEventHandler(EventHandler<double> QtyHandler, EventHandler<double> ParameterHandler)
        {
            if (QtyHandler != null)
            {
                if (m_OrderQtyToQtyParameter_ChangedHandler == null)
                {
                    m_OrderQtyToQtyParameter_ChangedHandler = QtyHandler.Invoke;
                }
                else
                    m_OrderQtyToQtyParameter_ChangedHandler += QtyHandler.Invoke;
            }
            if (ParameterHandler != null)
            {
                if (m_QtyParameter_ChangedHandler == null)
                {
                    m_QtyParameter_ChangedHandler = ParameterHandler.Invoke;
                    return;
                }
                else
                    m_QtyParameter_ChangedHandler += ParameterHandler.Invoke;
            }
        }


        private double targetHoldNavRatio = 0.0;
        /// <summary>
        /// Sets holdNavChangeType to "exgp" before calling the parameter handler, so the handler
        /// can tell that the group-NAV ratio was the one edited.
        /// </summary>
        public double TargetHoldNavRatio
        {
            get { return targetHoldNavRatio; }
            set
            {
                SetProperty(ref targetHoldNavRatio, value);
                // The calculation methods clear m_IsNeedChangeOrderQty before assigning ratios, so
                // only outside assignments reach the handler; the handler's own writes to either
                // ratio are suppressed while it runs.
                if (m_IsNeedChangeOrderQty && m_QtyParameter_ChangedHandler != null)
                {
                    this.holdNavChangeType = "exgp";
                    m_IsNeedChangeOrderQty = false;
                    this.m_QtyParameter_ChangedHandler(this, value);
                    m_IsNeedChangeOrderQty = true;
                }
            }
        }
        /// <summary>
        /// Keeps whichever tag was set last, "exgp" or "pd", and is written only when the parameter
        /// handler actually fires.
        /// </summary>
        public string holdNavChangeType = "exgp";

        private double targetHoldPdNavRatio = 0.0;
        public double TargetHoldPdNavRatio
        {
            get { return targetHoldPdNavRatio; }
            set
            {
                // Same flow as TargetHoldNavRatio, but tags the change "pd" for the product-level
                // ratio.
                SetProperty(ref targetHoldPdNavRatio, value);
                if (m_IsNeedChangeOrderQty && m_QtyParameter_ChangedHandler != null)
                {
                    this.holdNavChangeType = "pd";
                    m_IsNeedChangeOrderQty = false;
                    this.m_QtyParameter_ChangedHandler(this, value);
                    m_IsNeedChangeOrderQty = true;
                }
            }
        }

        private double amt;
        /// <summary>
        /// 成交金额
        /// </summary>
        public double Amt
        {
            get { return this.amt; }
            set
            {
                SetProperty(ref this.amt, value);

                var rate = WELVAVEX.Client.DataCenter.DC.HKRateDC.Ins.GetRate(new AccountKey(this.Product_No, this.AssetAccoNo, this.Exch_group_No), this.Exchange_no, 1);
                // Reads the Amt property back, so Amt_RMB is always the stored amount multiplied
                // by the current rate.
                this.Amt_RMB = this.Amt * rate;
            }
        }


        private double amt_RMB;
        /// <summary>
        /// 成交金额rmb
        /// </summary>
        public double Amt_RMB
        {
            get { return this.amt_RMB; }
            set
            {
                SetProperty(ref this.amt_RMB, value);
            }
        }

        private double nAVRatio;
        public double NAVRatio
        {
            // The stored ratio is left as it is; for exchange 3 or 4 it is scaled on each read by
            // the sh or sz sell reference rate, so bindings see the converted value while
            // SetProperty compares against the unconverted field.
            get
            {
                if (this.Exchange_no == 3)
                    return WELVAVEX.Client.DataCenter.HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate * this.nAVRatio;
                else if (this.Exchange_no == 4)
                    return WELVAVEX.Client.DataCenter.HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate * this.nAVRatio;
                return this.nAVRatio;
            }
            set
            {
                SetProperty(ref this.nAVRatio, value);
            }
        }

        private double up_price;
        public double UpPrice
        {
            get { return this.up_price; }
            set { SetProperty(ref this.up_price, value); }
        }

        private double down_price;
        public double DownPrice
        {
            get { return this.down_price; }
            set { SetProperty(ref this.down_price, value); }
        }


        public int OrderDir { get; set; }


        private double last_price;
        public double Last_price
        {
            get
            {
                return this.last_price;
            }
            set { SetProperty(ref this.last_price, value); }
        }

        public string QtyTypeName
        {
            get;set;
        }

        public string QtyTypeValue
        {
            get; set;
        }

        public string QtyTypeUnit
        {
            get; set;
        }

        public double ProductNAV
        {
            get; set;
        }

        /// <summary>
        /// 篮子类型的持仓可能有多个，保存篮子的分配标识，篮子持仓都是通过strParam传过来的，将不再这个位置字段赋值
        /// </summary>
        public string AllotType
        {
            get;set;
        }

        public double PositionQty
        {
            get;set;
        }

        //可用数量
        public double Availableamt
        {
            get; set;
        }
        public string OtherStr { get; set; }

        public string BasketName
        {
            get;set;
        }

        #endregion 订单 数据

        #region 目标持仓市值 占比 计算
        /// <summary>
        /// Assumes Qty and Last_price are already set. Returns without touching either ratio when
        /// account is null, and a missing position counts as zero holding.
        /// </summary>
        public void CalcHoldNavRatio(AccountModel account, StockPositionInfoModel Position)
        {
            if (account == null)
                return;
            StockPositionInfo StockPositionInfo = null;
            if (Position != null)
            {
                StockPositionInfo = new StockPositionInfo(Position);
                // Holding_amt is read only after UpdateHolding has run on the wrapper built from
                // the position model.
                StockPositionInfo.UpdateHolding();
            }
            // Cleared so that the ratio assignments below, including the two multiplications by
            // 100, do not call the parameter handler.
            this.m_IsNeedChangeOrderQty = false;
            double exgAmt = 0;
            if (this.Exchange_no == 3)//沪股通
            {
                // The holding and the order value Last_price * Qty are both converted at the
                // midpoint of the buy and sell reference rates.
                exgAmt = StockPositionInfo == null ? 0.00 : (StockPositionInfo.Holding_amt * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate));
                this.TargetHoldNavRatio = (exgAmt + this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate)) / account.NAV;
                this.TargetHoldPdNavRatio = (exgAmt + this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate)) / account.Pd_Nav;
            }
            else if (this.Exchange_no == 4)//深股通
            {
                exgAmt = StockPositionInfo == null ? 0.00 : (StockPositionInfo.Holding_amt * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate));
                this.TargetHoldNavRatio = (this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) + exgAmt) / account.NAV;
                this.TargetHoldPdNavRatio = (this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) + exgAmt) / account.Pd_Nav;
            }
            else
            {
                exgAmt = StockPositionInfo == null ? 0.00 : StockPositionInfo.Holding_amt;
                // Example: price 10, Qty 100, holding 5000 and NAV 100000 give (1000 + 5000) /
                // 100000 = 0.06, which becomes 6 after scaling.
                this.TargetHoldNavRatio = (this.Last_price * this.Qty + exgAmt) / account.NAV;
                // A zero Pd_Nav is not checked, so double division yields infinity or NaN here
                // rather than an exception.
                this.TargetHoldPdNavRatio = (this.Last_price * this.Qty + exgAmt) / account.Pd_Nav;
            }
            // Ratios are stored as percentages, so every overload and CalcCostShareRatio scales
            // the fractions by 100.
            this.TargetHoldNavRatio *= 100;
            this.TargetHoldPdNavRatio *= 100;
            this.m_IsNeedChangeOrderQty = true;


        }

        /// <summary>
        /// Same steps as the AccountModel overload, but the group figure divides by account.Nav and
        /// the product figure by account.StockPositionInfo.ProductNAV.
        /// </summary>
        public void CalcHoldNavRatio(AccountItem account, StockPositionInfoModel Position)
        {
            if (account == null)
                return;
            StockPositionInfo StockPositionInfo = null;
            if (Position != null)
            {
                StockPositionInfo = new StockPositionInfo(Position);
                StockPositionInfo.UpdateHolding();
            }
            this.m_IsNeedChangeOrderQty = false;
            double exgAmt = 0;
            if (this.Exchange_no == 3)//沪股通
            {
                exgAmt = StockPositionInfo == null ? 0.00 : (StockPositionInfo.Holding_amt * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate));
                this.TargetHoldNavRatio = (exgAmt + this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate)) / account.Nav;
                this.TargetHoldPdNavRatio = (exgAmt + this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sh_hk_sell_ref_rate)) / account.StockPositionInfo.ProductNAV;
            }
            else if (this.Exchange_no == 4)//深股通
            {
                exgAmt = StockPositionInfo == null ? 0.00 : (StockPositionInfo.Holding_amt * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate));
                this.TargetHoldNavRatio = (this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) + exgAmt) / account.Nav;
                this.TargetHoldPdNavRatio = (this.Last_price * this.Qty * 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate) + exgAmt) / account.StockPositionInfo.ProductNAV;
            }
            else
            {
                exgAmt = StockPositionInfo == null ? 0.00 : StockPositionInfo.Holding_amt;
                this.TargetHoldNavRatio = (this.Last_price * this.Qty + exgAmt) / account.Nav;
                this.TargetHoldPdNavRatio = (this.Last_price * this.Qty + exgAmt) / account.StockPositionInfo.ProductNAV;
            }
            this.TargetHoldNavRatio *= 100;
            this.TargetHoldPdNavRatio *= 100;
            this.m_IsNeedChangeOrderQty = true;
        }

        /// <summary>
        /// Returns early without an account or exchange group. The position's RMBMarketValue is
        /// taken as already converted, so only the order value Last_price * Qty is converted.
        /// </summary>
        public void CalcHoldNavRatio(AccountData account, StockPosiData Position)
        {
            if (account == null || account.ExchGroup == null)
                return;

            this.m_IsNeedChangeOrderQty = false;
            double exgAmt = 0;
            // One rate, the midpoint of the sz_hk buy and sell reference rates, is computed up
            // front and used for both exchange 3 and exchange 4.
            double HKExchangeRate = 0.5 * (HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_buy_ref_rate + HKExchangeRateDataCenter.Instance.HKExchangeRate.sz_hk_sell_ref_rate);
            if (this.Exchange_no == 3)//沪股通
            {
                exgAmt = Position == null ? 0.00 : (Position.RMBMarketValue);
                this.TargetHoldNavRatio = (exgAmt + this.Last_price * this.Qty * HKExchangeRate) / account.ExchGroup.NavAsset;
                // Divides by the product-level nav_asset, reached through account.Product.Nav, to
                // give the product ratio beside the exchange-group one.
                this.TargetHoldPdNavRatio = (exgAmt + this.Last_price * this.Qty * HKExchangeRate) / account.Product.Nav.nav_asset;
            }
            else if (this.Exchange_no == 4)//深股通
            {
                exgAmt = Position == null ? 0.00 : (Position.RMBMarketValue);
                this.TargetHoldNavRatio = (this.Last_price * this.Qty * HKExchangeRate + exgAmt) / account.ExchGroup.NavAsset;
                this.TargetHoldPdNavRatio = (this.Last_price * this.Qty * HKExchangeRate + exgAmt) / account.Product.Nav.nav_asset;
            }
            else
            {
                // Other exchanges use price times quantity with no currency conversion.
                exgAmt = Position == null ? 0.00 : (Position.RMBMarketValue);
                this.TargetHoldNavRatio = (this.Last_price * this.Qty + exgAmt) / account.ExchGroup.NavAsset;
                this.TargetHoldPdNavRatio = (this.Last_price * this.Qty + exgAmt) / account.Product.Nav.nav_asset;
            }
            this.TargetHoldNavRatio *= 100;
            this.TargetHoldPdNavRatio *= 100;

            this.m_IsNeedChangeOrderQty = true;
        }

        /// <summary>
        /// Measures only the existing position: RMBMarketValue 3000 against NavAsset 60000 gives
        /// 0.05, stored as 5; the early return leaves the previous CostShareRatio in place.
        /// </summary>
        public void CalcCostShareRatio(AccountData account, StockPosiData Position)
        {
            if (account == null || account.ExchGroup == null || account.ExchGroup.NavAsset < 0.000001)
                return;

            double exgAmt = 0;
            this.m_IsNeedChangeOrderQty = false;
            exgAmt = Position == null ? 0.00 : Position.RMBMarketValue;
            // The pending order quantity is not included here, unlike in CalcHoldNavRatio.
            this.CostShareRatio = exgAmt / account.ExchGroup.NavAsset;

            this.CostShareRatio *= 100;
            this.m_IsNeedChangeOrderQty = true;
        }

        #endregion 目标持仓市值 占比 计算
    }

    /// <summary>
    /// 接收导入过来的订单数据
    /// </summary>
    public class FileCommandInfo
    {
        #region 导入指令 数据
        /// <summary>
        /// 产品编号
        /// </summary>
        public int PdNo { get; set; }
        /// <summary>
        /// 资产账户编号
        /// </summary>
        public int AssetAccoNo { get; set; }
        /// <summary>
        /// 交易组编号
        /// </summary>
        public int ExchGroupNo { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 交易市场 sz_1(本地)  sh_2(本地)
        /// </summary>
        public int ExchNo { get; set; }

        /// <summary>
        /// 交易数量
        /// </summary>
        public string Qty { get; set; }

        /// <summary>
        /// 交易价格
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public string Dir { get; set; }

        /// <summary>
        /// 产品净值比例
        /// </summary>
        public string PdRatio { get; set; }
        /// <summary>
        /// 对冲类型
        /// </summary>
        public string AllowType { get; set; }

        #endregion 导入指令 数据
    }
}

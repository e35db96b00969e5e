/*
 * Models one trading-account row for multi-account order entry as a Prism bindable object whose
 * setters push derived values to bound views. Setting OrderQty recomputes OrderAmt and
 * FutuContrcValue from OrderPrice, OrderOtyMinUnit and MarginRatio and raises private change
 * events. Setting QtyParameter rounds it, refreshes its display text according to StrQtyTypeInfo
 * and raises its own event. Handlers of these two events can set each other's property, so the
 * flags m_IsNeedChangeOrderQty and m_IsNeedChangeQtyParameter mute the echo while a handler runs.
 * Positions come from the shared TraderDataCenterManager instance, and attaching one subscribes
 * AccountInfo.OnNAVChange so the holding ratio follows the base chosen by QtyTypeInfo.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Contract;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Behavior;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Util;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// 表示一个交易账号
    /// </summary>
    public class Account:BindableBase
    {
        /// <summary>
        /// Filled by both constructors from PingYinHelper.GetFirstSpell on
        /// AccountInfo.Product_Name.
        /// </summary>
        public string PinYin { get; set; }

        #region 界面左侧相关的属性

        // 是否可编辑
        bool isNumEnabled = false;
        /// <summary>
        /// Starts false and is written only by the QtyParameter and StrQtyTypeInfo switches. It is
        /// true for every type except "绝对数量" and "预留金额".
        /// </summary>
        public bool IsNumEnabled
        {
            get { return isNumEnabled; }
            private set { this.SetProperty(ref isNumEnabled, value); }
        }

        System.Windows.Visibility isParameterEdit;
        /// <summary>
        /// Written by the same switches, Visible or Hidden in step with IsNumEnabled. Until one of
        /// them runs it holds the enum default, Visibility.Visible.
        /// </summary>
        public System.Windows.Visibility IsParameterEdit
        {
            get { return isParameterEdit; }
            set { this.SetProperty(ref isParameterEdit, value); }
        }

        /// <summary>
        /// OrderQty's formulas treat 0 here as 1, so a zero unit never zeroes the amounts.
        /// </summary>
        int orderOtyMinUnit = 1;
        /// <summary>
        /// 委托数量最少单位
        /// </summary>
        public int OrderOtyMinUnit
        {
            get { return orderOtyMinUnit; }
            set { this.SetProperty(ref orderOtyMinUnit, value); }
        }

        long? orderQty = 0;
        public long? OrderQty
        {
            get { return this.orderQty; }
            // A null value is stored as 0, so after any set the getter returns a value. The
            // amounts, the related-account event and the parameter event run on every set, even
            // when SetProperty sees an unchanged value. OrderPrice must already hold the price,
            // because its own setter recomputes nothing. Example: 10 units at price 5.0, unit 100
            // and MarginRatio 0.2 give OrderAmt 10*5*100*0.2 = 1000 and FutuContrcValue 5000. A
            // MarginRatio of 0 counts as 1.
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                this.SetProperty(ref orderQty, value);
                //需要考虑交易保证金比例。（保证金比例=客户交易保证金/申报数量/申报价格）
                OrderAmt = (double)value * OrderPrice * (OrderOtyMinUnit == 0 ? 1 : OrderOtyMinUnit) * (MarginRatio == 0 ? 1 : MarginRatio);
                FutuContrcValue = (double)value * OrderPrice * (OrderOtyMinUnit == 0 ? 1 : OrderOtyMinUnit);
                if (m_OrderQty_ChangedHandler != null)
                {
                    //同品种相关联账号修改委托数量
                    m_OrderQty_ChangedHandler(this, null);
                }
                // m_IsNeedChangeQtyParameter is cleared while the handler runs. If the handler
                // then writes QtyParameter, that setter skips m_QtyParameter_ChangedHandler, which
                // would otherwise set OrderQty again and start a loop. The flag is restored
                // afterwards.
                if (m_IsNeedChangeOrderQty && m_OrderQtyToQtyParameter_ChangedHandler != null)
                {
                    //关联修改账号设置中的数值
                    m_IsNeedChangeQtyParameter = false;
                    m_OrderQtyToQtyParameter_ChangedHandler(this, null);
                    m_IsNeedChangeQtyParameter = true;
                }
            }
        }
        private long? otherExchOrderQty = 0;
        public long? OtherExchOrderQty
        {
            get { return this.otherExchOrderQty; }
            // Null becomes 0. The amount here is only quantity times OrderPrice, with no lot unit
            // or margin factor. Example: 300 at 2.5 gives OtherExchOrderAmt 750.
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                this.SetProperty(ref otherExchOrderQty, value);
                OtherExchOrderAmt = (double)value * OrderPrice;
            }
        }


        #region 权重配资
        /// <summary>
        /// 权重比
        /// </summary>
        public double WeightRatio
        {
            // Recomputed on every read from UnitGroupDetailInfo.weight_ratio, and 0 when no group
            // detail is set. The backing field only keeps the last value read.
            get
            {
                if (this.UnitGroupDetailInfo == null)
                {
                    this.weightRatio = 0;
                }
                else
                {
                    this.weightRatio = this.UnitGroupDetailInfo.weight_ratio;
                }

                return weightRatio;
            }
        }

        double weightRatio;

        /// <summary>
        /// 折扣指标
        /// </summary>
        public double DiscountCoeffi
        {
            // Falls back to 1 when there is no group detail, so scaling by it leaves a value
            // unchanged. Otherwise it reads discount_coeffi on each get.
            get
            {
                if (this.UnitGroupDetailInfo == null)
                {
                    this.discountCoeffi = 1;
                }
                else
                {
                    this.discountCoeffi = this.UnitGroupDetailInfo.discount_coeffi;
                }

                return discountCoeffi;
            }
        }

        double discountCoeffi;

        double nAVRatio;
        /// <summary>
        /// 权重占总资产总额的百分比
        /// </summary>
        public double NAVRatio
        {
            get { return this.nAVRatio; }
            set
            {
                this.SetProperty(ref nAVRatio, value);
            }
        }
        #endregion

        #region 配资设置
        private double? qtyParameter = 0;
        /// <summary>
        /// 合计委托数量配资
        /// </summary>
        public double? QtyParameter
        {
            get { return this.qtyParameter; }
            // A null value becomes 0, and a value equal to the stored one does nothing: no display
            // refresh and no event. NaN always passes the inequality test, so it is replaced by 0
            // before rounding. An infinite value throws OverflowException at the decimal cast.
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                if (value != this.qtyParameter)
                {
                    if (double.IsNaN((double)value))
                    {
                        value = 0;
                    }
                    // Rounds through decimal to two places with Math.Round's default to-even rule.
                    // Example: 12.345 is stored as 12.34.
                    value = (double)Math.Round((decimal)value.Value, 2);
                    this.SetProperty(ref qtyParameter, value);
                    // Must stay identical to the switch in StrQtyTypeInfo. "绝对金额", "目标市值" and
                    // "绝对保证金" show the value followed by "万", e.g. 12.5 shows as "12.5万". "绝对数量"
                    // and "预留金额" hide the editor and show "/". Any other text, including the
                    // initial "/", shows the value followed by "%", e.g. "30%".
                    switch (StrQtyTypeInfo)
                    {
                        case "绝对金额":
                        case "目标市值":
                        case "绝对保证金":
                            IsNumEnabled = true;
                            IsParameterEdit = Visibility.Visible;
                            StrQtyParameter = qtyParameter.ToString() + "万";
                            break;
                        case "绝对数量":
                        case "预留金额":
                            IsNumEnabled = false;
                            IsParameterEdit = Visibility.Hidden;
                            StrQtyParameter = "/";
                            break;
                        default:
                            IsNumEnabled = true;
                            IsParameterEdit = Visibility.Visible;
                            StrQtyParameter = qtyParameter.ToString() + "%";
                            break;
                    }
                    // Mirrors the guard in OrderQty. m_IsNeedChangeOrderQty is cleared during the
                    // handler, so an OrderQty written by that handler does not call
                    // m_OrderQtyToQtyParameter_ChangedHandler back. A caller can also clear the
                    // public m_IsNeedChangeQtyParameter to write QtyParameter without raising the
                    // event.
                    if (m_IsNeedChangeQtyParameter && m_QtyParameter_ChangedHandler != null)
                    {
                        //需要修改
                        m_IsNeedChangeOrderQty = false;
                        m_QtyParameter_ChangedHandler(this, null);
                        m_IsNeedChangeOrderQty = true;
                    }
                }
            }
        }
        /// <summary>
        /// Starts as "/" and changes only through the two display switches.
        /// </summary>
        string strQtyParameter = "/";
        /// <summary>
        /// 配资设置显示值
        /// </summary>
        public string StrQtyParameter
        {
            get { return strQtyParameter; }
            private set { this.SetProperty(ref strQtyParameter, value); }
        }

        string strQtyTypeInfo = "/";
        /// <summary>
        /// 显示配资设置类型
        /// </summary>
        public string StrQtyTypeInfo
        {
            // Reapplies the display switch with the current qtyParameter, so switching type
            // re-labels the same number. Unlike QtyParameter, it runs even for an unchanged value
            // and raises no event.
            set
            {
                this.SetProperty(ref strQtyTypeInfo, value);
                switch (StrQtyTypeInfo)
                {
                    case "绝对金额":
                    case "目标市值":
                    case "绝对保证金":
                        IsNumEnabled = true;
                        IsParameterEdit = Visibility.Visible;
                        StrQtyParameter = qtyParameter.ToString() + "万";
                        break;
                    case "绝对数量":
                    case "预留金额":
                        IsNumEnabled = false;
                        IsParameterEdit = Visibility.Hidden;
                        StrQtyParameter = "/";
                        break;
                    default:
                        IsNumEnabled = true;
                        IsParameterEdit = Visibility.Visible;
                        StrQtyParameter = qtyParameter.ToString() + "%";
                        break;
                }
            }
            get { return strQtyTypeInfo; }
        }

        /// <summary>
        /// The integer type compared against TYPFundingType in GetNAVByQtyType. Nothing in this
        /// class ties it to StrQtyTypeInfo.
        /// </summary>
        int qtyTypeInfo = 1;
        public int QtyTypeInfo
        {
            set { this.SetProperty(ref qtyTypeInfo, value); }
            get { return qtyTypeInfo; }
        }

        /// <summary>
        /// While false, OrderQty does not raise m_OrderQtyToQtyParameter_ChangedHandler. The
        /// QtyParameter setter clears it only around its own handler call.
        /// </summary>
        bool m_IsNeedChangeOrderQty = true;
        public bool m_IsNeedChangeQtyParameter = true;
        #endregion

        double orderAmt;
        /// <summary>
        /// Normally written by the OrderQty setter as quantity × price × lot unit × margin ratio.
        /// </summary>
        public double OrderAmt
        {
            get { return this.orderAmt; }
            set { this.SetProperty(ref orderAmt, value); }
        }
        double _futuContrcValue;
        public double FutuContrcValue
        {
            get { return this._futuContrcValue; }
            set { this.SetProperty(ref _futuContrcValue, value); }
        }

        double otherExchOrderAmt;
        public double OtherExchOrderAmt
        {
            get { return this.otherExchOrderAmt; }
            set { this.SetProperty(ref otherExchOrderAmt, value); }
        }

        double _OrderPrice;
        /// <summary>
        /// Stores the price without raising PropertyChanged. OrderQty and OtherExchOrderQty read it
        /// only when they are set, so a new price alone leaves OrderAmt, FutuContrcValue and
        /// OtherExchOrderAmt as they were until a quantity is set again.
        /// </summary>
        public double OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                if (_OrderPrice != value)
                {
                    _OrderPrice = value;
                }
            }
        }

        public ulong Index { get; set; }

        #endregion


        #region Model
        AccountModel accountInfo;
        /// <summary>
        /// StockPositionInfo subscribes to and unsubscribes from the OnNAVChange of whatever
        /// AccountInfo is current at that moment.
        /// </summary>
        public AccountModel AccountInfo
        {
            get { return this.accountInfo; }
            set { this.SetProperty(ref accountInfo, value); }
        }

        PositionInfo futuPositionInfo;
        /// <summary>
        /// 期货持仓
        /// </summary>
        public PositionInfo FutuPositionInfo
        {
            get
            {
                return this.futuPositionInfo;
            }
            set
            {
                if (futuPositionInfo != value)
                {
                    this.SetProperty(ref futuPositionInfo, value);
                }
            }
        }

        StockPositionInfoModel stockPositionInfo;
        /// <summary>
        /// 当前选中的交易账户(仅用于此账户与 DataCenter 持仓修改时同步变化)
        /// </summary>
        public StockPositionInfoModel StockPositionInfo
        {
            get { return this.stockPositionInfo; }
            // Removing the handler from the old position and adding it for the new one keeps the
            // NAV subscription paired across swaps. The removal is skipped when the old position
            // was null, which matches the add being skipped when a null position was set.
            // OnNAVChange is assigned with "=" when it has no handlers and with "+=" otherwise.
            // The ratio is set once right away, so it is current before any NAV change arrives.
            set
            {
                if (stockPositionInfo != value)
                {
                    if (stockPositionInfo != null && AccountInfo != null && AccountInfo.OnNAVChange != null)
                    {
                        //更换持仓取消订阅"净资产变动"事件
                        try
                        {
                            // Any exception from the removal is swallowed, so the new position is
                            // still stored.
                            AccountInfo.OnNAVChange -= Get_Hold_nav_ratio;
                        }
                        catch
                        {
                        }
                    }

                    this.SetProperty(ref stockPositionInfo, value);

                    if (stockPositionInfo != null && AccountInfo != null)
                    {
                        //订阅"净资产变动"事件, 同步当前持仓商品的持股比例变动
                        StockPositionInfo.Set_Hold_nav_ratio(GetNAVByQtyType());

                        if (AccountInfo.OnNAVChange == null)
                        {
                            AccountInfo.OnNAVChange = new Action<AccountModel, double>(Get_Hold_nav_ratio);
                        }
                        else
                        {
                            AccountInfo.OnNAVChange += Get_Hold_nav_ratio;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The incoming nav is discarded and replaced by the base chosen by QtyTypeInfo. The ratio
        /// can therefore rest on, say, BeginNAV rather than the NAV that just changed.
        /// </summary>
        private void Get_Hold_nav_ratio(AccountModel sender, double nav)
        {
            nav = GetNAVByQtyType();
            StockPositionInfo.Set_Hold_nav_ratio(nav);
        }

        #region 当前组合折扣信息
        WELVAVEX.Client.DataCenter.UnitGroupDetailModel _UnitGroupDetailInfo;
        /// <summary>
        /// The source for WeightRatio and DiscountCoeffi, set by both constructors from their ugdm
        /// argument.
        /// </summary>
        public WELVAVEX.Client.DataCenter.UnitGroupDetailModel UnitGroupDetailInfo
        {
            get { return _UnitGroupDetailInfo; }
            set { this.SetProperty(ref _UnitGroupDetailInfo, value); }
        }
        #endregion

        #region 市场占比
        double _MarketShare;
        /// <summary>
        /// 假设成交，当前交易账户占市场交易量之百分比
        /// </summary>
        public double MarketShare
        {
            get { return _MarketShare; }
            set { this.SetProperty(ref _MarketShare, value); }
        }

        /// <summary>
        /// 假设成交，当前交易账户占市场交易量之百分比
        /// </summary>
        public void SetMarketShare(double MarketStrikeQty)
        {
            if (stockPositionInfo == null)
            {
                return;
            }
            if (MarketStrikeQty == 0)
            {
                return;
            }
            double q = 0;

            var allitems = DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo().Where(p =>
                    p.StockCodeNo == stockPositionInfo.StockCodeNo &&
                    p.Exch_group_No == accountInfo.Exch_group_No &&
                    p.Product_No == accountInfo.Product_No &&
                    p.AssetAccoNo == accountInfo.AssetAccoNo
                    );
            if (allitems != null)
            {
                q = allitems.Sum<TraderInfoModel>(p => p.Execution_qty);
            }

            MarketShare = (q + OrderQty.GetValueOrDefault()) / MarketStrikeQty;
        }
        #endregion

        #region 账号买入可委托量

        double _AvailableBuyQmt;
        /// <summary>
        /// Read-only and updated only by GetAvailableBuyQmt, so it keeps the last computed value.
        /// </summary>
        public double AvailableBuyQmt
        {
            get { return _AvailableBuyQmt; }
        }
        double m_QtyMinUnit;
        double m_BuyPrice;
        /// <summary>
        /// 账户可委托量
        /// </summary>
        /// <returns></returns>
        public double GetAvailableBuyQmt(double buyPrice, double qtyMinUnit)
        {
            // Buying power is HKAvailable divided by price, rounded down to whole lots. Example:
            // 100000 at 13 with lot 100 gives 7692.3, then floor(76.92) × 100 = 7600. A lot of 0
            // uses 100 instead. A price of 0 returns 0 and writes a debug log of both inputs.
            this.m_QtyMinUnit = qtyMinUnit;
            this.m_BuyPrice = buyPrice;
            if (m_BuyPrice != 0 && qtyMinUnit != 0)
            {
                _AvailableBuyQmt = AccountInfo.HKAvailable / m_BuyPrice;
                _AvailableBuyQmt = Math.Floor(_AvailableBuyQmt / m_QtyMinUnit) * qtyMinUnit;
            }
            else if (m_BuyPrice != 0 && qtyMinUnit == 0)
            {
                m_QtyMinUnit = 100;
                _AvailableBuyQmt = AccountInfo.HKAvailable / m_BuyPrice;
                _AvailableBuyQmt = Math.Floor(_AvailableBuyQmt / m_QtyMinUnit) * m_QtyMinUnit;
            }
            else
            {
                _AvailableBuyQmt = 0;
                LogHelper.Logger.Debug("价格：" + buyPrice + ",qtyMinUnit:" + qtyMinUnit);
            }
            return _AvailableBuyQmt;
        }
        #endregion

        /// <summary>
        /// Set by the constructors before IsBuy, which matters: for futures rows IsBuy never writes
        /// order_dir, so order_dir keeps "1" unless it is set directly.
        /// </summary>
        bool IsFutu = false;

        #region 订单方向

        public bool isBuy = false;
        public bool IsBuy
        {
            get { return isBuy; }
            // Outside futures rows, a buy sets order_dir to "1" and a sell to "2".
            set
            {
                this.SetProperty(ref isBuy, value);

                if (!IsFutu)
                {
                    if (value)
                    {
                        order_dir = "1";
                    }
                    else
                    {
                        order_dir = "2";
                    }
                }
            }
        }

        string _order_dir = "1";
        /// <summary>
        /// 委托方向
        /// 1买入 2卖出
        /// </summary>
        public string order_dir
        {
            get { return this._order_dir; }
            set { this.SetProperty(ref _order_dir, value); }
        }

        /// <summary>
        /// +1 for buy, -1 for sell, taken from IsBuy even on futures rows. getAfterNavRatio uses it
        /// to add or subtract the order's value from holdings.
        /// </summary>
        int dir
        {
            get
            {
                if (!IsBuy)
                {
                    return -1;
                }
                return 1;
            }
        }
        #endregion

        #region 保证金

        double _MarginRatio;
        /// <summary>
        /// 账户持仓该合约的保证金比例
        /// </summary>
        public double MarginRatio
        {
            get { return this._MarginRatio; }
            // 0 means no ratio: the text is blank and OrderAmt treats the ratio as 1. Any other
            // value is shown as a whole percent through "p0", e.g. 0.15 shows as 15 percent, with
            // symbol placement set by the current culture. A new ratio does not recompute OrderAmt
            // until OrderQty is set again.
            set
            {
                this.SetProperty(ref _MarginRatio, value);
                if (value == 0)
                {
                    this.MarginLevelStr = "";
                }
                else
                {
                    this.MarginLevelStr = MarginRatio.ToString("p0");
                }
            }
        }

        string _MarginLevelStr;
        public string MarginLevelStr
        {
            get { return this._MarginLevelStr; }
            set { this.SetProperty(ref _MarginLevelStr, value); }
        }
        #endregion

        #endregion

        #region IsSelect
        bool m_IsMultiChangeItemsIsSelect = false;
        /// <summary>
        /// Sets IsSelect with the mute flag raised, so the selection-changed event is not fired.
        /// This lets many rows be changed at once, and the constructors rely on it before any
        /// handler exists.
        /// </summary>
        public void SetIsSelect(bool isSelect)
        {
            m_IsMultiChangeItemsIsSelect = true;
            this.IsSelect = isSelect;
            m_IsMultiChangeItemsIsSelect = false;
        }
        bool m_isSelect;
        public bool IsSelect
        {
            get { return m_isSelect; }
            // Runs only on an actual change. When the change does not come from SetIsSelect, it
            // notifies the selection handler with null arguments.
            set
            {
                if (m_isSelect != value)
                {
                    this.SetProperty(ref m_isSelect, value);
                    if (m_IsMultiChangeItemsIsSelect)
                    {
                        return;
                    }
                    else
                    {
                        if (m_IsSelected_ChangedHandler != null)
                        {
                            m_IsSelected_ChangedHandler(this, null);
                        }
                    }
                }
            }
        }

        #endregion

        #region IsSelected事件
        /// <summary>
        /// 通知交易账户选中状态已改变
        /// </summary>
        private event EventHandler<AccountEventArg> m_IsSelected_ChangedHandler;
        #endregion

        #region 委托数量编辑事件
        /// <summary>
        /// Raised with null arguments on every OrderQty set. Like the other three events, it can
        /// only be attached through AddEventHandler.
        /// </summary>
        private event EventHandler<AccountEventArg> m_OrderQty_ChangedHandler;
        #endregion

        #region 配资比例事件
        /// <summary>
        /// 配资比例修改事件
        /// </summary>
        private event EventHandler<AccountEventArg> m_QtyParameter_ChangedHandler;
        #endregion

        #region 委托数量改变通知账户设置中的数值Handel
        /// <summary>
        /// 委托数量改变通知账户设置中的数值Handel
        /// </summary>
        private event EventHandler<AccountEventArg> m_OrderQtyToQtyParameter_ChangedHandler;
        #endregion


        /// <summary>
        /// The isBuy argument sets IsBuy and, for non-futures rows, order_dir.
        /// </summary>
        public Account(AccountModel newaccountInfo, bool isSelect, bool isBuy, WELVAVEX.Client.DataCenter.UnitGroupDetailModel ugdm, bool isfutu = false)
        {
            // AccountInfo is assigned first because PinYin and CalcFutuAmt read it. IsFutu must
            // precede IsBuy so that futures rows leave order_dir untouched.
            this.AccountInfo = newaccountInfo;
            this.SetIsSelect(isSelect);
            this.IsFutu = isfutu;
            this.IsBuy = isBuy;
            this.UnitGroupDetailInfo = ugdm;
            this.PinYin = PingYinHelper.GetFirstSpell(AccountInfo.Product_Name);
            if (isfutu)
            {
                AccountInfo.CalcFutuAmt();
            }
        }
        public Account(AccountData newaccountInfo, bool isSelect, bool isBuy, WELVAVEX.Client.DataCenter.UnitGroupDetailModel ugdm, bool isfutu = false)
        {
            // Builds a fresh AccountModel from AccountData: Update and UpdateCpital copy the
            // account and capital data, then the NAV figures are taken from the exchange-group and
            // product Nav blocks.
            AccountInfo = new AccountModel();
            AccountInfo.Update(newaccountInfo);
            AccountInfo.UpdateCpital(newaccountInfo.Capital);
            AccountInfo.NAV = newaccountInfo.ExchGroup.Nav.nav_asset;
            AccountInfo.BeginNAV = newaccountInfo.ExchGroup.Nav.begin_NAV;
            AccountInfo.BeginEvaluNAVAsset = newaccountInfo.ExchGroup.Nav.begin_evalu_nav_asset;
            // Total assets add both debts back onto net assets. Example: 1000000 + 200000 + 50000
            // gives 1250000.
            AccountInfo.AllAsset = newaccountInfo.ExchGroup.Nav.nav_asset + newaccountInfo.ExchGroup.Nav.total_fina_debt + newaccountInfo.ExchGroup.Nav.total_loan_debt;
            AccountInfo.Pd_Nav = newaccountInfo.Product.Nav.nav_asset;
            AccountInfo.PD_Evalu_Nav_Asset = newaccountInfo.Product.Nav.evalu_nav_asset;
            AccountInfo.PD_Begin_Evalu_Nav_Asset = newaccountInfo.Product.Nav.begin_evalu_nav_asset;
            this.SetIsSelect(isSelect);
            this.IsFutu = isfutu;
            this.IsBuy = isBuy;
            this.UnitGroupDetailInfo = ugdm;
            this.PinYin = PingYinHelper.GetFirstSpell(AccountInfo.Product_Name);
            if (isfutu)
            {
                AccountInfo.CalcFutuAmt();
            }
        }

        /// <summary>
        /// 设置当前持仓信息
        /// </summary>
        /// <param name="stockcodeno"></param>
        public void SetPosition(int stockcodeno)
        {
            int t1 = Environment.TickCount;
            // With no account or a stock code of 0, an empty model is attached. That model still
            // passes through the StockPositionInfo setter and its NAV subscription.
            if (AccountInfo == null || stockcodeno == 0)
            {
                StockPositionInfo = new StockPositionInfoModel();
                return;
            }
            // Skips the lookup when the same stock is already attached with Invest_type 1.
            if (stockPositionInfo != null && stockPositionInfo.StockCodeNo == stockcodeno && stockPositionInfo.Invest_type == 1)
                return;
            // A linear scan over all positions. The first record matching the stock, the three
            // account keys and Invest_type 1 wins. When nothing matches, an empty model is
            // attached, so StockPositionInfo is never left null here.
            var allitems = DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
            var items = allitems.FirstOrDefault(p =>
                p.StockCodeNo == stockcodeno &&
                p.Exch_group_No == AccountInfo.Exch_group_No &&
                p.Product_No == AccountInfo.Product_No &&
                p.AssetAccoNo == AccountInfo.AssetAccoNo &&
                p.Invest_type == 1);
            if (items != null)
            {
                StockPositionInfo = items;
            }
            else
            {
                StockPositionInfo = new StockPositionInfoModel();
            }
            int t2 = Environment.TickCount;
            // Logs the elapsed milliseconds taken from the Environment.TickCount difference.
            LogHelper.Logger.Debug("OLDSetPosition耗时:" + (t2 - t1).ToString());
        }

        public void Dispose()
        {
            //手动释放事件
            Dispose(true);
            // Clears the four handler lists, so this row stops calling its subscribers. The
            // finalizer is then suppressed.
            GC.SuppressFinalize(this);
        }

        // 手动控制释放内存函数。 如果disposing为true，就释放所有资源（托管和非托管）；如果为false，则仅释放非托管资源。 
        protected virtual void Dispose(bool disposing)
        {

            // Every clearing step sits under this branch, so the finalizer's Dispose(false)
            // releases nothing.
            if (disposing)
            {
                //释放内存事件
                m_OrderQty_ChangedHandler = null;
                m_IsSelected_ChangedHandler = null;
                m_QtyParameter_ChangedHandler = null;
                m_OrderQtyToQtyParameter_ChangedHandler = null;
            }
        }

        ~Account()
        {
            Dispose(false);
        }

        public void AddEventHandler(AccountEventType type, EventHandler<AccountEventArg> handler)
        {
            // The first handler of a kind is wrapped in a new delegate through handler.Invoke, and
            // later ones are chained with "+=". Adding the same handler twice makes it run twice.
            // Unknown event types are ignored.
            switch (type)
            {
                case AccountEventType.OrderQtyEvent:
                    if (m_OrderQty_ChangedHandler == null)
                    {
                        this.m_OrderQty_ChangedHandler = new EventHandler<AccountEventArg>(handler.Invoke);
                    }
                    else
                    {
                        m_OrderQty_ChangedHandler += handler;
                    }
                    break;
                case AccountEventType.IsSelectEvent:
                    if (m_IsSelected_ChangedHandler == null)
                    {
                        this.m_IsSelected_ChangedHandler = new EventHandler<AccountEventArg>(handler.Invoke);
                    }
                    else
                    {
                        m_IsSelected_ChangedHandler += handler;
                    }
                    break;
                case AccountEventType.QtyParameterEvent:
                    if (m_QtyParameter_ChangedHandler == null)
                    {
                        this.m_QtyParameter_ChangedHandler = new EventHandler<AccountEventArg>(handler.Invoke);
                    }
                    else
                    {
                        m_QtyParameter_ChangedHandler += handler;
                    }
                    break;
                case AccountEventType.OrderQtyEvent2:
                    if (m_OrderQtyToQtyParameter_ChangedHandler == null)
                    {
                        this.m_OrderQtyToQtyParameter_ChangedHandler = new EventHandler<AccountEventArg>(handler.Invoke);
                    }
                    else
                    {
                        m_OrderQtyToQtyParameter_ChangedHandler += handler;
                    }
                    break;
                default:
                    break;
            }
        }

        public double getAfterNavRatio(int qtytype, double lastprice, Int64 orderqty = 0, double rate = 1
            , bool isOtherExch = false, StockPosiData otherExchPosi = null)
        {
            double nav_ratio = 0;
            // With no quantity, this returns the current holding ratio from Set_Hold_nav_ratio.
            // The base is chosen by the qtytype argument, not by QtyTypeInfo, and is scaled by
            // rate. 0 is returned when there is no position.
            if (orderqty == 0)
            {
                switch (qtytype)
                {
                    case (int)TYPFundingType.绝对数量:
                        nav_ratio = stockPositionInfo != null ?
                          stockPositionInfo.Set_Hold_nav_ratio(accountInfo.NAV, rate) : 0;
                        break;
                    case (int)TYPFundingType.期初总值:
                        nav_ratio = stockPositionInfo != null ?
                          stockPositionInfo.Set_Hold_nav_ratio(accountInfo.BeginNAV, rate) : 0;
                        break;
                    case (int)TYPFundingType.期初净值:
                        nav_ratio = stockPositionInfo != null ?
                          stockPositionInfo.Set_Hold_nav_ratio(accountInfo.BeginEvaluNAVAsset, rate) : 0;
                        break;
                    case (int)TYPFundingType.产品期初净值:
                        nav_ratio = stockPositionInfo != null ?
                          stockPositionInfo.Set_Hold_nav_ratio(accountInfo.PD_Begin_Evalu_Nav_Asset, rate) : 0;
                        break;
                    case (int)TYPFundingType.绝对金额:
                    case (int)TYPFundingType.配资产品期初净值:
                        nav_ratio = stockPositionInfo != null ?
                          stockPositionInfo.Set_Hold_nav_ratio(accountInfo.Pd_Nav, rate) : 0;
                        break;
                    default:
                        nav_ratio = stockPositionInfo != null ?
                            stockPositionInfo.Set_Hold_nav_ratio(accountInfo.NAV, rate) : 0;
                        break;
                }
                // For the other exchange, its own RMB market value over the product NAV replaces
                // the ratio computed above.
                if (isOtherExch && otherExchPosi != null)
                {
                    //上海要单独考虑上海的
                    nav_ratio = otherExchPosi.RMBMarketValue / accountInfo.Pd_Nav;
                }
            }
            else
            {
                // Returns 0 when accountInfo.NAV is below 1e-7, which includes zero and negative
                // NAV.
                if (accountInfo.NAV < 0.0000001)
                {
                    nav_ratio = 0;
                }
                else
                {
                    //与委托数量相关的数据
                    double nav = GetNAVByQtyType();

                    // The after-order ratio is (holding + dir × qty × price) × rate over the
                    // QtyTypeInfo base. Example: holding 500000, buy 10000 at 20 and a base of
                    // 10000000 give 0.07; a sell gives 0.03. With no position, the holding counts
                    // as 0.
                    nav_ratio = stockPositionInfo != null ?
                          (stockPositionInfo.Holding_amt * (double)rate + (int)this.dir * orderqty * lastprice * rate)
                          / nav
                          : orderqty * lastprice * rate / nav;  //当无该股持仓时将股票当前持仓量置为0
                    if (isOtherExch && otherExchPosi != null)
                    {
                        //上海要单独考虑上海的
                        nav_ratio = (otherExchPosi.RMBMarketValue + (int)this.dir * orderqty * lastprice * rate)
                          / nav;
                    }
                }
            }
            return nav_ratio;
        }

        /// <summary>
        /// 根据资金类型获取相应的基金净值
        /// </summary>
        /// <returns></returns>
        public double GetNAVByQtyType()
        {
            //与委托数量相关的数据
            double nav = accountInfo.NAV; //资金比例大小相关的净值。(配资与委托数量相乘时，所配置的净值金额）
            // Maps QtyTypeInfo to a NAV figure. 绝对数量 and unrecognised values use NAV, and 绝对金额 and
            // 配资产品期初净值 both use Pd_Nav. getAfterNavRatio's qtytype switch uses the same mapping.
            switch (QtyTypeInfo)
            {
                case (int)TYPFundingType.绝对数量:
                    nav = accountInfo.NAV;
                    break;
                case (int)TYPFundingType.期初总值:
                    nav = accountInfo.BeginNAV;
                    break;
                case (int)TYPFundingType.期初净值:
                    nav = accountInfo.BeginEvaluNAVAsset;
                    break;
                case (int)TYPFundingType.产品期初净值:
                    nav = accountInfo.PD_Begin_Evalu_Nav_Asset;
                    break;
                case (int)TYPFundingType.绝对金额:
                case (int)TYPFundingType.配资产品期初净值:
                    nav = accountInfo.Pd_Nav;
                    break;
                default:
                    nav = accountInfo.NAV;
                    break;
            }
            return nav;
        }

        #region 过期函数
        /// <summary>
        /// 持股比例
        /// </summary>
        [Obsolete("HoldRailo 是过期的,使用 StockPositionInfo.Hold_nav_ratio")]
        public double HoldRailo
        {
            // These are plain stored properties that no other member reads. The Obsolete messages
            // point to the StockPositionInfo members that carry the live figures.
            get { return holdRatio; }
            set { this.SetProperty(ref holdRatio, value); }
        }
        double holdRatio;

        /// <summary>
        /// 持仓数量
        /// </summary>
        [Obsolete("CurrentHoldQty 是过期的,使用 StockPositionInfo.Current_qty")]
        public long CurrentHoldQty
        {
            get { return currentHoldQty; }
            set { this.SetProperty(ref currentHoldQty, value); }
        }
        long currentHoldQty;
        /// <summary>
        /// 持仓金额
        /// </summary>
        [Obsolete("HoldingAmt 是过期的,使用 StockPositionInfo.Holding_amt")]
        public double HoldingAmt
        {
            get { return holdingAmt; }
            set { this.SetProperty(ref holdingAmt, value); }
        }
        double holdingAmt;
        #endregion
    }

    /// <summary>
    /// Carries no data, and every event in Account is raised with null in its place.
    /// </summary>
    public class AccountEventArg : EventArgs
    {
        public AccountEventArg()
        {

        }
    }
}

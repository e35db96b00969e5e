/*
 * Each row holds one account's trading figures, keyed by its product, exchange group and asset
 * account: order quantity and direction, the quantity-type parameter, the loaded stock or futures
 * position, and margin and fund figures. Rows are built from an AccountInfo plus a direction, or
 * from a CommandData record, and the Update overloads refresh them from a later command, another
 * row or a position record. The NotfiyQtyChanged override recomputes the funds shortfall DiffAmt
 * and fires the registered quantity handlers. The QtyParameter setter fires the parameter handler,
 * and the m_IsNeedChange flags stop each handler from starting the other. Positions, accounts,
 * rates and codes are read from the shared data-centre singletons under DC.
 */
using System;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Data.Key;
using TradeBase.BaseInfo;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Behavior;
using System.Windows;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Telerik;
using WELVAVEX.Client.Commom.Helper;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// Inherits the order and command fields (OrderQty, OrderAmt, Dir, StockCodeNo, PdNo,
    /// CommandStatus and others) from BaseTradeModel, then adds account, position and margin state
    /// and the event plumbing that links OrderQty and QtyParameter.
    /// </summary>
    public class AccountItem : BaseTradeModel
    {
        // The command's times and third-party account as the row takes them from its command
        // record (Update): accepted, completed, commanded, entered.
        public object dAcceptorgtime { get; set; }
        public object dComporgtime { get; set; }
        public string dCommtime { get; set; }
        public string dInputtime { get; set; }
        public object ThirdAccInfo { get; set; }

        // The account's algorithm and shareholder-account numbers that the strategy parameters
        // join into their sequence strings; no screen of this part sets them.
        public string CalcAlgoNumber { get; set; }
        public string GDAccountCount { get; set; }

        // The account's seat, asset and fund-account codes that the order model matches
        // positions by, and the exchange and asset-account numbers it matches strategies by;
        // no screen of this part sets them.
        public string SeatNo { get; set; }
        public string AssetNo { get; set; }
        public string FundAccounts { get; set; }
        public int AssetExchNo { get; set; }
        public int Syw_ls { get; set; }

        #region 交易费用相关了

        /// <summary>
        /// Optional callback that takes the newly entered quantity and the current direction and
        /// may return a replacement direction. NotfiyQtyChanged asks it only when the quantity goes
        /// from null or 0 to non-zero. A null callback, or a null result, leaves Direction
        /// unchanged.
        /// </summary>
        public Func<long?, int, int> ReCalcDirection { get; set; }

        /// <summary>
        /// SetViewQty multiplies the calculated quantity by this value whenever OrderPrice is
        /// positive. When OrderPrice is not positive, CommActualLimitPrice is used instead.
        /// </summary>
        private double _allAMT;
        /// <summary>
        /// 总金额，计算最低费之后的总金额
        /// </summary>
        public double AllAMT
        {
            get
            {
                return _allAMT;
            }
            set
            {
                SetProperty(ref _allAMT, value);
            }
        }

        private string _strategyExecBroker;
        public string StrategyExecBroker { get { return _strategyExecBroker; } private set { SetProperty(ref _strategyExecBroker, value); } }

        /// <summary>
        /// A plain field that raises no change notification. The AccountInfo constructors fill it
        /// from the product name through PingYinHelper.GetFirstSpell.
        /// </summary>
        private string pinyin;
        public string PinYin
        {
            get
            {
                return pinyin;
            }
            set
            {
                pinyin = value;
            }
        }

        /// <summary>
        /// Its setter is private, so only the two StrQtyTypeInfo label switches (in the
        /// QtyParameter and StrQtyTypeInfo setters) change it. Amount labels and percentage labels
        /// enable it; the absolute-quantity, reserved-amount and quantity-alignment labels disable
        /// it.
        /// </summary>
        private bool isNumEnabled;
        public bool IsNumEnabled
        {
            get { return isNumEnabled; }
            private set
            {
                SetProperty(ref isNumEnabled, value);

            }
        }


        private Visibility isParameterEdit;
        public Visibility IsParameterEdit
        {
            get
            {
                return isParameterEdit;
            }
            set
            {
                SetProperty(ref isParameterEdit, value);
            }
        }

        /// <summary>
        /// Starts at 1, and the command constructor sets it back to 1.
        /// </summary>
        private int orderOtyMinUnit = 1;
        public int OrderOtyMinUnit
        {
            get { return orderOtyMinUnit; }
            set
            {
                SetProperty(ref orderOtyMinUnit, value);

            }
        }

        /// <summary>
        /// Raises PropertyChanged for OrderQty, then recomputes OrderAmt from CalcOrderQty and
        /// OtherExchOrderAmt from OtherExchQty. Each is multiplied by AllAMT when OrderPrice &gt; 0
        /// and by CommActualLimitPrice otherwise. Example: CalcOrderQty 300, OrderPrice 10.5 and
        /// AllAMT 10.52 give OrderAmt 3156. MarketShare is then recomputed last.
        /// </summary>
        public void SetViewQty()
        {
            OnPropertyChanged("OrderQty");
            OrderAmt = OrderPrice > 0 ? CalcOrderQty.Value * AllAMT : CalcOrderQty.Value * CommActualLimitPrice;
            OtherExchOrderAmt = OrderPrice > 0 ? (long)OtherExchQty * AllAMT : (long)OtherExchQty * CommActualLimitPrice;
            // TotalVolumes is whatever SetTotalVolumes last stored. While it is still 0,
            // SetMarketShare returns without changing MarketShare.
            SetMarketShare(TotalVolumes);
        }

        /// <summary>
        /// Market volume used as the denominator of MarketShare. It starts at 0 and only
        /// SetTotalVolumes changes it.
        /// </summary>
        private double TotalVolumes = 0;

        private double _MarketShare;
        public double MarketShare
        {
            get
            {
                return _MarketShare;
            }
            set
            {
                SetProperty(ref _MarketShare, value);
            }
        }

        /// <summary>
        /// When true, GetAvailableAmt reads the HK-prefixed available funds, and NotfiyQtyChanged
        /// compares OrderAmtRMB against them instead of OrderAmt.
        /// </summary>
        private bool isHK;
        public bool IsHK
        {
            get
            {
                return isHK;
            }
            set
            {
                SetProperty(ref isHK, value);
            }
        }

        /// <summary>
        /// When true, GetAvailableAmt reads the command-level available funds (CommandAvailable or
        /// HKCommandAvailable) instead of the Refer figures.
        /// </summary>
        private bool isCommand;
        public bool IsCommand
        {
            get { return isCommand; }
            set
            {
                SetProperty(ref isCommand, value);


            }
        }


        /// <summary>
        /// 数量聚焦时
        /// </summary>
        protected override void NotfiyQtyChanged()
        {
            // The direction is recalculated only on the move from no quantity (null or 0) to a
            // non-zero one, so editing a quantity that is already non-zero keeps the current
            // direction. Example: the quantity goes from 0 to -500 and ReCalcDirection returns d.
            // Direction becomes d and the stored quantity becomes 500.
            if ((OldOrderQtyValue ?? 0) == 0 && OrderQty != null && OrderQty != 0)
            {
                var tempDir = ReCalcDirection?.Invoke(OrderQty, Direction);
                if (tempDir.HasValue)
                {
                    Direction = tempDir.Value;
                    // The sign has moved into Direction, so the backing field _orderQty is set to
                    // the absolute value through SetProperty.
                    SetProperty(ref _orderQty, Math.Abs(OrderQty.Value));
                }
            }

            // DiffAmt is the amount by which the order exceeds the available funds, and it is
            // never negative. HK rows compare OrderAmtRMB; other rows compare OrderAmt. Example:
            // OrderAmt 120000 with 100000 available gives DiffAmt 20000; with 130000 available it
            // gives 0.
            double availableAmt = GetAvailableAmt();

            if (IsHK && OrderAmtRMB > availableAmt)
            {
                DiffAmt = OrderAmtRMB - availableAmt;
            }
            else if (IsHK)
            {
                DiffAmt = 0;
            }
            else
            {
                if (OrderAmt > availableAmt)
                {
                    DiffAmt = OrderAmt - availableAmt;
                }
                else
                {
                    DiffAmt = 0;
                }
            }

            base.NotfiyQtyChanged();

            // Listeners registered with AccountEventType.OrderQtyEvent are told of every call,
            // with this row as sender and null arguments.
            if (m_OrderQty_ChangedHandler != null)
                m_OrderQty_ChangedHandler(this, null);

            // OrderQtyEvent2 listeners run only when the change did not come from a QtyParameter
            // update, because that setter clears m_IsNeedChangeOrderQty around its own callback.
            // m_IsNeedChangeQtyParameter is cleared while they run, so a QtyParameter they write
            // does not fire the parameter handler back. It is then set to true, whatever its value
            // was before.
            if (m_IsNeedChangeOrderQty && m_OrderQtyToQtyParameter_ChangedHandler != null)
            {
                m_IsNeedChangeQtyParameter = false;
                m_OrderQtyToQtyParameter_ChangedHandler(this, null);
                m_IsNeedChangeQtyParameter = true;
            }
        }

        /// <summary>
        /// Chooses one of four available-fund figures from AccountInfo by IsCommand and IsHK. With
        /// no AccountInfo the result is 0, so any positive order amount becomes a full shortfall in
        /// NotfiyQtyChanged.
        /// </summary>
        private double GetAvailableAmt()
        {
            if (AccountInfo == null)
            {
                return 0;
            }
            if (IsCommand)
            {
                return IsHK ? AccountInfo.HKCommandAvailable : AccountInfo.CommandAvailable;
            }
            else
            {
                return IsHK ? AccountInfo.ReferHKAvailable : AccountInfo.ReferAvailable;
            }

        }

        /// <summary>
        /// Stores the market volume only, without recomputing MarketShare. The new total takes
        /// effect on the next SetViewQty or SetMarketShare call.
        /// </summary>
        public void SetTotalVolumes(double values)
        {
            this.TotalVolumes = values;
        }

        /// <summary>
        /// The share of the given market volume that the account's strike quantities plus the
        /// pending order make up. It returns with MarketShare unchanged when no stock position is
        /// loaded or the volume is 0, so there is no division by zero. Example: StrikeCaptQty 2000,
        /// StrikeReleasQty 0, OrderQty 3000 and MarketStrikeQty 100000 give 0.05. It reads the
        /// stockPositionInfo field directly, so the lazy getter does not create an empty position
        /// here.
        /// </summary>
        public void SetMarketShare(double MarketStrikeQty)
        {
            if (stockPositionInfo == null)
                return;
            if (MarketStrikeQty == 0)
                return;
            double CaptQty = 0;
            // The position is looked up by product, asset account and exchange group plus the code
            // of the currently loaded position. When no record is found, the position side counts
            // as 0.
            StockPosiData posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(accountInfo.ProductNo, accountInfo.AssetAccoNo, accountInfo.ExchGroupNo, stockPositionInfo.StockCodeNo);
            if (posi != null)
                CaptQty = posi.StrikeCaptQty + posi.StrikeReleasQty;

            MarketShare = (CaptQty + OrderQty.Value) / MarketStrikeQty;

        }


        /// <summary>
        /// Recomputed on every read from UnitGroupDetailInfo.weight_ratio, or 0 when no unit-group
        /// detail is set. No change notification follows a change of the detail.
        /// </summary>
        private double weightRatio;
        /// <summary>
        /// 权重比例
        /// </summary>
        public double WeightRatio
        {
            get
            {
                if (UnitGroupDetailInfo != null)
                    weightRatio = UnitGroupDetailInfo.weight_ratio;
                else
                    weightRatio = 0;
                return weightRatio;
            }
        }

        private double _accountWeightRatio;
        /// <summary>
        /// 权重比例
        /// </summary>
        public double AccountWeightRatio
        {
            get
            {
                return _accountWeightRatio;
            }
            set
            {
                SetProperty(ref _accountWeightRatio, value);
            }
        }

        /// <summary>
        /// Recomputed on every read from UnitGroupDetailInfo.discount_coeffi. Without a detail it
        /// is 1, a neutral factor, rather than 0.
        /// </summary>
        private double discountCoeffi;
        /// <summary>
        /// 折算系数
        /// </summary>
        public double DiscountCoeffi
        {
            get
            {
                if (UnitGroupDetailInfo != null)
                    discountCoeffi = UnitGroupDetailInfo.discount_coeffi;
                else
                    discountCoeffi = 1;
                return discountCoeffi;
            }
        }

        private double nAVRatio;
        /// <summary>
        /// 净资产比例
        /// </summary>
        public double NAVRatio
        {
            get { return nAVRatio; }
            set
            {
                SetProperty(ref nAVRatio, value);
            }
        }

        /// <summary>
        /// The quantity-type code last passed to SetPosition or SetPositionHKCommand.
        /// CalcHoldNavRatio reuses it when a position asks for its ratio again.
        /// </summary>
        private int qtyTypeInfo;

        /// <summary>
        /// The setter normalises its input before storing it. Null, NaN and both infinities become
        /// 0, and the value is rounded to two decimals through decimal (Math.Round's default
        /// midpoint-to-even rule). Example: 12.345 becomes 12.34.
        /// </summary>
        private double? qtyParameter = 0;
        /// <summary>
        /// 交易参数
        /// </summary>
        public double? QtyParameter
        {
            get { return qtyParameter; }
            set
            {
                // Null is turned into 0 before the comparison, so clearing a parameter that is
                // already 0 does nothing at all.
                if (!value.HasValue)
                    value = 0;
                // Only a value that differs from the stored one reformats the text and fires the
                // handler. NaN never equals the stored value, so it always gets through this test
                // and is then stored as 0.
                if (value != qtyParameter)
                {
                    if (double.IsNaN((double)value.Value))
                    {
                        value = 0;
                    }


                    if (double.IsInfinity(value.Value))
                    {
                        value = 0;
                    }
                    // Rounding happens after the change test, so a value such as 5.001 against a
                    // stored 5 still passes the test but is stored as 5.0. SetProperty then sees
                    // no change.
                    value = (double)Math.Round((Decimal)value.Value, 2);


                    SetProperty(ref qtyParameter, value);

                    // The same label switch as in the StrQtyTypeInfo setter, here re-rendering
                    // StrQtyParameter with the new number. Amount labels get a 万 suffix, quantity
                    // and reserve labels show '/', and any other label gets '%'. Example: 5 under
                    // 绝对金额 shows '5万'; under an unlisted label it shows '5%'.
                    switch (StrQtyTypeInfo)
                    {
                        case "绝对金额":
                        case "绝对保证金":
                        case "目标市值":
                        case "输入金额按产品净资产向基准产品对齐":
                            IsNumEnabled = true;
                            IsParameterEdit = Visibility.Visible;
                            StrQtyParameter = qtyParameter.ToString() + "万";
                            break;
                        case "绝对数量":
                        case "预留金额":
                        case "输入数量按产品净资产向基准产品对齐":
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

                    // QtyParameterEvent handlers run only while m_IsNeedChangeQtyParameter is
                    // true, so they are skipped when NotfiyQtyChanged is driving the change.
                    // m_IsNeedChangeOrderQty is cleared while they run, so any OrderQty they set
                    // does not reach the OrderQtyEvent2 callback.
                    if (m_IsNeedChangeQtyParameter && m_QtyParameter_ChangedHandler != null)
                    {
                        m_IsNeedChangeOrderQty = false;
                        m_QtyParameter_ChangedHandler(this, null);
                        m_IsNeedChangeOrderQty = true;
                    }
                }
            }
        }

        private string strQtyParameter = "/";
        /// <summary>
        /// 交易参数
        /// </summary>
        public string StrQtyParameter
        {
            get { return strQtyParameter; }
            private set { SetProperty(ref strQtyParameter, value); }
        }

        private string strQtyTypeInfo = "/";
        /// <summary>
        /// 交易类型
        /// </summary>
        public string StrQtyTypeInfo
        {
            get { return strQtyTypeInfo; }
            // The switch runs on every assignment, even when SetProperty sees no change, so
            // StrQtyParameter is always re-rendered from the current qtyParameter. Unlike the
            // QtyParameter setter, this setter fires no handler.
            set
            {
                SetProperty(ref strQtyTypeInfo, value);
                switch (StrQtyTypeInfo)
                {
                    case "绝对金额":
                    case "绝对保证金":
                    case "目标市值":
                    case "输入金额按产品净资产向基准产品对齐":
                        IsNumEnabled = true;
                        IsParameterEdit = Visibility.Visible;
                        StrQtyParameter = qtyParameter.ToString() + "万";
                        break;
                    case "绝对数量":
                    case "预留金额":
                    case "输入数量按产品净资产向基准产品对齐":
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
        }

        /// <summary>
        /// 主键
        /// </summary>
        public ulong Index
        {
            get;
            set;
        }

        /// <summary>
        /// Most position, NAV and debt methods read this field directly instead of the property.
        /// </summary>
        private WELVAVEX.Client.DataCenter.Info.AccountInfo accountInfo;
        public WELVAVEX.Client.DataCenter.Info.AccountInfo AccountInfo
        {
            get { return accountInfo; }
            set
            {
                SetProperty(ref accountInfo, value);
            }
        }

        /// <summary>
        /// Starts as an empty PositionInfo, so it is not null until a caller assigns null.
        /// SetFutuPosition replaces it.
        /// </summary>
        private WELVAVEX.Client.TradingInfo.PositionInfo futuPositionInfo = new PositionInfo();
        public WELVAVEX.Client.TradingInfo.PositionInfo FutuPositionInfo
        {
            get { return futuPositionInfo; }
            set
            {
                if (futuPositionInfo != value)
                {
                    SetProperty(ref futuPositionInfo, value);
                }

            }
        }

        /// <summary>
        /// The field stays null until the getter, a Set*Position method or a constructor creates a
        /// position. Code that reads the field (SetMarketShare, getAfterNavRatio) sees null, while
        /// the getter creates an empty position wired to CalcHoldNavRatio.
        /// </summary>
        private StockPosiInfo stockPositionInfo;
        public StockPosiInfo StockPositionInfo
        {
            get
            {
                if (stockPositionInfo == null)
                {
                    stockPositionInfo = new StockPosiInfo();
                    stockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
                }
                return stockPositionInfo;
            }
            set
            {
                SetProperty(ref stockPositionInfo, value);

            }
        }

        private WELVAVEX.Client.DataCenter.UnitGroupDetailModel _UnitGroupDetailInfo;
        public WELVAVEX.Client.DataCenter.UnitGroupDetailModel UnitGroupDetailInfo
        {
            get { return _UnitGroupDetailInfo; }
            set
            {
                SetProperty(ref _UnitGroupDetailInfo, value);
            }
        }

        /// <summary>
        /// The price and lot size from the last GetAvailableBuyQmt call.
        /// </summary>
        double m_QtyMinUnit = 0;
        double m_BuyPrice = 0;
        double _AvailableBuyQmt = 0;
        /// <summary>
        /// The cached result of the last GetAvailableBuyQmt call. It raises no change notification.
        /// </summary>
        public double AvailableBuyQmt
        {
            get
            {
                return _AvailableBuyQmt;
            }
        }
        /// <summary>
        /// The quantity the HK available funds can buy at buyPrice, rounded down to a whole number
        /// of lots. A lot size of 0 falls back to lots of 100, and a price of 0 gives 0. Example:
        /// HKAvailable 50000, price 12, lot 100: 50000 / 12 = 4166.67, floor(41.67) = 41 lots, so
        /// 4100.
        /// </summary>
        public double GetAvailableBuyQmt(double buyPrice, double qtyMinUnit)
        {
            m_QtyMinUnit = qtyMinUnit;
            m_BuyPrice = buyPrice;
            if (m_BuyPrice != 0 && qtyMinUnit != 0)
            {
                _AvailableBuyQmt = AccountInfo.HKAvailable / m_BuyPrice;
                _AvailableBuyQmt = Math.Floor(_AvailableBuyQmt / m_QtyMinUnit) * qtyMinUnit;
            }
            else if (m_BuyPrice != 0 && qtyMinUnit == 0)
            {
                // The fallback lot is kept in m_QtyMinUnit, so it replaces the 0 that was passed
                // in.
                m_QtyMinUnit = 100;
                _AvailableBuyQmt = AccountInfo.HKAvailable / m_BuyPrice;
                _AvailableBuyQmt = Math.Floor(_AvailableBuyQmt / m_QtyMinUnit) * m_QtyMinUnit;
            }
            else
            {
                _AvailableBuyQmt = 0;
            }
            return _AvailableBuyQmt;
        }

        private bool isPdNavTypeSelected;

        public bool IsPdNavTypeSelected
        {
            get { return isPdNavTypeSelected; }
            set
            {
                if (isPdNavTypeSelected != value)
                    SetProperty(ref isPdNavTypeSelected, value);
            }
        }

        /// <summary>
        /// 融资平仓线
        /// </summary>
        private double _FinaMarginLevel;
        public double FinaMarginLevel
        {
            get
            {
                return _FinaMarginLevel;
            }
            set
            {
                SetProperty(ref _FinaMarginLevel, value);
            }
        }

        /// <summary>
        /// 融券平仓线
        /// </summary>
        private double _LoanMarginLevel;
        public double LoanMarginLevel
        {
            get
            {
                return _LoanMarginLevel;
            }
            set
            {
                SetProperty(ref _LoanMarginLevel, value);
            }
        }

        /// <summary>
        /// 维持担保比例
        /// </summary>
        private double _MaintainingGuaranteeRatio;

        public double MaintainingGuaranteeRatio
        {
            get { return _MaintainingGuaranteeRatio; }
            set
            {
                if (_MaintainingGuaranteeRatio != value)
                    SetProperty(ref _MaintainingGuaranteeRatio, value);
            }
        }

        /// <summary>
        /// 融资负债
        /// </summary>
        private double _FinancingLiabilities;

        public double FinancingLiabilities
        {
            get { return _FinancingLiabilities; }
            set
            {
                if (_FinancingLiabilities != value)
                    SetProperty(ref _FinancingLiabilities, value);
            }
        }

        /// <summary>
        /// 融券负债
        /// </summary>
        private double _MarginDebt;

        public double MarginDebt
        {
            get { return _MarginDebt; }
            set
            {
                if (_MarginDebt != value)
                    SetProperty(ref _MarginDebt, value);
            }
        }

        /// <summary>
        /// 担保品市值
        /// </summary>
        private double _FreeMargin;

        public double FreeMargin
        {
            get { return _FreeMargin; }
            set
            {
                if (_FreeMargin != value)
                    SetProperty(ref _FreeMargin, value);
            }
        }

        private double _AssetAccoFreeMargin;

        public double AssetAccoFreeMargin
        {
            get { return _AssetAccoFreeMargin; }
            set
            {
                if (_AssetAccoFreeMargin != value)
                    SetProperty(ref _AssetAccoFreeMargin, value);
            }
        }

        /// <summary>
        /// Joins the three key numbers with hyphens; for example, product 12, exchange group 3 and
        /// asset account 45 give '12-3-45'.
        /// </summary>
        public string ToAccouString()
        {
            return string.Format("{0}-{1}-{2}", PdNo, ExchGroupNo, AssetAccoNo);
        }

        /// <summary>
        /// 求得计算净资产的参数
        /// </summary>
        /// <param name="navtype"></param>
        /// <returns></returns>
        public double GetNavParam(int navtype, int coNo, int pdNo)
        {
            // Maps a NAV type code to the AccountInfo figure it names, starting from NAV for
            // unlisted codes. Code 27 asks ProductAssetChangeDC for the value of the product
            // passed in pdNo. Codes 15, 16, 17, 19 and 21, which SetPosition handles, are not
            // listed here and so give NAV.
            double result = AccountInfo.NAV;
            switch (navtype)
            {
                case 3:
                    result = AccountInfo.NAV;
                    break;
                case 8:
                    result = AccountInfo.BeginNAV;
                    break;
                case 9:
                    result = AccountInfo.BeginEvaluNAVAsset;
                    break;
                case 10:
                    result = AccountInfo.ProductBeginEvaluNAVAsset;
                    break;
                case 11:
                    result = AccountInfo.ProductNAV;
                    break;
                case 27:
                    result = DC.ProductAssetChangeDC.Ins.GetChangeValueByProductNo(pdNo);
                    break;
                default:

                    break;
            }
            return result;
        }

        /// <summary>
        /// These column-visibility flags are set by SetDFKVisi each time Direction is assigned;
        /// their public setters also let callers change them.
        /// </summary>
        private bool _isRZFZ;
        public bool IsRZFZ
        {
            get { return _isRZFZ; }
            set
            {
                SetProperty(ref _isRZFZ, value);
            }
        }

        private bool _isRQFZ;
        public bool IsRQFZ
        {
            get { return _isRQFZ; }
            set
            {
                SetProperty(ref _isRQFZ, value);
            }
        }

        private bool _isRZBZJBL;
        public bool IsRZBZJBL
        {
            get { return _isRZBZJBL; }
            set
            {
                SetProperty(ref _isRZBZJBL, value);
            }
        }

        private bool _isRQBZJBL;
        public bool IsRQBZJBL
        {
            get { return _isRQBZJBL; }
            set
            {
                SetProperty(ref _isRQBZJBL, value);
            }
        }

        private bool _isKYBZJ;
        public bool IsKYBZJ
        {
            get { return _isKYBZJ; }
            set
            {
                SetProperty(ref _isKYBZJ, value);
            }
        }

        private bool _isKYSL;
        public bool IsKYSL
        {
            get { return _isKYSL; }
            set
            {
                SetProperty(ref _isKYSL, value);
            }
        }

        private bool _isKYJE;
        public bool IsKYJE
        {
            get { return _isKYJE; }
            set
            {
                SetProperty(ref _isKYJE, value);
            }
        }

        /// <summary>
        /// Set by the constructors. When true, the Direction setter leaves order_dir and IsBuy
        /// alone. Both constructors assign Direction before IsFutu, so order_dir and IsBuy are
        /// filled at construction even for futures rows.
        /// </summary>
        private bool IsFutu;

        /// <summary>
        /// 根据dir类型设置DFK列的显示。
        /// </summary>
        private void SetDFKVisi()
        {
            // Each listed direction code switches on one ratio or debt column and one
            // available-figure column. Code 5 shows IsRZBZJBL and IsKYBZJ; codes 6 and 24 show
            // IsRQBZJBL and IsKYBZJ; code 7 shows IsRZFZ and IsKYSL; codes 8 and 25 show IsRQFZ
            // and IsKYJE.
            switch (this.Direction)
            {
                case 5:
                    IsRZFZ = false;
                    IsRQFZ = false;
                    IsRZBZJBL = true;
                    IsRQBZJBL = false;
                    IsKYBZJ = true;
                    IsKYSL = false;
                    IsKYJE = false;
                    break;
                case 6:
                case 24:
                    IsRZFZ = false;
                    IsRQFZ = false;
                    IsRZBZJBL = false;
                    IsRQBZJBL = true;

                    IsKYBZJ = true;
                    IsKYSL = false;
                    IsKYJE = false;
                    break;
                case 7:
                    IsRZFZ = true;
                    IsRQFZ = false;
                    IsRZBZJBL = false;
                    IsRQBZJBL = false;
                    IsKYBZJ = false;
                    IsKYSL = true;
                    IsKYJE = false;
                    break;
                case 8:
                case 25:
                    IsRZFZ = false;
                    IsRQFZ = true;
                    IsRZBZJBL = false;
                    IsRQBZJBL = false;
                    IsKYBZJ = false;
                    IsKYSL = false;
                    IsKYJE = true;
                    break;
                default:
                    IsRZFZ = false;
                    IsRZBZJBL = true;
                    IsRQBZJBL = false;
                    IsKYBZJ = true;
                    IsKYSL = false;
                    IsKYJE = false;
                    break;
            }
        }


        /// <summary>
        /// 设置股票的净负债
        /// </summary>
        /// <param name="stockCodeNo"></param>
        public void SetStockDebt(int stockCodeNo)
        {
            // Sets MarginDebt to the OrderDebtQty of the margin position for this account and
            // code; the key's last two parts are the fixed values 1 and 2. No AccountInfo, code 0
            // or no position found gives 0.
            if (AccountInfo == null || stockCodeNo == 0)
            {
                MarginDebt = 0;
                return;
            }
            RzrqPosiData posi = DC.PosiDC.Ins.RzrqPosi.FastFindFirst(new RzrqPosiKey(AccountInfo.ProductNo, AccountInfo.AssetAccoNo, AccountInfo.ExchGroupNo, stockCodeNo, 1, 2));

            if (posi != null)
            {
                MarginDebt = posi.OrderDebtQty;
            }
            else
            {
                MarginDebt = 0;
            }
        }

        /// <summary>
        /// 设置融资负债金额
        /// </summary>
        public void SetAmtDebt()
        {
            if (AccountInfo == null)
            {
                FinancingLiabilities = 0;
                return;
            }
            // Sums OrderDebtAmt over every margin position of this account whose DebtType is 1.
            // Positions with a null Account are skipped, and no match gives 0. The search scans
            // all margin positions through FindAll rather than a keyed lookup.
            FinancingLiabilities = DC.PosiDC.Ins.RzrqPosi.FindAll((o) =>
            {
                return o.Account != null && o.DebtType == 1 && o.Account.Product.No == AccountInfo.ProductNo && o.Account.AssetAccount.No == AccountInfo.AssetAccoNo && o.Account.ExchGroup.No == AccountInfo.ExchGroupNo;
            }).Sum(p => p.OrderDebtAmt);
        }

        #endregion

        private bool isBuy = false;

        public bool IsBuy
        {
            get { return isBuy; }
            set
            {
                SetProperty(ref isBuy, value);
            }
        }

        /// <summary>
        /// Defaults to "1". For rows that are not futures rows, the Direction setter overwrites it
        /// with the direction code as text.
        /// </summary>
        private string _orderdir = "1";

        /// <summary>
        /// 买卖标识.1为买入，2为卖出
        /// </summary>
        public string order_dir
        {
            get { return _orderdir; }
            set
            {
                SetProperty(ref _orderdir, value);
            }
        }

        /// <summary>
        /// 买卖方向：买入为1，卖出为-1，其他为0
        /// </summary>
        public int dir
        {
            // A sign derived from Direction through the DirectionConst sets. getAfterNavRatio
            // multiplies the order by it, so codes in neither set add nothing to the holding.
            get
            {
                if (DirectionConst.PositiveDir.Contains(this.Direction))
                    return 1;
                if (DirectionConst.NegativeDir.Contains(this.Direction))
                    return -1;
                return 0;
            }
        }

        private int _orderDir;
        public int OrderDir
        {
            get
            {
                return _orderDir;
            }
            set
            {
                SetProperty(ref _orderDir, value);
            }
        }

        private int _contrcDir;
        public int ContrcDir
        {
            get
            {
                return _contrcDir;
            }
            set
            {
                SetProperty(ref _contrcDir, value);
            }
        }

        private int _hedgeType;
        public int HedgeType
        {
            get
            {
                return _hedgeType;
            }
            set
            {
                SetProperty(ref _hedgeType, value);
            }
        }
        private int _accountGroupNo;
        /// <summary>
        /// 自建组的所属账户组。
        /// </summary>
        public int AccountGroupNo
        {
            get
            {
                return _accountGroupNo;
            }
            set
            {
                SetProperty(ref _accountGroupNo, value);
            }
        }

        private int _direction;

        /// <summary>
        /// Every assignment, even of an unchanged value, copies the value into Dir and reruns
        /// SetDFKVisi. For rows that are not futures rows, it also rewrites order_dir and sets
        /// IsBuy true only for codes in DirectionConst.PositiveDir.
        /// </summary>
        public int Direction
        {
            get
            {
                return _direction;

            }
            set
            {
                SetProperty(ref _direction, value);
                Dir = value;
                SetDFKVisi();
                if (!IsFutu)
                {
                    order_dir = this.Direction.ToString();

                    if (DirectionConst.PositiveDir.Contains(value))
                        IsBuy = true;
                    else
                        IsBuy = false;
                }
            }
        }

        /// <summary>
        /// 供多组合交易时选中中，发出事件前，设置是否选中
        /// </summary>
        /// <param name="isSelect"></param>
        public void SetIsSelect(bool isSelect)
        {
            // Sets the flag around the IsSelect assignment so that the IsSelectEvent handlers are
            // skipped, then clears it. Deselecting still zeroes OrderQty and DiffAmt.
            m_IsMultiChangeItemsIsSelect = true;
            IsSelect = isSelect;
            m_IsMultiChangeItemsIsSelect = false;
        }
        private bool m_IsMultiChangeItemsIsSelect;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect
        {
            get
            {
                return _isSelect;
            }
            set
            {
                // Deselecting always clears OrderQty and DiffAmt, so an unselected row carries no
                // order amount and no shortfall.
                SetProperty(ref _isSelect, value);
                if (!value)
                {

                    OrderQty = 0;
                    DiffAmt = 0;
                }
                // The IsSelectEvent handlers fire on every assignment, including one that leaves
                // the value unchanged, unless SetIsSelect is doing the assignment.
                if (!m_IsMultiChangeItemsIsSelect && m_IsSelected_ChangedHandler != null)
                    m_IsSelected_ChangedHandler(this, null);
            }
        }

        string QtyUnit;


        private string _pdExgpAssetCodeStr;

        public string PdExgpAssetCodeStr
        {
            get { return _pdExgpAssetCodeStr; }
            set
            {
                SetProperty(ref _pdExgpAssetCodeStr, value);
            }
        }
        int CommandType;
        int TargetType;
        bool _isSelect = false;

        private int _minUnit;

        public int MinUnit
        {
            get
            {
                return _minUnit;
            }
            set
            {
                SetProperty(ref _minUnit, value);
            }
        }

        /// <summary>
        /// 显示状态
        /// </summary>
        public int DispStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// 显示权限
        /// </summary>
        public int DispOpor
        {
            get;
            private set;
        }

        /// <summary>
        /// 委托价格非最优价格档比例，用来灰掉系统下单价和限价委托价
        /// </summary>
        public double CommNoLimitPriceRatio { get; internal set; }
        /// <summary>
        /// 账户
        /// </summary>
        public string StockAccount
        {
            // Filled only by SetStockAcco.
            get; private set;
        }

        /// <summary>
        /// Computed by CalcTodaySecuTotalPandl.
        /// </summary>
        private double todaySecuTotalPandl;
        /// <summary>
        /// 产品盈亏
        /// </summary>
        public double TodaySecuTotalPandl
        {
            get
            {
                return todaySecuTotalPandl;
            }
            set
            {
                SetProperty(ref todaySecuTotalPandl, value);
            }
        }

        /// <summary>
        /// 子单回报防空单下限（含）
        /// </summary>
        public int SubOrderQryMin
        {
            get; set;
        }

        /// <summary>
        /// 子单回报防空下限（含）
        /// </summary>
        public double SubOrderQty
        {
            get; set;
        }

        /// <summary>
        /// 子单回报防空单上限（含）
        /// </summary>
        public int SubOrderQryMax
        {
            get; set;
        }

        /// <summary>
        /// 子单回报防空单下限（含）
        /// </summary>
        public decimal SubOrderAmountMin
        {
            get; set;
        }

        /// <summary>
        /// 子单回报防空单上限（含）
        /// </summary>
        public decimal SubOrderAmountMax
        {
            get; set;
        }

        /// <summary>
        /// These three strategy fields are copied from the command record. Each constructor or
        /// Update pass turns them, with the code info, into CommandStrategyRemark through
        /// StrategyParamParseHelper.
        /// </summary>
        public string strategy_exec_broker
        {
            get; set;
        }

        public string target_strategy_type
        {
            get; set;
        }

        public string target_strategy_param
        {
            get; set;
        }

        private string _accountGroupName;

        public string AccountGroupName
        {
            get
            {
                return _accountGroupName;
            }
            set
            {
                SetProperty(ref _accountGroupName, value);
            }
        }

        private string _CommandStrategyRemark;
        public string CommandStrategyRemark
        {
            get
            {
                return _CommandStrategyRemark;
            }
            set
            {
                SetProperty(ref _CommandStrategyRemark, value);
            }
        }


        /// <summary>
        /// Private handler lists reached only through AddEventHandler, RemoveHandler and Dispose.
        /// Each handler is invoked with this row as sender and null arguments.
        /// </summary>
        private event EventHandler<AccountEventArg> m_OrderQty_ChangedHandler;

        private event EventHandler<AccountEventArg> m_IsSelected_ChangedHandler;

        private event EventHandler<AccountEventArg> m_QtyParameter_ChangedHandler;


        private bool m_IsNeedChangeOrderQty = true; //当通过ordQty改变时，不需要通知交易参数改变了。
        /// <summary>
        /// Public, unlike its partner flag. NotfiyQtyChanged sets it to true after the
        /// OrderQtyEvent2 callback whatever it was before, so a false set from outside lasts only
        /// until that callback next runs.
        /// </summary>
        public bool m_IsNeedChangeQtyParameter = true;

        /// <summary>
        /// 数量通知改变时。
        /// </summary>
        private event EventHandler<AccountEventArg> m_OrderQtyToQtyParameter_ChangedHandler;

        /// <summary>
        /// Shows ProductName instead of ExchGroupName when the global
        /// ConfigDataCenter.IsNotShowExchangeGroup setting is on. No change notification is raised
        /// when the setting or either name changes.
        /// </summary>
        public string ExchShowName
        {
            get
            {
                if (ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    return ProductName;
                }
                else
                {
                    return ExchGroupName;
                }
            }
        }

        /// <summary>
        /// Leaves AccountInfo and the positions unset. GetAvailableAmt then gives 0, and the
        /// StockPositionInfo getter creates an empty position.
        /// </summary>
        public AccountItem() { }

        /// <summary>
        /// 新建账户项
        /// </summary>
        /// <param name="newaccountInfo"></param>
        /// <param name="isSelect"></param>
        /// <param name="ugdm"></param>
        /// <param name="direction"></param>
        /// <param name="isfutu">是否期货交易</param>
        public AccountItem(AccountInfo newaccountInfo, bool isSelect, UnitGroupDetailModel ugdm, int direction, bool isfutu = false)
        {
            // Direction is assigned first, which also fills Dir, the column flags, order_dir and
            // IsBuy. An account of type AccountType.专户 changes InvestType from its default 1 to
            // 10, and SetPosition later uses that value in its position lookup.
            this.Direction = direction;
            this.AssetAccoType = newaccountInfo.AssetAccoType;
            if (AssetAccoType == (int)AccountType.专户)
            {
                InvestType = 10;
            }
            this.AccountInfo = newaccountInfo;
            this.SetIsSelect(isSelect);
            IsFutu = isfutu;
            this.UnitGroupDetailInfo = ugdm;
            PinYin = PingYinHelper.GetFirstSpell(AccountInfo.ProductName);
            if (AccountInfo != null)
            {
                PdNo = AccountInfo.ProductNo;
                ExchGroupNo = accountInfo.ExchGroupNo;

                AssetAccoNo = accountInfo.AssetAccoNo;
                ProductName = accountInfo.ProductName;
                ExchGroupName = accountInfo.ExchGroupName;
                AssetAccountName = accountInfo.AssetAccoName;
                this.Nav = accountInfo.NAV;
                this.BeginEvaluNAVAsset = accountInfo.BeginEvaluNAVAsset;
                this.ExterCommFlag = accountInfo.ExterCommFlag;
                this.CommNoLimitPriceRatio = newaccountInfo.CommNoLimitPriceRatio;
                // AssetChange holds the description text from ProductAssetChangeDC for the
                // product; UpdateAssetChange refreshes it later.
                AssetChange = DC.ProductAssetChangeDC.Ins.GetChangeDescByProductNo(AccountInfo.ProductNo);
            }
            this.AssetAccoType = newaccountInfo.AssetAccoType;
            SetPdExgpAccoCode();
        }

        /// <summary>
        /// /新建账户项
        /// </summary>
        /// <param name="newaccountInfo"></param>
        /// <param name="isSelect"></param>
        /// <param name="direction"></param>
        /// <param name="isfutu">是否期货交易</param>
        public AccountItem(AccountInfo newaccountInfo, bool isSelect, int direction, bool isfutu = false)
        {
            // Same steps as the constructor above except that no unit-group detail is set, so
            // WeightRatio reads 0 and DiscountCoeffi reads 1.
            this.Direction = direction;
            this.AssetAccoType = newaccountInfo.AssetAccoType;
            if (AssetAccoType == (int)AccountType.专户)
            {
                InvestType = 10;
            }
            this.AccountInfo = newaccountInfo;
            this.SetIsSelect(isSelect);
            IsFutu = isfutu;

            PinYin = PingYinHelper.GetFirstSpell(AccountInfo.ProductName);
            if (AccountInfo != null)
            {
                PdNo = AccountInfo.ProductNo;
                ExchGroupNo = accountInfo.ExchGroupNo;
                AssetAccoNo = accountInfo.AssetAccoNo;
                ProductName = accountInfo.ProductName;
                ExchGroupName = accountInfo.ExchGroupName;
                AssetAccountName = accountInfo.AssetAccoName;
                this.Nav = accountInfo.NAV;
                this.BeginEvaluNAVAsset = accountInfo.BeginEvaluNAVAsset;
                this.ExterCommFlag = accountInfo.ExterCommFlag;
                this.CommNoLimitPriceRatio = newaccountInfo.CommNoLimitPriceRatio;
                AssetChange = DC.ProductAssetChangeDC.Ins.GetChangeDescByProductNo(AccountInfo.ProductNo);
            }
            this.AssetAccoType = newaccountInfo.AssetAccoType;
            SetPdExgpAccoCode();
        }
        /// <summary>
        /// The invest type passed to SetPosition's position lookup. It is 1 unless a constructor
        /// finds the 专户 account type and sets 10; the command constructor sets it back to 1.
        /// </summary>
        public int InvestType = 1;//默认自营
        /// <summary>
        /// 计算本账户参与净资产计算时的净资产比例。
        /// </summary>
        /// <param name="stockcodeno"></param>
        public void CalcHoldNavRatio(int stockcodeno)
        {
            // Handed to the StockPosiInfo objects this class creates as their CalcHoldNavRatio. It
            // reruns SetPosition with the quantity type from the previous call, so a position can
            // refresh its ratio with only a code.
            SetPosition(stockcodeno, qtyTypeInfo);
        }
        /// <summary>
        /// 设置期货持仓
        /// </summary>
        /// <param name="codeNo"></param>
        /// <param name="exchNo"></param>
        /// <param name="lngshtType">多空类型</param>
        public void SetFutuPosition(int codeNo, int exchNo, int lngshtType, int hedgeType)
        {

            // Finds the account's hold code for the exchange and hedge type, then the futures
            // position for the code, hold code, long/short type and hedge type. A missing position
            // resets FutuPositionInfo to empty. A missing account or hold code leaves the previous
            // FutuPositionInfo in place.
            AccountData acco = DC.AccountDC.Ins.FindAccount(PdNo, AssetAccoNo, ExchGroupNo);
            if (acco != null)
            {
                HoldCode hold = acco.AssetAccount.HoldCodeList.FirstOrDefault(o => o.ExchNo == exchNo && o.HedgeType == hedgeType);
                if (hold != null)
                {
                    FutuPosiData futuPosiData = DC.PosiDC.Ins.FutuPosi.FastFindFirst(new FutuPosiKey(PdNo, AssetAccoNo, ExchGroupNo, codeNo, hold.No, lngshtType, hedgeType));
                    if (futuPosiData != null)
                    {
                        FutuPositionInfo = new PositionInfo(futuPosiData);
                    }
                    else
                    {
                        FutuPositionInfo = new PositionInfo();
                    }
                }
            }

        }

        /// <summary>
        /// Loads or refreshes the stock position for a code and recomputes its ratio against the
        /// base that QtyTypeInfo selects.
        /// </summary>
        public void SetPosition(int stockcodeno, int QtyTypeInfo)
        {
            // SetPositionHKCommand runs first and may already load this code's position, looked up
            // without the invest type. If that is a Normal position for the same code, the check
            // further down only refreshes its ratios and returns. Otherwise the lookup below
            // filters by InvestType.
            SetPositionHKCommand(stockcodeno, QtyTypeInfo);

            qtyTypeInfo = QtyTypeInfo;

            // No account or code 0 leaves an empty position wired to CalcHoldNavRatio, and
            // OriginalHoldingAmt is not updated.
            if (AccountInfo == null || stockcodeno == 0)
            {
                StockPositionInfo = new StockPosiInfo();
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
                return;
            }

            if (stockPositionInfo == null)
            {
                StockPositionInfo = new StockPosiInfo();
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
            }

            double nav = 0;
            // Chooses the base for the ratio by quantity-type code: 11 and 21 share ProductNAV,
            // and unlisted codes fall back to NAV. Example: code 17 with AllAsset 2000000 makes
            // the position's ratio relative to 2000000.
            switch (QtyTypeInfo)
            {
                case 3:
                    nav = stockPositionInfo != null ? accountInfo.NAV : 0;
                    break;
                case 8:
                    nav = stockPositionInfo != null ? accountInfo.BeginNAV : 0;
                    break;
                case 9:
                    nav = stockPositionInfo != null ? accountInfo.BeginEvaluNAVAsset : 0;
                    break;
                case 10:
                    nav = stockPositionInfo != null ? accountInfo.ProductBeginEvaluNAVAsset : 0;
                    break;
                case 11:
                case 21:
                    nav = stockPositionInfo != null ? accountInfo.ProductNAV : 0;
                    break;
                case 15:
                    nav = stockPositionInfo != null ? accountInfo.FirstAsset : 0;
                    break;
                case 16:
                    nav = stockPositionInfo != null ? accountInfo.ProductFirstAsset : 0;
                    break;
                case 17:
                    nav = stockPositionInfo != null ? accountInfo.AllAsset : 0;
                    break;
                case 19:
                    nav = stockPositionInfo != null ? accountInfo.PdAllAsset : 0;
                    break;
                default:
                    nav = stockPositionInfo != null ? accountInfo.NAV : 0;
                    break;
            }

            // A Normal position already loaded for the same code is kept, and only its
            // HoldNavRatio and the value from Set_Hold_nav_ratio are recomputed against the new
            // base. No new lookup is made, and OriginalHoldingAmt is left as it was.
            if (stockPositionInfo != null && stockPositionInfo.StockCodeNo == stockcodeno && stockPositionInfo.InvsetType == (int)InvestProp.Normal)
            {
                stockPositionInfo.HoldNavRatio = stockPositionInfo.GetNavRatio(nav);
                stockPositionInfo.Set_Hold_nav_ratio(nav, 0);
                return;
            }

            // When the lookup finds no record, a zero-quantity position is built for the code so
            // the row still shows a ratio.
            StockPosiData posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(accountInfo.ProductNo, accountInfo.AssetAccoNo, accountInfo.ExchGroupNo, stockcodeno, InvestType);
            if (posi != null)
            {
                //查询到持仓。
                StockPositionInfo = new StockPosiInfo(posi, nav);
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
            }
            else
            {
                //查询不到申报项。
                StockPositionInfo = new StockPosiInfo(stockcodeno, nav, accountInfo);//默认持仓数量为0.
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;//持仓项
            }
            // OriginalHoldingAmt takes the new position's HoldingAmt, while the RMB figure stays
            // inside the position.
            OriginalHoldingAmt = stockPositionInfo.HoldingAmt;
        }

        /// <summary>
        /// 【登记扩展增加】设置持仓
        /// </summary>
        /// <param name="stockcodeno"></param>
        /// <param name="QtyTypeInfo"></param>
        public void SetPositionHKCommand(int stockcodeno, int QtyTypeInfo)
        {
            // Returns without changing anything if the code is unknown to CodeDC, which leaves the
            // position to SetPosition's own lookup. Otherwise it mirrors SetPosition, but looks
            // the position up without an invest type.
            var codeInfo = DC.CodeDC.Ins.FastFindFirst(stockcodeno)?.CodeInfo;
            if (codeInfo == null)
                return;
            qtyTypeInfo = QtyTypeInfo;
            if (AccountInfo == null || codeInfo.CodeNo == 0)
            {
                StockPositionInfo = new StockPosiInfo();
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
                return;
            }
            if (stockPositionInfo == null)
            {
                StockPositionInfo = new StockPosiInfo();
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
            }

            double nav = 0;
            switch (QtyTypeInfo)
            {
                case 3:
                    nav = stockPositionInfo != null ? accountInfo.NAV : 0;
                    break;
                case 8:
                    nav = stockPositionInfo != null ? accountInfo.BeginNAV : 0;
                    break;
                case 9:
                    nav = stockPositionInfo != null ? accountInfo.BeginEvaluNAVAsset : 0;
                    break;
                case 10:
                    nav = stockPositionInfo != null ? accountInfo.ProductBeginEvaluNAVAsset : 0;
                    break;
                case 11:
                case 21:
                    nav = stockPositionInfo != null ? accountInfo.ProductNAV : 0;
                    break;
                case 15:
                    nav = stockPositionInfo != null ? accountInfo.FirstAsset : 0;
                    break;
                case 16:
                    nav = stockPositionInfo != null ? accountInfo.ProductFirstAsset : 0;
                    break;
                case 17:
                    nav = stockPositionInfo != null ? accountInfo.AllAsset : 0;
                    break;
                case 19:
                    nav = stockPositionInfo != null ? accountInfo.PdAllAsset : 0;
                    break;
                default:
                    nav = stockPositionInfo != null ? accountInfo.NAV : 0;
                    break;
            }
            if (stockPositionInfo != null && stockPositionInfo.StockCodeNo == codeInfo.CodeNo && stockPositionInfo.InvsetType == (int)InvestProp.Normal)
            {
                stockPositionInfo.HoldNavRatio = stockPositionInfo.GetNavRatio(nav);
                stockPositionInfo.Set_Hold_nav_ratio(nav, 0);
                return;
            }


            // Any exception from the lookup is caught and treated as no position, which then
            // yields a zero-quantity position for the code.
            StockPosiData posi = null;
            try
            {
                posi = DC.PosiDC.Ins.StockPosi.FastFindFirst(accountInfo.ProductNo, accountInfo.AssetAccoNo, accountInfo.ExchGroupNo, stockcodeno);
            }
            catch
            {

            }
            if (posi != null)
            {
                StockPositionInfo = new StockPosiInfo(posi, nav);
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
            }
            else
            {
                StockPositionInfo = new StockPosiInfo(codeInfo.CodeNo, nav, accountInfo);
                StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
            }
            OriginalHoldingAmt = stockPositionInfo.HoldingAmt;
        }

        /// <summary>
        /// Builds the '+'-joined code text from the first account record that matches this row's
        /// three numbers. It scans the accounts with FindAll; with no match, PdExgpAssetCodeStr
        /// keeps its previous value.
        /// </summary>
        public void SetPdExgpAccoCode()
        {
            var accountItem = DC.AccountDC.Ins.FindAll((o) => { return o.Product.No == AccountInfo.ProductNo && o.ExchGroup.No == AccountInfo.ExchGroupNo && o.AssetAccount.No == AccountInfo.AssetAccoNo; }).FirstOrDefault();
            if (accountItem == null)
            {
                return;
            }
            PdExgpAssetCodeStr = accountItem.Product.Code + "+" + accountItem.AssetAccount.AccoCode + "+" + accountItem.ExchGroup.Code;//产品交易组合代码+资产账户代码+通道代码
        }


        /// <summary>
        /// Builds a command row. It fills code details, then account and position data from the
        /// data centres, then the static command fields, reads the target ratio from the remark
        /// JSON, and runs Update(CommandData) for the quantities and statuses. The row starts
        /// selected through the IsSelect property.
        /// </summary>
        public AccountItem(CommandData newInfo, long calcelOrdeQty, bool isSelected)
        {
            orderOtyMinUnit = 1;
            InvestType = 1;
            qtyParameter = 0;
            strQtyParameter = "/";
            strQtyTypeInfo = "/";
            m_IsNeedChangeOrderQty = true;
            m_IsNeedChangeQtyParameter = true;
            futuPositionInfo = new PositionInfo();
            _orderdir = "1";
            IsSelect = true;

            // Code fields are filled only when the record carries a code. Without one StockCodeNo
            // stays 0, and the position lookup below is made with code 0.
            if (newInfo.Code != null)
            {
                this.StockCodeNo = newInfo.Code.CodeInfo.CodeNo;
                this.StockCode = newInfo.Code.CodeInfo.StockCode;
                this.StockType = newInfo.Code.CodeInfo.StockType;
                this.StockName = newInfo.Code.CodeInfo.StockName;
                this.ExchangeNo = newInfo.Code.CodeInfo.ExchangeNo;
                this.AssetType = newInfo.Code.CodeInfo.AssetType;
                this.Precision = newInfo.Code.CodeInfo.Precision;
                this.StepPrice = newInfo.Code.CodeInfo.StepPrice;
                this.MinUnit = newInfo.Code.CodeInfo.MinUnit;
                // A unit text that is exactly empty falls back to 股; a null unit stays null.
                QtyUnit = newInfo.Code.CodeInfo.StockUnit;
                if (QtyUnit == "")
                {
                    QtyUnit = "股";
                }

                ExchCrncyType = newInfo.Code.CodeInfo.CurrencyType;
            }
            // AccountInfo is built from the account record stored under the command's product,
            // asset account and exchange group.
            AccountInfo = new AccountInfo(DC.AccountDC.Ins.FastFindFirst(new AccountKey(newInfo.ProductNo, newInfo.AssetAccoNo, newInfo.ExchGroupNo)));
            StockPositionInfo = new StockPosiInfo(DC.PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(newInfo.ProductNo, newInfo.AssetAccoNo, newInfo.ExchGroupNo, StockCodeNo)));
            StockPositionInfo.CalcHoldNavRatio = CalcHoldNavRatio;
            ComboCode = newInfo.ComboCode;
            // ComboName is filled only when the combo lookup finds a record.
            CombInfoData info = DC.CombInfoDC.Ins.FastFindFirst(ComboCode == null ? "" : ComboCode);
            if (info != null)
            {
                ComboName = info.CombName;
            }
            // CurrQty, Nav, HoldingAmt and OriginalHoldingAmt are seeded from the freshly loaded
            // account and position before SetNavRatio runs.
            CurrQty = StockPositionInfo.CurrentQty;
            Nav = AccountInfo.NAV;
            HoldingAmt = StockPositionInfo.RMBHoldingAmt;
            OriginalHoldingAmt = stockPositionInfo.HoldingAmt;
            SetNavRatio();

            AssetAccoNo = newInfo.AssetAccoNo;
            AssetAccountName = newInfo.AssetAccountName;
            AssetAccoType = newInfo.AssetAccoType;
            ComboCode = newInfo.ComboCode;
            Dir = newInfo.CommDir;
            Direction = newInfo.CommDir;
            ContrcDir = newInfo.ContrcDir;
            HedgeType = newInfo.HedgeType;
            CommandID = newInfo.CommandId;
            CommandType = newInfo.CommandType;
            TargetType = newInfo.TargetType;
            BatchNo = newInfo.BatchNo;
            PdNo = newInfo.ProductNo;
            ProductName = newInfo.ProductName;
            ExchGroupNo = newInfo.ExchGroupNo;
            ExchGroupName = newInfo.ExchGroupName;
            RemarkInfo = newInfo.CommRemarkInfo;
            ExterCommFlag = newInfo.ExterCommFlag;
            dAcceptorgtime = newInfo.AcceptOrgTime;
            dComporgtime = newInfo.CompleteOrgTime;
            // Date and time strings are joined with no separator.
            dCommtime = $"{newInfo.CommandDate}{newInfo.CommandTime}";
            dInputtime = $"{newInfo.InputDate}{newInfo.InputTime}";
            ThirdAccInfo = newInfo.ThirdAccInfo;

            strategy_exec_broker = newInfo.strategy_exec_broker;
            target_strategy_type = newInfo.target_strategy_type;
            target_strategy_param = newInfo.target_strategy_param;

            // IsAimRatio is true only when the remark JSON's 方向 field reads 目标. Only then is the
            // 数量参数 field parsed and divided by 100; for example, '35' becomes 0.35. A value
            // double.Parse cannot read throws here.
            IsAimRatio = JSONHelper.ReadValueFromJSON("方向", RemarkInfo) == "目标";
            var str = JSONHelper.ReadValueFromJSON("数量参数", RemarkInfo);
            if (!string.IsNullOrWhiteSpace(str) && IsAimRatio)
            {
                _aimParam = double.Parse(str) / 100;
            }
            // Update also sets CommandStrategyRemark from a CodeDC lookup. The lines below set it
            // again, preferring the record's own code info when the record carries one.
            Update(newInfo);
            CodeInfo codeInfo = null;
            if (newInfo != null && newInfo.Code != null && newInfo.Code.CodeInfo != null)
            {
                codeInfo = newInfo.Code.CodeInfo;
            }
            else
            {
                // Without code info on the record, the code is looked up by exchange and stock
                // code; a failed lookup passes null to the parser.
                codeInfo = DC.CodeDC.Ins.FastFindFirst(ExchangeNo, StockCode)?.CodeInfo;
            }
            CommandStrategyRemark = StrategyParamParseHelper.GetStrategyParamString(codeInfo, strategy_exec_broker, target_strategy_type, target_strategy_param);
        }

        /// <summary>
        /// Copies the parts of a command that change over time: quantities, prices, dates,
        /// statuses, operators and strategy fields.
        /// </summary>
        public void Update(CommandData newInfo)
        {
            CancelQty = Convert.ToInt64(newInfo.CancelQty);
            StrategyCaptQty = newInfo.StrategyCaptQty;
            StrategyOrderQty = newInfo.StrategyOrderQty;
            LimitPrice = newInfo.LimitPrice;
            CommandQty = Convert.ToInt64(newInfo.CommandQty);
            CommOrderQty = Convert.ToInt64(newInfo.OrderQty);

            MarginCommandQty = newInfo.MarginCommandQty;
            MarginOrderQty = newInfo.MarginOrderQty;
            MarginCancelQty = newInfo.MarginCancelQty;
            CommandAmt = newInfo.CommandAmt;
            CommandBeginDate = newInfo.BeginDate;
            CommandBeginTime = newInfo.BeginTime;
            CommandEndDate = newInfo.EndDate;
            CommandEndTime = newInfo.EndTime;
            CommandDate = newInfo.CommandDate;
            CommandTime = newInfo.CommandTime;
            CommandCompleteDate = newInfo.CompleteDate;
            CommandCompleteTime = newInfo.CompleteTime;
            FrozenAmt = newInfo.FrozenAmt;
            ExecutionAmt = newInfo.ExecutionAmt;
            ExecutionQty = Convert.ToInt64(newInfo.ExecutionQty);
            ExecutionPrice = newInfo.ExecutionAvgPrice;

            // For futures codes with a positive MinUnit, the average price is divided by MinUnit;
            // for example, 120000 with MinUnit 10 gives 12000.
            if (newInfo.Code != null && newInfo.Code.CodeInfo != null && newInfo.Code.CodeInfo.IsFutu && newInfo.Code.CodeInfo.MinUnit > 0)
            {
                ExecutionPrice = ExecutionPrice / newInfo.Code.CodeInfo.MinUnit;
            }

            // The rate comes from HKRateDC for this account, exchange and command direction. For
            // example, ExecutionPrice 10 at rate 0.92 gives ExecutionPriceRMB 9.2.
            double rate = DC.HKRateDC.Ins.GetRate(new AccountKey(PdNo, AssetAccoNo, ExchGroupNo), ExchangeNo, newInfo.CommDir);
            ExecutionPriceRMB = ExecutionPrice * rate;

            ExecutionStatus = newInfo.ExecutionStatus;
            CommApprStatus = newInfo.ApprStatus;
            CommandStatus = newInfo.CommandStatus;

            CommandOperator = newInfo.OperatorNo;
            CommandOperatorName = newInfo.OporatorName;
            CommandExecutor = newInfo.CommExecutor;
            CommandExecutorName = newInfo.CommandExecutorName;
            CommandOperWay = newInfo.CommOperWay;
            DispOpor = newInfo.DispOpor;
            DispStatus = newInfo.DispStatus;
            CommCompleFlag = newInfo.CompleFlag;
            ExterCommFlag = newInfo.ExterCommFlag;



            // Executed quantity over commanded quantity; for example, 300 of 1000 gives 0.3.
            DealRatio = (double)ExecutionQty / (double)CommandQty;
            // Shows executed/ordered/commanded quantities, for example '300/500/1000'.
            StrTemp = newInfo.ExecutionQty + "/" + newInfo.OrderQty + "/" + newInfo.CommandQty;
            // The average amount per executed unit; a quantity at or near 0 gives 0 instead of a
            // division.
            if (ExecutionQty > 0.0000001)
            {
                AvgExecutionAmt = ExecutionAmt / ExecutionQty;
            }
            else
            {
                AvgExecutionAmt = 0;
            }

            // A command in status "7" is flagged invalid and its pending OrderQty is cleared.
            // CommandExeEnable also refuses that status.
            Commandvalidate = CommandStatus != "7";
            OrderQty = Commandvalidate ? OrderQty : 0;

            strategy_exec_broker = newInfo.strategy_exec_broker;
            target_strategy_type = newInfo.target_strategy_type;
            target_strategy_param = newInfo.target_strategy_param;
            CodeInfo codeInfo = DC.CodeDC.Ins.FastFindFirst(ExchangeNo, StockCode)?.CodeInfo;
            CommandStrategyRemark = StrategyParamParseHelper.GetStrategyParamString(codeInfo, strategy_exec_broker, target_strategy_type, target_strategy_param);
        }

        /// <summary>
        /// 用另一账户项更新指令信息
        /// </summary>
        /// <param name="newInfo"></param>
        public void Update(AccountItem newInfo)
        {
            // Copies another row's command state, including its OrderQty and RemarkInfo. Unlike
            // Update(CommandData), it does not copy the operator and executor fields, StrTemp,
            // CommOrderQty or Commandvalidate, and it takes the rate for the other row's
            // Direction.
            OrderQty = newInfo.OrderQty;
            CancelQty = newInfo.CancelQty;
            StrategyCaptQty = newInfo.StrategyCaptQty;
            StrategyOrderQty = newInfo.StrategyOrderQty;
            LimitPrice = newInfo.LimitPrice;
            CommandQty = newInfo.CommandQty;
            MarginCommandQty = newInfo.MarginCommandQty;
            MarginOrderQty = newInfo.MarginOrderQty;
            MarginCancelQty = newInfo.MarginCancelQty;
            CommandAmt = newInfo.CommandAmt;
            CommandBeginDate = newInfo.CommandBeginDate;
            CommandBeginTime = newInfo.CommandBeginTime;
            CommandEndDate = newInfo.CommandEndDate;
            CommandEndTime = newInfo.CommandEndTime;
            CommandDate = newInfo.CommandDate;
            CommandTime = newInfo.CommandTime;
            CommandCompleteDate = newInfo.CommandCompleteDate;
            CommandCompleteTime = newInfo.CommandCompleteTime;
            FrozenAmt = newInfo.FrozenAmt;
            ExecutionAmt = newInfo.ExecutionAmt;
            ExecutionQty = newInfo.ExecutionQty;
            ExecutionPrice = newInfo.ExecutionPrice;

            // Same RMB conversion as in Update(CommandData), with the other row's Direction as the
            // direction.
            double rate = DC.HKRateDC.Ins.GetRate(new AccountKey(PdNo, AssetAccoNo, ExchGroupNo), ExchangeNo, newInfo.Direction);
            ExecutionPriceRMB = ExecutionPrice * rate;

            ExecutionStatus = newInfo.ExecutionStatus;
            CommApprStatus = newInfo.CommApprStatus;
            CommandStatus = newInfo.CommandStatus;
            CommandOperWay = newInfo.CommandOperWay;
            DispOpor = newInfo.DispOpor;
            DispStatus = newInfo.DispStatus;
            CommCompleFlag = newInfo.CommCompleFlag;
            ExterCommFlag = newInfo.ExterCommFlag;

            DealRatio = (double)ExecutionQty / (double)CommandQty;
            RemarkInfo = newInfo.RemarkInfo;
            if (ExecutionQty > 0.0000001)
            {
                AvgExecutionAmt = ExecutionAmt / ExecutionQty;
            }
            else
            {
                AvgExecutionAmt = 0;
            }

            strategy_exec_broker = newInfo.strategy_exec_broker;
            target_strategy_type = newInfo.target_strategy_type;
            target_strategy_param = newInfo.target_strategy_param;
            CodeInfo codeInfo = DC.CodeDC.Ins.FastFindFirst(ExchangeNo, StockCode)?.CodeInfo;
            CommandStrategyRemark = StrategyParamParseHelper.GetStrategyParamString(codeInfo, strategy_exec_broker, target_strategy_type, target_strategy_param);
        }

        /// <summary>
        /// 实时更新【账户持仓】合同号
        /// </summary>
        /// <param name="newInfo"></param>
        public void Update(StockPosiData newInfo)
        {

            // Pushes a position record into the row's holding figures. HoldingAmt takes
            // RMBMarketValue and OriginalHoldingAmt the unconverted MarketValue. SetNavRatio runs
            // before the position object itself is updated.
            CurrQty = newInfo.HoldQty;
            HoldingAmt = newInfo.RMBMarketValue;
            OriginalHoldingAmt = newInfo.MarketValue;
            SetNavRatio();
            if (StockPositionInfo == null)
            {
                StockPositionInfo = new StockPosiInfo(newInfo);
                StockPositionInfo.UpdateLastPrice();//更新最新价格。
            }
            else
            {
                StockPositionInfo.UpdateStockPosiData(newInfo);
            }
        }

        public void UpdateAssetChange()
        {
            // Reads AccountInfo without a null check, so the row needs an account first.
            AssetChange = DC.ProductAssetChangeDC.Ins.GetChangeDescByProductNo(AccountInfo.ProductNo);
        }

        /// <summary>
        /// A command can be executed only when its status is none of "3", "4", "6" and "7" and
        /// OrderQty is not 0 or below.
        /// </summary>
        public bool CommandExeEnable()
        {
            if (CommandStatus == "7" || CommandStatus == "6" || CommandStatus == "4" || CommandStatus == "3")
            {
                return false;
            }
            if (OrderQty <= 0)
            {
                return false;
            }
            return true;



        }

        #region 释放资源

        #region 注册数量被调用事件

        /// <summary>
        /// Each event type has its own private handler list. A handler is appended unless
        /// GetInvocationList already holds an equal delegate, and unknown types are ignored. The
        /// first registration stores handler.Invoke, a delegate that wraps the handler.
        /// </summary>
        public void AddEventHandler(AccountEventType type, EventHandler<AccountEventArg> handler)
        {
            switch (type)
            {
                case AccountEventType.OrderQtyEvent:
                    if (m_OrderQty_ChangedHandler == null)
                        m_OrderQty_ChangedHandler = handler.Invoke;
                    else if (!m_OrderQty_ChangedHandler.GetInvocationList().Contains(handler))
                        m_OrderQty_ChangedHandler += handler;
                    break;
                case AccountEventType.IsSelectEvent:
                    if (m_IsSelected_ChangedHandler == null)
                        m_IsSelected_ChangedHandler = handler.Invoke;
                    else if (!m_IsSelected_ChangedHandler.GetInvocationList().Contains(handler))
                        m_IsSelected_ChangedHandler += handler;
                    break;
                case AccountEventType.QtyParameterEvent:
                    if (m_QtyParameter_ChangedHandler == null)
                        m_QtyParameter_ChangedHandler = handler.Invoke;
                    else if (!m_QtyParameter_ChangedHandler.GetInvocationList().Contains(handler))
                        m_QtyParameter_ChangedHandler += handler;
                    break;
                case AccountEventType.OrderQtyEvent2:
                    if (m_OrderQtyToQtyParameter_ChangedHandler == null)
                        m_OrderQtyToQtyParameter_ChangedHandler = handler.Invoke;
                    else if (!m_OrderQtyToQtyParameter_ChangedHandler.GetInvocationList().Contains(handler))
                        m_OrderQtyToQtyParameter_ChangedHandler += handler;
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// 移除委托数量变动通知
        /// </summary>
        public void RemoveHandler()
        {
            // Clears all four handler lists by calling the single-type overload once for each
            // type.
            RemoveHandler(AccountEventType.IsSelectEvent);
            RemoveHandler(AccountEventType.OrderQtyEvent);
            RemoveHandler(AccountEventType.OrderQtyEvent2);
            RemoveHandler(AccountEventType.QtyParameterEvent);
        }

        /// <summary>
        /// 移除委托数量变动通知
        /// </summary>
        public void RemoveHandler(AccountEventType type)
        {
            switch (type)
            {
                case AccountEventType.OrderQtyEvent:
                    if (m_OrderQty_ChangedHandler != null)
                    {
                        // GetInvocationList returns a copied array, so removing entries from the
                        // event while looping over that array does not disturb the loop. The list
                        // ends up null.
                        foreach (var d in m_OrderQty_ChangedHandler.GetInvocationList())
                        {
                            m_OrderQty_ChangedHandler -= d as EventHandler<AccountEventArg>;
                        }
                    }
                    break;
                case AccountEventType.IsSelectEvent:
                    if (m_IsSelected_ChangedHandler != null)
                    {
                        foreach (var d in m_IsSelected_ChangedHandler.GetInvocationList())
                        {
                            m_IsSelected_ChangedHandler -= d as EventHandler<AccountEventArg>;
                        }
                    }
                    break;
                case AccountEventType.QtyParameterEvent:
                    if (m_QtyParameter_ChangedHandler != null)
                    {
                        foreach (var d in m_QtyParameter_ChangedHandler.GetInvocationList())
                        {
                            m_QtyParameter_ChangedHandler -= d as EventHandler<AccountEventArg>;
                        }
                    }
                    break;
                case AccountEventType.OrderQtyEvent2:
                    if (m_OrderQtyToQtyParameter_ChangedHandler != null)
                    {
                        foreach (var d in m_OrderQtyToQtyParameter_ChangedHandler.GetInvocationList())
                        {
                            m_OrderQtyToQtyParameter_ChangedHandler -= d as EventHandler<AccountEventArg>;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion



        /// <summary>
        /// 对界面对象的释放。
        /// </summary>
        public void Dispose()
        {
            // Drops all four handler lists, so the row no longer holds references to its listeners
            // or their targets.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //进行对象事件的解绑，防止产品过多占用。
                m_OrderQty_ChangedHandler = null;
                m_IsSelected_ChangedHandler = null;
                m_QtyParameter_ChangedHandler = null;
                m_OrderQtyToQtyParameter_ChangedHandler = null;
            }
        }

        ~AccountItem()
        {
            // With disposing false nothing is released, so the finalizer has no effect on the
            // handler lists.
            Dispose(false);
        }

        #endregion
        /// <summary>
        /// The position's weight in a chosen base after an order. With orderqty 0 it returns the
        /// current ratio from GetNavRatio. Code 27 picks the base from the product's
        /// ProductChangeItem (1 to 5, otherwise NAV) and returns 0 when the product has no change
        /// record. With a non-zero order it adds dir × orderqty × lastprice × rate to the RMB
        /// holding and divides by the base.
        /// </summary>
        public double getAfterNavRatio(int qtytype, double lastprice, long orderqty = 0, double rate = 1)
        {
            double result = 0;
            if (orderqty == 0)
            {
                switch (qtytype)
                {
                    case 3:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.NAV) ?? 0;
                        break;
                    case 8:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.BeginNAV) ?? 0;
                        break;
                    case 9:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.BeginEvaluNAVAsset) ?? 0;
                        break;
                    case 10:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.ProductBeginEvaluNAVAsset) ?? 0;
                        break;
                    case 11:
                    case 21:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.ProductNAV) ?? 0;
                        break;
                    case 15:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.FirstAsset) ?? 0;
                        break;
                    case 16:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.ProductFirstAsset) ?? 0;
                        break;
                    case 17:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.AllAsset) ?? 0;
                        break;
                    case 19:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.PdAllAsset) ?? 0;
                        break;
                    case 27:
                        ProductAssetChangeData data = DC.ProductAssetChangeDC.Ins.FastFindFirst(accountInfo.ProductNo);
                        if (data == null)
                        {
                            return 0;
                        }
                        else
                        {
                            switch (data.ProductChangeItem)
                            {
                                case 1:
                                    result = stockPositionInfo?.GetNavRatio(accountInfo.ProductNAV) ?? 0;
                                    break;
                                case 2:
                                    result = stockPositionInfo?.GetNavRatio(accountInfo.PdAllAsset) ?? 0;
                                    break;
                                case 3:
                                    result = stockPositionInfo?.GetNavRatio(accountInfo.ProductFirstAsset) ?? 0;
                                    break;
                                case 4:
                                    result = stockPositionInfo?.GetNavRatio(accountInfo.ProductEvaluNAVAsset) ?? 0;
                                    break;
                                case 5:
                                    result = stockPositionInfo?.GetNavRatio(accountInfo.ProductBeginEvaluNAVAsset) ?? 0;
                                    break;
                                default:
                                    result = stockPositionInfo?.GetNavRatio(accountInfo.NAV) ?? 0;
                                    break;
                            }
                        }
                        break;
                    default:
                        result = stockPositionInfo?.GetNavRatio(accountInfo.NAV) ?? 0;
                        break;
                }
            }
            else
            {
                // A non-positive value of the base that qtytype selects gives 0.
                {
                    double nav = accountInfo.NAV;
                    // This switch has no case 27, so with a non-zero order that code uses NAV as
                    // the base.
                    switch (qtytype)
                    {
                        case 3:
                            nav = accountInfo.NAV;
                            break;
                        case 8:
                            nav = accountInfo.BeginNAV;
                            break;
                        case 9:
                            nav = accountInfo.BeginEvaluNAVAsset;
                            break;
                        case 10:
                            nav = accountInfo.ProductBeginEvaluNAVAsset;
                            break;
                        case 11:
                        case 21:
                            nav = accountInfo.ProductNAV;
                            break;
                        case 15:
                            nav = accountInfo.FirstAsset;
                            break;
                        case 16:
                            nav = accountInfo.ProductFirstAsset;
                            break;
                        case 17:
                            nav = accountInfo.AllAsset;
                            break;
                        case 19:
                            nav = accountInfo.PdAllAsset;
                            break;
                        default:
                            nav = accountInfo.NAV;
                            break;
                    }
                    // Example: holding 200000, dir 1, 1000 units at 10 with rate 1 and base
                    // 1000000 give (200000 + 10000) / 1000000 = 0.21; with dir -1 it gives 0.19.
                    // Without a loaded position only the order amount is used, and it is not
                    // multiplied by dir.
                    result = nav < 0.0000001 ? 0 : stockPositionInfo != null ? (stockPositionInfo.RMBHoldingAmt + dir * orderqty * lastprice * rate) / nav : orderqty * lastprice * rate / nav;
                }
            }
            return result;
        }

        /// <summary>
        /// Day profit of this account's Normal A-share positions. It is the current holdings at
        /// last price, minus the opening holdings at last price, minus buy strike amounts plus
        /// fees, plus sell strike amounts less fees. Example: 1000 held against 800 at open at
        /// price 10 gives 2000. A buy of 200 for 1980 with fee 5 costs 1985, and with no sells the
        /// result is 15.
        /// </summary>
        public void CalcTodaySecuTotalPandl()
        {
            var posData = DC.PosiDC.Ins.StockPosi.AllData();
            double? result1 = posData?.Where(o => o.Account.Product.No == PdNo && o.Account.AssetAccount.No == AssetAccoNo && o.Account.ExchGroup.No == ExchGroupNo && o.InvestType == (int)InvestProp.Normal && o.Code.CodeInfo.StockType == (int)SecuType.A股)
                .Sum(o => o.HoldQty * DC.QuotationDC.Instance.GetLastPrice(o.ExchNo.Value, o.StockCode, 5000));

            double? result2 = posData?.Where(o => o.Account.Product.No == PdNo && o.Account.AssetAccount.No == AssetAccoNo && o.Account.ExchGroup.No == ExchGroupNo && o.InvestType == (int)InvestProp.Normal && o.Code.CodeInfo.StockType == (int)SecuType.A股)
                .Sum(o => o.BeginHoldQty * DC.QuotationDC.Instance.GetLastPrice(o.ExchNo.Value, o.StockCode, 5000));
            double? result3 = DC.StrikeDC.Secu.AllData()?.Where(o => o.ProductNo == PdNo && o.AssetAccoNo == AssetAccoNo && o.ExchGroupNo == ExchGroupNo &&
            o.OrderDir == OpOrderDir.OD_Buy).Sum(o => o.ExecutionAmt + o.AllFare);
            double? result4 = DC.StrikeDC.Secu.AllData()?.Where(o => o.ProductNo == PdNo && o.AssetAccoNo == AssetAccoNo && o.ExchGroupNo == ExchGroupNo &&
            o.OrderDir == OpOrderDir.OD_Sell).Sum(o => o.ExecutionAmt - o.AllFare);

            // A null from either data source counts as 0 in the total.
            TodaySecuTotalPandl = (!result1.HasValue ? 0 : (double)result1) - (!result2.HasValue ? 0 : (double)result2) - (!result3.HasValue ? 0 : (double)result3) + (!result4.HasValue ? 0 : (double)result4);
        }

        /// <summary>
        /// 设置证券资金账号
        /// </summary>
        public string SetStockAcco(int? exchno)
        {
            // Returns the stock account of this account's hold code for the exchange. A null
            // exchange, or 0 in any of the three key numbers, gives empty text. When no hold code
            // matches, the StockAccount stored earlier is returned unchanged.
            if (exchno == null)
            {
                return "";
            }

            if (PdNo == 0 || AssetAccoNo == 0 || ExchGroupNo == 0)
                return "";
            var accountData = DC.AccountDC.Ins.FastFindFirst(new AccountKey(PdNo, AssetAccoNo, ExchGroupNo));

            if (accountData != null && accountData.AssetAccount != null)
            {
                if (accountData.AssetAccount.HoldCodeList != null)
                {
                    if (accountData.AssetAccount.HoldCodeList.Count > 0)
                    {
                        var holdCode = accountData.AssetAccount.HoldCodeList.FirstOrDefault(p => p.ExchNo == exchno);
                        if (holdCode != null)
                        {
                            StockAccount = holdCode.StockAcco;
                        }
                    }
                }
            }
            return StockAccount;
        }

        /// <summary>
        /// AccountInfo.StringName, or empty text when no account is set.
        /// </summary>
        public override string ToString()
        {
            if (AccountInfo == null)
            {
                return "";
            }
            else
            {
                return AccountInfo.StringName;
            }
        }
    }


}

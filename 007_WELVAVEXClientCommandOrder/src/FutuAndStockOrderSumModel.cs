/*
 * Holds one bindable summary row for a paired futures and stock order batch: batch number,
 * contract, directions, quantities, deal values, accounts, products and exchange groups. Most
 * properties store through Prism's SetProperty, which raises PropertyChanged so bound views
 * refresh. Setting FutuDealMarketValue, SpotDealMarketValue or ReplaceCash recomputes DealPanKou
 * and ConsultPanKou. The inputs are the deal values, replacement cash times basket count, the
 * contract unit looked up by ContractCode, and the open remainder of matching orders in the
 * futures and stock trading data centers. calcPanKou and calcPanKouForAuto run the same
 * computation on demand with other order filters.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// Each notifying setter checks for a change before calling SetProperty, and the name string
    /// passed must equal the property name for bindings to pick it up. The waste, cancel and strike
    /// quantity properties below are plain auto-properties, so setting them raises no
    /// PropertyChanged.
    /// </summary>
    public class FutuAndStockOrderSumModel : BindableBase
    {
        public bool isAutoOrder = false; //是否自动指令Model，自动指令时的套保比例是系统计算的
        /// <summary>
        /// Batch key for the spread calculations: calcPanKouOnChange and calcPanKou compare it with
        /// each order's Batch_no, and calcPanKouForAuto compares it with Command_Batch_no. Changing
        /// it does not recompute the spreads; they use whatever value it holds when a recalculation
        /// runs.
        /// </summary>
        private Int32 _OrderBatchNo;
        /// <summary>
        /// 订单批次号(后台生成)
        /// </summary>
        public Int32 OrderBatchNo
        {
            get { return _OrderBatchNo; }
            set
            {
                if (this._OrderBatchNo != value)
                    this.SetProperty<Int32>(ref this._OrderBatchNo, value, "OrderBatchNo");
            }
        }

        /// <summary>
        /// Looked up with GetContractCodeInfo in every spread calculation; a code with no entry, or
        /// one whose Contract_unit is 0, yields DealPanKou and ConsultPanKou of 0. Setting it alone
        /// triggers no recalculation.
        /// </summary>
        private String _ContractCode;
        /// <summary>
        /// 合约代码
        /// </summary>
        public String ContractCode
        {
            get { return _ContractCode; }
            set
            {
                if (this._ContractCode != value)
                    this.SetProperty<String>(ref this._ContractCode, value, "ContractCode");
            }

        }


        private String _HedgeType;
        /// <summary>
        /// 套保方式
        /// </summary>
        public String HedgeType
        {
            get { return _HedgeType; }
            set
            {
                if (this._HedgeType != value)
                    this.SetProperty<String>(ref this._HedgeType, value, "HedgeType");
            }

        }


        /// <summary>
        /// A value of -1 stops the ContractNum, DealPanKou and ConsultPanKou setters from
        /// refreshing their Show strings, which then keep their earlier text.
        /// </summary>
        private Int32 _FutuDirection;
        /// <summary>
        /// 【期】方向
        /// </summary>
        public Int32 FutuDirection
        {
            get { return _FutuDirection; }
            set
            {
                if (this._FutuDirection != value)
                    this.SetProperty<Int32>(ref this._FutuDirection, value, "FutuDirection");
            }
        }


        private Int32 _OpenClose;
        /// <summary>
        /// 开平方向
        /// </summary>
        public Int32 OpenClose
        {
            get { return _OpenClose; }
            set
            {
                if (this._OpenClose != value)
                    this.SetProperty<Int32>(ref this._OpenClose, value, "OpenClose");
            }
        }

        private Double _ContractNum;
        /// <summary>
        /// 合约数量
        /// </summary>
        public Double ContractNum
        {
            get { return _ContractNum; }
            set
            {
                if (this._ContractNum != value)
                    this.SetProperty<Double>(ref this._ContractNum, value, "ContractNum");
                // ShowContractNum is refreshed on every assignment, even when the value is
                // unchanged, using the default ToString, so 5 becomes "5" and 2.5 becomes "2.5"
                // with the current culture's decimal separator. Because FutuDirection is read at
                // this point, its value at the time ContractNum is assigned decides whether the
                // text is updated.
                if (FutuDirection != -1) //期货方向是平仓时，合约数量为-1 平仓全部时的飞单率计算用
                    ShowContractNum = _ContractNum.ToString();
            }
        }

        /// <summary>
        /// Text form of ContractNum, filled by the ContractNum setter; it is null until first set
        /// and keeps its previous value while FutuDirection is -1.
        /// </summary>
        private String _ShowContractNum;
        public String ShowContractNum
        {
            get { return _ShowContractNum; }
            set
            {
                if (this._ShowContractNum != value)
                    this.SetProperty<String>(ref this._ShowContractNum, value, "ShowContractNum");
            }
        }

        private String _OrderState;
        /// <summary>
        /// 状态
        /// </summary>
        public String OrderState
        {
            get { return _OrderState; }
            set
            {
                if (this._OrderState != value)
                    this.SetProperty<String>(ref this._OrderState, value, "OrderState");
            }
        }


        /// <summary>
        /// 期货废单手数
        /// </summary>
        public Double FutuWasteQty
        { set; get; }
        /// <summary>
        /// 期货撤单手数
        /// </summary>
        public Double FutuCancelQty
        { set; get; }
        /// <summary>
        /// 期货成交手数
        /// </summary>
        public Double FutuStrikeQty
        { set; get; }


        /// <summary>
        /// 现货委托手数
        /// </summary>
        public Double SpotOrderQty
        { set; get; }
        /// <summary>
        /// 现货废单手数
        /// </summary>
        public Double SpotWasteQty
        { set; get; }
        /// <summary>
        /// 现货撤单手数
        /// </summary>
        public Double SpotCancelQty
        { set; get; }
        /// <summary>
        /// 现货成交手数
        /// </summary>
        public Double SpotStrikeQty
        { set; get; }

        private Double _OrderNum;
        /// <summary>
        /// 委托
        /// </summary>
        public Double OrderNum
        {
            get { return _OrderNum; }
            set
            {
                if (this._OrderNum != value)
                {
                    this.SetProperty<Double>(ref this._OrderNum, value, "OrderNum");
                }
            }
        }


        private Double _DealVolume;
        /// <summary>
        /// 成交
        /// </summary>
        public Double DealVolume
        {
            get { return _DealVolume; }
            set
            {
                if (this._DealVolume != value)
                {
                    this.SetProperty<Double>(ref this._DealVolume, value, "DealVolume");
                }
            }
        }

        /// <summary>
        /// The backing field has no leading underscore; the name string "Cancel_qty" passed to
        /// SetProperty matches the property, not the field.
        /// </summary>
        private Double cancel_qty;
        /// <summary>
        /// 撤单数量
        /// </summary>
        public Double Cancel_qty
        {
            get { return cancel_qty; }
            set
            {
                if (cancel_qty != value)
                {
                    this.SetProperty<Double>(ref this.cancel_qty, value, "Cancel_qty");
                }
            }
        }

        private String _BasketName;
        /// <summary>
        /// 品种名
        /// </summary>
        public String BasketName
        {
            get { return _BasketName; }
            set
            {
                if (this._BasketName != value)
                    this.SetProperty<String>(ref this._BasketName, value, "BasketName");
            }
        }


        /// <summary>
        /// A value of -1 here, like FutuDirection, stops DealPanKou and ConsultPanKou from
        /// refreshing their Show strings; ShowContractNum depends only on FutuDirection.
        /// </summary>
        private Int32 _SpotDirection;
        /// <summary>
        /// 【现】方向
        /// </summary>
        public Int32 SpotDirection
        {
            get { return _SpotDirection; }
            set
            {
                if (this._SpotDirection != value)
                    this.SetProperty<Int32>(ref this._SpotDirection, value, "SpotDirection");
            }
        }
        /// <summary>
        /// Kept as text; the spread calculations parse it with Double.TryParse, so null, empty or
        /// non-numeric text counts as 0 baskets and removes the replacement-cash term.
        /// </summary>
        private String _BasketNum;
        /// <summary>
        /// 篮子数量
        /// </summary>
        public String BasketNum
        {
            get { return _BasketNum; }
            set
            {
                if (this._BasketNum != value)
                    this.SetProperty<String>(ref this._BasketNum, value, "BasketNum");
            }
        }
        private Double _FutuDealRatio;

        public Double FutuDealRatio
        {
            get { return _FutuDealRatio; }
            set
            {
                if (this._FutuDealRatio != value)
                    this.SetProperty<Double>(ref this._FutuDealRatio, value, "FutuDealRatio");
            }
        }

        private Double _SpotDealRatio;
        /// <summary>
        /// 现货成交比例
        /// </summary>
        public Double SpotDealRatio
        {
            get { return _SpotDealRatio; }
            set
            {
                if (this._SpotDealRatio != value)
                    this.SetProperty<Double>(ref this._SpotDealRatio, value, "SpotDealRatio");
            }
        }

        /// <summary>
        /// One of three properties whose change recomputes the spreads; loading a row that sets all
        /// three runs the calculation up to three times, each time with only the values assigned so
        /// far.
        /// </summary>
        private Double _FutuDealMarketValue;
        /// <summary>
        /// 股指成交市值
        /// </summary>
        public Double FutuDealMarketValue
        {
            get { return _FutuDealMarketValue; }
            set
            {
                if (this._FutuDealMarketValue != value)
                {
                    // Stored first, so the recalculation below already sees the new futures value;
                    // assigning the same value again skips both the notification and the
                    // recalculation.
                    this.SetProperty<Double>(ref this._FutuDealMarketValue, value, "FutuDealMarketValue");
                    calcPanKouOnChange();

                }
            }
        }

        private Double _SpotDealMarketValue;
        /// <summary>
        /// 股票成交市值
        /// </summary>
        public Double SpotDealMarketValue
        {
            get { return _SpotDealMarketValue; }
            set
            {
                if (this._SpotDealMarketValue != value)
                {
                    // Same calculation (calcPanKouOnChange) as in FutuDealMarketValue. The field is
                    // stored before the spread is worked out, so the new spot value is the one used
                    // in it.
                    this.SetProperty<Double>(ref this._SpotDealMarketValue, value, "SpotDealMarketValue");
                    calcPanKouOnChange();
                }
            }
        }

        private String _OrderPanKou;
        /// <summary>
        /// 委托盘口
        /// </summary>
        public String OrderPanKou
        {
            get { return _OrderPanKou; }
            set
            {
                if (this._OrderPanKou != value)
                    this.SetProperty<String>(ref this._OrderPanKou, value, "OrderPanKou");
            }
        }



        /// <summary>
        /// Text parsed in the spread calculations; multiplied by the parsed BasketNum and divided
        /// by Contract_unit, it is subtracted from DealPanKou. Null or unparseable text counts as
        /// 0.
        /// </summary>
        private String _ReplaceCash;
        /// <summary>
        /// 替代资金
        /// </summary>
        public String ReplaceCash
        {
            get { return _ReplaceCash; }
            set
            {
                if (this._ReplaceCash != value)
                {
                    this.SetProperty<String>(ref this._ReplaceCash, value, "ReplaceCash");
                    // The recalculation uses whatever ContractCode, BasketNum and OrderBatchNo
                    // hold at this moment.
                    calcPanKouOnChange();
                }
            }
        }

        /// <summary>
        /// The spreads' recalculation when FutuDealMarketValue, SpotDealMarketValue or
        /// ReplaceCash changes, run after the new value is stored.
        /// </summary>
        private void calcPanKouOnChange()
        {
            // Both start at 0, and Double.TryParse leaves 0 on failure, so a missing or
            // non-numeric ReplaceCash or BasketNum contributes nothing instead of throwing.
            // Parsing follows the current culture.
            Double tmpSpotReplace = 0;
            Double tBasketNum = 0;

            Double.TryParse(ReplaceCash, out tmpSpotReplace);
            Double.TryParse(this.BasketNum, out tBasketNum);

            // The contract info is looked up by ContractCode once per recalculation. If there is
            // no entry, or its Contract_unit is 0, both spreads are set to 0 and the method
            // returns early, so nothing is ever divided by zero. Setting them to 0 also refreshes
            // the Show strings when the directions allow it.
            ContractCodeInfo contract = DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode);
            if (contract == null || contract.Contract_unit == 0)
            {
                DealPanKou = 0;
                ConsultPanKou = 0;
                return;
            }
            // Every term is divided by Contract_unit. For example, a futures deal value of
            // 600,000, a spot deal value of 540,000, ReplaceCash "100", BasketNum "300" and
            // Contract_unit 300 give 2,000 - 1,800 - 100 = 100. The setter also refreshes
            // ShowDealPanKou, and the stored value is read back below for ConsultPanKou.
            this.DealPanKou = this.FutuDealMarketValue / contract.Contract_unit - this.SpotDealMarketValue / contract.Contract_unit - tmpSpotReplace * tBasketNum / contract.Contract_unit;
            // Running totals of the open order value for this batch on each side. Continuing the
            // example, DealPanKou 100, an open futures value of 12,000 and an open stock value of
            // 90,000 give ConsultPanKou 100 + 12,000 - 90,000 / 300 = 11,800.
            Double orderFuuPanKou = 0;
            Double orderStockPanKou = 0;
            // GetOrderInfos is enumerated in full on each recalculation, so the work grows with
            // every order the futures data center holds, not just this batch's orders.
            foreach (OrderInfo sub in DataCenter.TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos())
            {
                if (sub.Batch_no == this.OrderBatchNo)
                {
                    // Open remainder of one order is LimitPrice × (VolumeTotalOriginal -
                    // VolumeTraded - CancelAmount). For example, 10 ordered, 4 traded and
                    // 2 cancelled at 3,000 adds 3,000 × 4 = 12,000. The setters match
                    // on Batch_no and add every order whatever its OrderStatus.
                    orderFuuPanKou += sub.LimitPrice * (sub.VolumeTotalOriginal - sub.VolumeTraded - sub.CancelAmount);
                }
            }
            // Same remainder sum over the stock trading data center, with the same Batch_no match.
            foreach (OrderInfo sub in DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos())
            {
                if (sub.Batch_no == this.OrderBatchNo)
                {
                    orderStockPanKou += sub.LimitPrice * (sub.VolumeTotalOriginal - sub.VolumeTraded - sub.CancelAmount);
                }
            }
            // In the setters the open futures value is added unscaled, while the open
            // stock value is divided by Contract_unit. ConsultPanKou is DealPanKou plus
            // the open futures value minus the scaled open stock value.
            ConsultPanKou = this.DealPanKou + orderFuuPanKou - orderStockPanKou / contract.Contract_unit;
        }

        /// <summary>
        /// Starts at 0. Assigning 0 again raises no PropertyChanged but still refreshes
        /// ShowDealPanKou below.
        /// </summary>
        private Double _DealPanKou = 0;
        /// <summary>
        /// 成交盘口
        /// </summary>
        public Double DealPanKou
        {
            get { return _DealPanKou; }
            set
            {
                if (this._DealPanKou != value)
                    this.SetProperty<Double>(ref this._DealPanKou, value, "DealPanKou");
                // Runs on every assignment, changed or not, so setting DealPanKou, even to its
                // current value, rewrites ShowDealPanKou when neither direction is -1. "N2" gives
                // two decimals with group separators; for example, 1234.5 becomes "1,234.50" under
                // a culture that uses comma grouping.
                if (FutuDirection != -1 && SpotDirection != -1)
                    ShowDealPanKou = DealPanKou.ToString("N2"); 
            }
        }

        /// <summary>
        /// Starts empty and stays empty as long as either direction is -1 at every DealPanKou
        /// assignment.
        /// </summary>
        private String _ShowDealPanKou = "";
        public String ShowDealPanKou
        {
            get { return _ShowDealPanKou; }
            set
            {
                if (this._ShowDealPanKou != value)
                    this.SetProperty<String>(ref this._ShowDealPanKou, value, "ShowDealPanKou");
            }
        }

        private Double _ConsultPanKou = 0;
        /// <summary>
        /// 参考盘口
        /// </summary>
        public Double ConsultPanKou
        {
            get { return _ConsultPanKou; }
            set
            {
                if (this._ConsultPanKou != value)
                    this.SetProperty<Double>(ref this._ConsultPanKou, value, "ConsultPanKou");
                // Same refresh rule and "N2" format as ShowDealPanKou, so rerunning a calculation
                // that yields the same ConsultPanKou still rewrites the text.
                if (FutuDirection != -1 && SpotDirection != -1)
                    ShowConsultPanKou = ConsultPanKou.ToString("N2");
            }
        }

        private String _ShowConsultPanKou = "";
        public String ShowConsultPanKou
        {
            get { return _ShowConsultPanKou; }
            set
            {
                if (this._ShowConsultPanKou != value)
                    this.SetProperty<String>(ref this._ShowConsultPanKou, value, "ShowConsultPanKou");
            }
        }

        /// <summary>
        /// Held as ready-made text; nothing in this class computes or parses it. The same holds for
        /// BasketsBaseDiff and TrackingDeviation.
        /// </summary>
        private String _NominalBaseDiff;
        /// <summary>
        /// 名义基差
        /// </summary>
        public String NominalBaseDiff
        {
            get { return _NominalBaseDiff; }
            set
            {
                if (this._NominalBaseDiff != value)
                    this.SetProperty<String>(ref this._NominalBaseDiff, value, "NominalBaseDiff");
            }
        }

        private String _BasketsBaseDiff;
        /// <summary>
        /// 篮子基差
        /// </summary>
        public String BasketsBaseDiff
        {
            get { return _BasketsBaseDiff; }
            set
            {
                if (this._BasketsBaseDiff != value)
                    this.SetProperty<String>(ref this._BasketsBaseDiff, value, "BasketsBaseDiff");
            }
        }

        private String _TrackingDeviation;
        /// <summary>
        /// 跟踪偏差
        /// </summary>
        public String TrackingDeviation
        {
            get { return _TrackingDeviation; }
            set
            {
                if (this._TrackingDeviation != value)
                    this.SetProperty<String>(ref this._TrackingDeviation, value, "TrackingDeviation");
            }
        }




        /// <summary>
        /// Each ID has a separate name property; setting one leaves the other unchanged.
        /// </summary>
        private Int32 _FutuExchangeGroup;
        /// <summary>
        /// 交易所组ID
        /// </summary>
        public Int32 FutuExchangeGroup
        {
            get { return _FutuExchangeGroup; }
            set
            {
                if (this._FutuExchangeGroup != value)
                    this.SetProperty<Int32>(ref this._FutuExchangeGroup, value, "FutuExchangeGroup");
            }
        }

        private String _FutuExchangeGroupName;
        /// <summary>
        /// 交易所组
        /// </summary>
        public String FutuExchangeGroupName
        {
            get { return _FutuExchangeGroupName; }
            set
            {
                if (this._FutuExchangeGroupName != value)
                    this.SetProperty<String>(ref this._FutuExchangeGroupName, value, "FutuExchangeGroupName");
            }
        }

        private Int32 _SpotExchangeGroup;
        /// <summary>
        /// 交易所组ID
        /// </summary>
        public Int32 SpotExchangeGroup
        {
            get { return _SpotExchangeGroup; }
            set
            {
                if (this._SpotExchangeGroup != value)
                    this.SetProperty<Int32>(ref this._SpotExchangeGroup, value, "SpotExchangeGroup");
            }
        }

        private String _SpotExchangeGroupName;
        /// <summary>
        /// 交易所组
        /// </summary>
        public String SpotExchangeGroupName
        {
            get { return _SpotExchangeGroupName; }
            set
            {
                if (this._SpotExchangeGroupName != value)
                    this.SetProperty<String>(ref this._SpotExchangeGroupName, value, "SpotExchangeGroupName");
            }
        }

        private Int32 _FutuProduct;
        /// <summary>
        /// 产品ID
        /// </summary>
        public Int32 FutuProduct
        {
            get { return _FutuProduct; }
            set
            {
                if (this._FutuProduct != value)
                    this.SetProperty<Int32>(ref this._FutuProduct, value, "FutuProduct");
            }
        }

        private String _FutuProductName;
        /// <summary>
        /// 产品
        /// </summary>
        public String FutuProductName
        {
            get { return _FutuProductName; }
            set
            {
                if (this._FutuProductName != value)
                    this.SetProperty<String>(ref this._FutuProductName, value, "FutuProductName");
            }
        }

        private Int32 _SpotProduct;
        /// <summary>
        /// 产品ID
        /// </summary>
        public Int32 SpotProduct
        {
            get { return _SpotProduct; }
            set
            {
                if (this._SpotProduct != value)
                    this.SetProperty<Int32>(ref this._SpotProduct, value, "SpotProduct");
            }
        }

        private String _SpotProductName;
        /// <summary>
        /// 产品
        /// </summary>
        public String SpotProductName
        {
            get { return _SpotProductName; }
            set
            {
                if (this._SpotProductName != value)
                    this.SetProperty<String>(ref this._SpotProductName, value, "SpotProductName");
            }
        }

        private Int32 _FutuAccount;
        /// <summary>
        /// 账户ID
        /// </summary>
        public Int32 FutuAccount
        {
            get { return _FutuAccount; }
            set
            {
                if (this._FutuAccount != value)
                    this.SetProperty<Int32>(ref this._FutuAccount, value, "FutuAccount");
            }
        }

        private String _FutuAccountName;
        /// <summary>
        /// 账户
        /// </summary>
        public String FutuAccountName
        {
            get { return _FutuAccountName; }
            set
            {
                if (this._FutuAccountName != value)
                    this.SetProperty<String>(ref this._FutuAccountName, value, "FutuAccountName");
            }
        }

        private Int32 _SpotAccount;
        /// <summary>
        /// 账户ID
        /// </summary>
        public Int32 SpotAccount
        {
            get { return _SpotAccount; }
            set
            {
                if (this._SpotAccount != value)
                    this.SetProperty<Int32>(ref this._SpotAccount, value, "SpotAccount");
            }
        }

        private String _SpotAccountName;
        /// <summary>
        /// 账户
        /// </summary>
        public String SpotAccountName
        {
            get { return _SpotAccountName; }
            set
            {
                if (this._SpotAccountName != value)
                    this.SetProperty<String>(ref this._SpotAccountName, value, "SpotAccountName");
            }
        }


        private String _OperKind;
        /// <summary>
        /// 报单类型
        /// </summary>
        public String OperKind
        {
            get { return _OperKind; }
            set
            {
                if (this._OperKind != value)
                    this.SetProperty<String>(ref this._OperKind, value, "OperKind");
            }
        }

        /// <summary>
        /// Public on-demand version of the spread calculation, matching orders by Batch_no like
        /// calcPanKouOnChange. It differs in skipping orders whose OrderStatus is "8", so their
        /// remaining volume adds nothing to ConsultPanKou. It also calls GetContractCodeInfo again
        /// for each use instead of keeping one result.
        /// </summary>
        public void calcPanKou()
        {
            Double tmpSpotReplace = 0;
            Double tBasketNum = 0;

            Double.TryParse(ReplaceCash, out tmpSpotReplace);
            Double.TryParse(this.BasketNum, out tBasketNum);
            // With ||, the second lookup runs only when the first returned an entry, so
            // Contract_unit is never read from null.
            if (DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode)== null||
                  DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit== 0)
            {
                // Same early exit as calcPanKouOnChange; afterwards the Show strings read "0.00"
                // when neither direction is -1.
                DealPanKou = 0;
                ConsultPanKou = 0;
                return;
            }
            // Same three-term formula as calcPanKouOnChange, with each term divided by the
            // contract unit; the 600,000 / 540,000 example there gives the same 100 here.
            DealPanKou = FutuDealMarketValue / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit - this.SpotDealMarketValue / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit - tmpSpotReplace * tBasketNum / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit;

            Double orderFuuPanKou = 0;
            Double orderStockPanKou = 0;
            foreach (OrderInfo sub in DataCenter.TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos())
            {
                if (sub.Batch_no == this.OrderBatchNo)
                {
                    // An order with status "8" is skipped before its remainder is added, even if
                    // its volumes would leave a nonzero amount.
                    if (sub.OrderStatus == "8")//已撤单
                        continue;
                    orderFuuPanKou += sub.LimitPrice * (sub.VolumeTotalOriginal - sub.VolumeTraded - sub.CancelAmount);
                }
            }
            foreach (OrderInfo sub in DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos())
            {
                if (sub.Batch_no == this.OrderBatchNo)
                {
                    if (sub.OrderStatus == "8")//已撤单
                        continue;
                    orderStockPanKou += sub.LimitPrice * (sub.VolumeTotalOriginal - sub.VolumeTraded - sub.CancelAmount);
                }
            }
            // Only the stock remainder is divided by Contract_unit; the futures remainder is added
            // as summed.
            ConsultPanKou = this.DealPanKou + orderFuuPanKou - orderStockPanKou / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit;
        }

        /// <summary>
        /// Identical to calcPanKou, including the status "8" skip, except that orders are matched
        /// on Command_Batch_no rather than Batch_no.
        /// </summary>
        public void calcPanKouForAuto()//自动指令时页面打开是就需要动态显示合约数量对应的盘口
        {
            Double tmpSpotReplace = 0;
            Double tBasketNum = 0;

            Double.TryParse(ReplaceCash, out tmpSpotReplace);
            Double.TryParse(this.BasketNum, out tBasketNum);
            if (DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode)==null ||
                  DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit == 0)
            {
                DealPanKou = 0;
                ConsultPanKou = 0;
                return;
            }
            DealPanKou = FutuDealMarketValue / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit - this.SpotDealMarketValue / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit - tmpSpotReplace * tBasketNum / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit;

            Double orderFuuPanKou = 0;
            Double orderStockPanKou = 0;
            foreach (OrderInfo sub in DataCenter.TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos())
            {
                // An order whose Batch_no equals OrderBatchNo but whose Command_Batch_no does not
                // is left out here.
                if (sub.Command_Batch_no == this.OrderBatchNo)
                {
                    if (sub.OrderStatus == "8")//已撤单
                        continue;
                    orderFuuPanKou += sub.LimitPrice * (sub.VolumeTotalOriginal - sub.VolumeTraded - sub.CancelAmount);
                }
            }
            foreach (OrderInfo sub in DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos())
            {
                if (sub.Command_Batch_no == this.OrderBatchNo)
                {
                    if (sub.OrderStatus == "8")//已撤单
                        continue;
                    orderStockPanKou += sub.LimitPrice * (sub.VolumeTotalOriginal - sub.VolumeTraded - sub.CancelAmount);
                }
            }
            // Same combination as calcPanKou: the deal spread plus the unscaled futures remainder
            // minus the stock remainder over Contract_unit.
            ConsultPanKou = this.DealPanKou + orderFuuPanKou - orderStockPanKou / DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit;
        }
    }
}

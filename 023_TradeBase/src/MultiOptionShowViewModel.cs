/*
 * Turns option contracts picked in a quote board into a two-level order preview and pushes the
 * per-account orders to a shared order center. Each parent row in InfoList is one contract in one
 * direction, and its OrderInfoList holds one child row per selected account, with the parent's Qty
 * being the sum of its children. Selection events update the picked contracts, and
 * parameter-change events replace the stored calculation parameters; both then call DoCalcQty,
 * which rebuilds or patches only the affected columns. The calculation parameters come from the
 * order center at construction and are read by every price and quantity calculation, so they must
 * be set before any recalculation runs.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.GridViewPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using TradeBase.Option;
using TradeBase.Option.Model;

namespace TradeBase
{
    public class MultiOptionShowViewModel : BaseGridViewModel
    {
        /// <summary>
        /// Current pricing, quantity, direction and account settings for this view's client type;
        /// GetPrice, CalcQty and every row builder read it, and UpdateCalcParam replaces it
        /// wholesale.
        /// </summary>
        private OptionCalcParamChangedEventArgs _calcParamChange = null;
        private ObservableCollectionEx<OptionOrderShowInfo> _infoList = new ObservableCollectionEx<OptionOrderShowInfo>();

        /// <summary>
        /// Contracts currently picked in either direction; the All rebuild walks this list, and
        /// each entry can produce up to two parent rows, one buy and one sell.
        /// </summary>
        private List<OptionTQuotInfo> _optionTQuotInfos = new List<OptionTQuotInfo>();

        public MultiOptionShowViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
            // Taken from the order center here so that calculations run before any parameter event
            // already have prices, accounts and quantity rules to work with.
            this._calcParamChange = OptionSelectedOrderCenter.GetInstance().GetOptionCalcParamChangedArgs(_clientType);
        }

        public ObservableCollectionEx<OptionOrderShowInfo> InfoList
        {
            get { return this._infoList; }
            set { SetProperty(ref this._infoList, value, "InfoList"); }
        }

        /// <summary>
        /// Applies one kind of parameter change to InfoList, then flattens all child rows and sends
        /// them to the order center; a SelectTInfo call that returns early sends nothing. calcParam
        /// picks how much is redone: All rebuilds from _optionTQuotInfos, while the other cases
        /// update rows in place.
        /// </summary>
        private void DoCalcQty(CalcParamChangedEnum calcParam = CalcParamChangedEnum.All, OptionTQuotInfo changeTInfo = null, bool isBuy = true)
        {

            switch (calcParam)
            {
                case CalcParamChangedEnum.All:
                    List<OptionOrderShowInfo> optionOrders = new List<OptionOrderShowInfo>();
                    foreach (OptionTQuotInfo optionT in this._optionTQuotInfos)
                    {
                        if(optionT.IsBuySelect)
                        {
                            OptionOrderShowInfo orderShowInfo = CreateShowInfo(optionT, (int)OrderDirEnum.Buy);
                            optionOrders.Add(orderShowInfo);
                        }
                        if (optionT.IsSellSelect)
                        {
                            OptionOrderShowInfo orderShowInfo = CreateShowInfo(optionT, (int)OrderDirEnum.Sell);
                            optionOrders.Add(orderShowInfo);
                        }
                    }
                    // Assigning a new collection, rather than editing the old one, goes through
                    // SetProperty so the grid is notified of the replacement.
                    InfoList = new ObservableCollectionEx<OptionOrderShowInfo>(optionOrders);
                    break;
                case CalcParamChangedEnum.ContrcDir:
                    foreach (var info in this.InfoList)
                    {
                        // Direction changes only relabel the rows; price and quantity are left
                        // unchanged.
                        info.ContrcDir = _calcParamChange.ContrcDir;
                        foreach (var cus in info.OrderInfoList)
                        {
                            cus.ContrcDir = _calcParamChange.ContrcDir;
                        }
                    }
                    break;
                case CalcParamChangedEnum.PriceType:
                case CalcParamChangedEnum.PriceDiff:
                    //重新设置价格、重新计算数量
                    foreach (OptionOrderShowInfo info in InfoList)
                    {
                        // Price depends on the row's own direction, so buy and sell rows for the
                        // same contract can get different prices, such as bid versus ask.
                        double price = this.GetPrice(info.ContrcCodeNo, info.OrderDir == (int)OrderDirEnum.Buy);
                        info.Price = price;
                        foreach (OptionOrderShowInfo orderInfoList in info.OrderInfoList)
                        {
                            orderInfoList.Price = price;
                            // A price change can change the quantity when the quantity type is
                            // money-based, so both are redone together.
                            orderInfoList.Qty = CalcQty(orderInfoList.ContrcCodeNo, orderInfoList.ContrcUnit, info.OrderDir == (int)OrderDirEnum.Buy);
                        }
                        // Parent quantity is recomputed after the children, keeping it equal to
                        // their sum.
                        info.Qty = info.OrderInfoList.Sum(x => x.Qty);
                    }
                    break;
                case CalcParamChangedEnum.QtyType:
                case CalcParamChangedEnum.Volume:
                case CalcParamChangedEnum.AllotType:
                    //重新计算数量
                    foreach (OptionOrderShowInfo info in InfoList)
                    {
                        foreach (OptionOrderShowInfo orderInfoList in info.OrderInfoList)
                        {
                            orderInfoList.Qty = CalcQty(orderInfoList.ContrcCodeNo, orderInfoList.ContrcUnit, info.OrderDir == (int)OrderDirEnum.Buy);
                        }
                        info.Qty = info.OrderInfoList.Sum(x => x.Qty);
                    }
                    break;
                // The account set changed, so the child rows are rebuilt from scratch against the
                // new accounts while the parent rows are kept; this repeats the steps of
                // CreateShowDetailInfo.
                case CalcParamChangedEnum.Accounts:
                    //重新生成
                    foreach (OptionOrderShowInfo info in InfoList)
                    {
                        double price = this.GetPrice(info.ContrcCodeNo, info.OrderDir == (int)OrderDirEnum.Buy);
                        info.OrderInfoList.Clear();
                        foreach (AccountItem acc in this._calcParamChange.Accounts)
                        {
                            OptionOrderShowInfo orderShowInfo = new OptionOrderShowInfo();
                            orderShowInfo.ProductNo = acc.PdNo;
                            orderShowInfo.ProductName = acc.ProductName;
                            orderShowInfo.ExchGroupNo = acc.ExchGroupNo;
                            orderShowInfo.ExchGroupName = acc.ExchGroupName;
                            orderShowInfo.AssetAccoNo = acc.AssetAccoNo;
                            orderShowInfo.AssetAccoName = acc.AssetAccountName;
                            orderShowInfo.ContrcCodeNo = info.ContrcCodeNo;
                            orderShowInfo.ContrcCode = info.ContrcCode;
                            orderShowInfo.ContrcName = info.ContrcName;
                            orderShowInfo.ExchNo = info.ExchNo;
                            orderShowInfo.ContrcUnit = info.ContrcUnit;
                            orderShowInfo.OrderDir = info.OrderDir;
                            orderShowInfo.ContrcDir = _calcParamChange.ContrcDir;
                            orderShowInfo.Price = price;
                            orderShowInfo.Qty = CalcQty(info.ContrcCodeNo, info.ContrcUnit, info.OrderDir == (int)OrderDirEnum.Buy);
                            info.OrderInfoList.Add(orderShowInfo);
                        }
                        info.Qty = info.OrderInfoList.Sum(x => x.Qty);
                    }
                    break;
                case CalcParamChangedEnum.SelectTInfo:
                    {
                        // With no changed contract there is nothing to patch, and the return also
                        // skips the push to the order center.
                        if (changeTInfo == null)
                            return;
                        //TInfo有变化
                        if (isBuy)
                        {
                            if (changeTInfo.IsBuySelect)
                            {
                                //看看存不存在
                                OptionOrderShowInfo info = InfoList.FirstOrDefault(o => o.OrderDir == (int)OrderDirEnum.Buy && o.ContrcCodeNo == changeTInfo.ContrcCodeNo);
                                if (info != null)
                                    return;
                                OptionOrderShowInfo orderInfo = CreateShowInfo(changeTInfo, (int)OrderDirEnum.Buy);
                                InfoList.Add(orderInfo);
                            }
                            else
                            {
                                //删除
                                OptionOrderShowInfo info = InfoList.FirstOrDefault(o => o.OrderDir == (int)OrderDirEnum.Buy && o.ContrcCodeNo == changeTInfo.ContrcCodeNo);
                                if (info == null)
                                    return;
                                InfoList.Remove(info);
                            }
                        }
                        else
                        {
                            if (changeTInfo.IsSellSelect)
                            {
                                //看看存不存在
                                OptionOrderShowInfo info = InfoList.FirstOrDefault(o => o.OrderDir == (int)OrderDirEnum.Sell && o.ContrcCodeNo == changeTInfo.ContrcCodeNo);
                                if (info != null)
                                    return;
                                OptionOrderShowInfo orderInfo = CreateShowInfo(changeTInfo, (int)OrderDirEnum.Sell);
                                InfoList.Add(orderInfo);
                            }
                            else
                            {
                                //删除
                                OptionOrderShowInfo info = InfoList.FirstOrDefault(o => o.OrderDir == (int)OrderDirEnum.Sell && o.ContrcCodeNo == changeTInfo.ContrcCodeNo);
                                if (info == null)
                                    return;
                                InfoList.Remove(info);
                            }
                        }
                    }
                    break;
            }
            //发送给下单窗体
            List<OptionOrderShowInfo> orders = new List<OptionOrderShowInfo>();
            foreach (OptionOrderShowInfo info in InfoList)
            {
                orders.AddRange(info.OrderInfoList);
            }
            OptionSelectedOrderCenter.GetInstance().SetOrderData(_clientType, orders);
        }
        /// <summary>
        /// 根据选中行创建视图窗口显示的行
        /// </summary>
        /// <param name="tInfo"></param>
        /// <returns></returns>
        private OptionOrderShowInfo CreateShowInfo(OptionTQuotInfo tInfo, int orderDir)
        {
            // The price is computed once and shared by the parent and all its children, so every
            // account gets the same price.
            double price = GetPrice(tInfo.ContrcCodeNo, orderDir == (int)OrderDirEnum.Buy);
            OptionOrderShowInfo orderShowInfo = new OptionOrderShowInfo();
            orderShowInfo.ContrcCode = tInfo.ContrcCode;
            orderShowInfo.ContrcCodeNo = tInfo.ContrcCodeNo;
            orderShowInfo.ContrcName = tInfo.ContrcName;
            orderShowInfo.ContrcUnit = tInfo.ContrcUnit;
            orderShowInfo.ExchNo = tInfo.ExchNo;
            orderShowInfo.OrderDir = orderDir;
            orderShowInfo.ContrcDir = _calcParamChange.ContrcDir;
            orderShowInfo.Price = price;
            orderShowInfo.OrderInfoList = new ObservableCollectionEx<OptionOrderShowInfo>();
            CreateShowDetailInfo(orderShowInfo.OrderInfoList, tInfo, price, orderDir);
            orderShowInfo.Qty = orderShowInfo.OrderInfoList.Sum(x => x.Qty);
            return orderShowInfo;
        }


        /// <summary>
        /// Appends one child row per account in _calcParamChange.Accounts to optionOrders, copying
        /// the account identity and the contract fields from tInfo.
        /// </summary>
        private void CreateShowDetailInfo(ObservableCollectionEx<OptionOrderShowInfo> optionOrders, OptionTQuotInfo tInfo, double price, int orderDir)
        {
            foreach (AccountItem acc in this._calcParamChange.Accounts)
            {
                OptionOrderShowInfo orderShowInfo = new OptionOrderShowInfo();
                orderShowInfo.ProductNo = acc.PdNo;
                orderShowInfo.ProductName = acc.ProductName;
                orderShowInfo.ExchGroupNo = acc.ExchGroupNo;
                orderShowInfo.ExchGroupName = acc.ExchGroupName;
                orderShowInfo.AssetAccoNo = acc.AssetAccoNo;
                orderShowInfo.AssetAccoName = acc.AssetAccountName;
                orderShowInfo.ContrcCodeNo = tInfo.ContrcCodeNo;
                orderShowInfo.ContrcCode = tInfo.ContrcCode;
                orderShowInfo.ContrcName = tInfo.ContrcName;
                orderShowInfo.ExchNo = tInfo.ExchNo;
                orderShowInfo.ContrcUnit = tInfo.ContrcUnit;
                orderShowInfo.OrderDir = orderDir;
                orderShowInfo.ContrcDir = _calcParamChange.ContrcDir;
                orderShowInfo.Price = price;
                orderShowInfo.Qty = CalcQty(tInfo.ContrcCodeNo, tInfo.ContrcUnit, orderDir == (int)OrderDirEnum.Buy);
                optionOrders.Add(orderShowInfo);
            }
        }

        /// <summary>
        /// Chooses a quote field from the latest quotation according to PriceType and direction,
        /// adds PriceDiff ticks, clamps negatives to 0, and rounds to 4 decimals. For example, a
        /// last price of 2.5 with PriceDiff 2 and StepPrice 0.0001 gives 2.5002.
        /// </summary>
        private double GetPrice(int contrcCodeNo, bool isBuy)
        {
            double price = 0d;
            // A null result leaves the base price at 0, so only the tick offset applies; a
            // negative offset then clamps to 0.
            QuotationData quotationData = QuotationDC.Instance.GetLastQuotationData(contrcCodeNo, 5000);
            if (quotationData != null)
            {
                if (isBuy)
                {
                    // For a buy, ContrcFirstPrice reads bid 1 and ContrcSecondPrice reads ask 1;
                    // the sell branch below swaps them. PriceType 0 and any unknown value use the
                    // last price.
                    switch (this._calcParamChange.PriceType)
                    {
                        case 0:
                            price = quotationData.futuData.LastPrice;
                            break;
                        case (int)OrderTypeEnum.ContrcFirstPrice:
                            price = quotationData.futuData.BidPrice1;
                            break;
                        case (int)OrderTypeEnum.ContrcSecondPrice:
                            price = quotationData.futuData.AskPrice1;
                            break;
                        default:
                            price = quotationData.futuData.LastPrice;
                            break;
                    }
                }
                else
                {
                    switch (this._calcParamChange.PriceType)
                    {
                        case 0:
                            price = quotationData.futuData.LastPrice;
                            break;
                        case (int)OrderTypeEnum.ContrcFirstPrice:
                            price = quotationData.futuData.AskPrice1;
                            break;
                        case (int)OrderTypeEnum.ContrcSecondPrice:
                            price = quotationData.futuData.BidPrice1;
                            break;
                        default:
                            price = quotationData.futuData.LastPrice;
                            break;
                    }
                }
            }
            // The tick offset is added only when contract info is found; without it the quote
            // price is used unchanged.
            var codeData = WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(contrcCodeNo);   //找出组单对应合约的合约信息
            if (codeData != null && codeData.CodeInfo != null)
            {
                price += this._calcParamChange.PriceDiff * codeData.CodeInfo.StepPrice;
            }

            // Clamping keeps a large negative PriceDiff from producing a negative order price.
            return price < 0 ? 0 : Math.Round(price, 4);
        }

        /// <summary>
        /// Returns the per-account quantity: the total Volume is split evenly across all accounts
        /// and truncated toward zero by the int cast, so any remainder is dropped.
        /// </summary>
        private int CalcQty(int contrcCodeNo, int contrcUnit, bool isBuy)
        {
            int qty = 0;
            int allAccountQty = this._calcParamChange.Accounts.Count;
            int qtyType = this._calcParamChange.QtyType;
            switch (qtyType)
            {
                case (int)OrderQtyTypeEnum.Vol://手(按手数)
                    // Lots mode: a Volume of 10 across 3 accounts gives 3 lots each, and the
                    // remaining lot is not assigned.
                    qty = (int)(this._calcParamChange.Volume / allAccountQty);
                    break;
                case (int)OrderQtyTypeEnum.Amt://万金额
                    double price = this.GetPrice(contrcCodeNo, isBuy);
                    // Money mode needs a usable price; at or near zero the quantity is forced to 0
                    // rather than dividing by the price.
                    if (price > 0.000001)//1.0E-06
                    {
                        // Volume is scaled by 10000 and divided by the contract value per account.
                        // For example, Volume 5 at price 0.5, unit 10000 and 2 accounts gives
                        // 50000 / 10000 = 5 lots each.
                        qty = (int)(this._calcParamChange.Volume * 10000 / (contrcUnit * price * allAccountQty));
                    }
                    else
                    {
                        qty = 0;
                    }
                    break;
                default:
                    // Any unrecognised quantity type falls back to the lots split.
                    qty = (int)(this._calcParamChange.Volume / allAccountQty);
                    break;
            }
            return qty;
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Subscribe()
        {
            // Both handlers must be removed again in UnSubscribe with the same delegates, or
            // events would keep reaching a torn-down view.
            EventAggregator.GetEvent<PubSubEvent<OptionSelectTInfoEventArgs>>().Subscribe(UpdateSelectTInfo);
            EventAggregator.GetEvent<PubSubEvent<OptionCalcParamChangedEventArgs>>().Subscribe(UpdateCalcParam);

            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<OptionSelectTInfoEventArgs>>().Unsubscribe(UpdateSelectTInfo);
            EventAggregator.GetEvent<PubSubEvent<OptionCalcParamChangedEventArgs>>().Unsubscribe(UpdateCalcParam);
            base.UnSubscribe();
        }

        /// <summary>
        /// 更新期权铺展选中信息,推送订单数据
        /// </summary>
        /// <param name="args"></param>
        private void UpdateSelectTInfo(OptionSelectTInfoEventArgs args)
        {
            if (args == null)
                return;
            //更新计算
            if (args != null && args.ClientType != _clientType)
                return;
            // A clear empties the picked contracts and runs the All rebuild, which yields an empty
            // InfoList and pushes an empty order list to the center.
            if (args.IsClear)
            {
                _optionTQuotInfos.Clear();
                DoCalcQty(CalcParamChangedEnum.All);
                return;
            }
            if (args.TQuotInfo != null)
            {
                // A contract with neither direction selected is dropped from the picked list.
                // Contains and Remove use the list's equality comparison on OptionTQuotInfo.
                if (!args.TQuotInfo.IsBuySelect && !args.TQuotInfo.IsSellSelect)
                {
                    //删除此合约
                    if (_optionTQuotInfos.Contains(args.TQuotInfo))
                        _optionTQuotInfos.Remove(args.TQuotInfo);
                }
                else
                {
                    // A contract is added only if absent, so later events for it only change its
                    // selection flags, which DoCalcQty reads.
                    if (!_optionTQuotInfos.Contains(args.TQuotInfo))
                        _optionTQuotInfos.Add(args.TQuotInfo);
                }
                // The patch targets only the direction named by IsBuy, so one event changes at
                // most one parent row.
                DoCalcQty(CalcParamChangedEnum.SelectTInfo, args.TQuotInfo, args.IsBuy);
            }
        }

        /// <summary>
        /// 更新展示界面参数,计算订单数据推送
        /// </summary>
        /// <param name="args"></param>
        private void UpdateCalcParam(OptionCalcParamChangedEventArgs args)
        {
            if (args == null)
                return;
            //不推送给非当前视图
            if (args != null && args.ClientType != _clientType)
                return;
            // The whole argument object becomes the new parameter set; later row builds read it,
            // and ParamType decides which recalculation runs now.
            this._calcParamChange = args;
            DoCalcQty(this._calcParamChange.ParamType);
        }

        public override void UnInit()
        {
            // Clears this client type's entry in the order center so orders from a closed view are
            // not left behind.
            OptionSelectedOrderCenter.GetInstance().CleanOrderData(_clientType);
            base.UnInit();
        }
    }
}

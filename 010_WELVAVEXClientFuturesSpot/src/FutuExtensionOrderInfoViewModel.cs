/*
 * Shows one operator's futures orders for the batches picked in an extension plan, and lets the
 * user cancel, re-place, or cancel-and-replace them through confirmation dialogs. The constructor
 * loads saved price settings, builds the order list from the trading data center, subscribes
 * quotes for every listed contract, and hooks order-push events. The same event path brings in
 * later pushes: each order is run through FilterOrderInfo, then added to or removed from
 * FutuOrderList, and the quote subscription is refreshed. Batch numbers arrive through a PubSub
 * event and trigger a full reload. Settings are written back to the server on UnInit and on the
 * StopWork event.
 */
using WELVAVEX.Client.Commom;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Data;
using WELVAVEX.Client.Contract;
namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack so the instance itself can be passed to
    /// QuotationDataCenter.SubQuotation as the subscriber.
    /// </summary>
    public class FutuExtensionOrderInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Replaced wholesale by GetFutuOrderInfos, newest OrderId first, and changed one item at a
        /// time by UpdateFutuOrderInfo, which inserts new orders at index 0.
        /// </summary>
        private ObservableCollection<OrderInfo> _FutuOrderList = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> FutuOrderList
        {
            get { return _FutuOrderList; }
            set { this.SetProperty(ref _FutuOrderList, value, () => this.FutuOrderList); }
        }

        /// <summary>
        /// Has no setter, so the view must add and remove items in this same instance; the cancel,
        /// re-place and cancel-and-replace commands read it.
        /// </summary>
        private ObservableCollection<OrderInfo> _SelectedFutuOrders = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectedFutuOrders
        {
            get { return _SelectedFutuOrders; }
        }

        private ObservableCollection<ContractPriceType> _PriceTypeList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> PriceTypeList
        {
            get { return _PriceTypeList; }
            set { this.SetProperty(ref _PriceTypeList, value, () => this.PriceTypeList); }
        }

        /// <summary>
        /// Its PriceTypeNo picks the reference price in DoCancelAdd and is saved to
        /// st.SpotPriceType by SaveSetConfig.
        /// </summary>
        private ContractPriceType _PriceType;
        public ContractPriceType PriceType
        {
            get { return _PriceType; }
            set { this.SetProperty(ref _PriceType, value, () => this.PriceType); }
        }

        /// <summary>
        /// The number of price steps added to the reference price in DoCancelAdd. For example,
        /// Step_price 0.2 with a deviation of 3 adds 0.6, and a negative value moves the price
        /// down.
        /// </summary>
        private double _PriceDeviation;
        public double PriceDeviation
        {
            get { return _PriceDeviation; }
            set
            {
                if (_PriceDeviation != value)
                {
                    this.SetProperty(ref _PriceDeviation, value, () => this.PriceDeviation);
                }
            }
        }

        /// <summary>
        /// When false, FilterOrderInfo drops orders with status "4" or "7". Changing the value does
        /// not refilter by itself; OrderSelectCmd reloads the list.
        /// </summary>
        private bool _isTradCancelCheck;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                this.SetProperty(ref _isTradCancelCheck, value, () => this.IsTradCancelCheck);
            }
        }



        /// <summary>
        /// When false, FilterOrderInfo drops orders with status "6". A reload through
        /// OrderSelectCmd is needed for the change to take effect.
        /// </summary>
        private bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                this.SetProperty(ref _isTradDoneCheck, value, () => this.IsTradDoneCheck);
            }
        }

        /// <summary>
        /// Loaded from the server in the constructor and written back in SaveSetConfig, so the
        /// price settings persist between sessions.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.FutuExtensionMultipleOrderWindow;
        /// <summary>
        /// Starts empty, so FilterOrderInfo rejects every order until GetBatchNo supplies batch
        /// numbers.
        /// </summary>
        private List<int> BatchNos = new List<int>();

        /// <summary>
        /// Collects the unique contract triples of the listed orders. The whole list is passed to
        /// SubQuotation after each change.
        /// </summary>
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();

        /// <summary>
        /// st must be loaded before GetSpotPriceTypeList reads it. listsubs is filled by
        /// GetFutuOrderInfos before it is handed to SubQuotation.
        /// </summary>
        public FutuExtensionOrderInfoViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            GetSpotPriceTypeList();
            listsubs = new List<SubQuotationCode>();
            GetFutuOrderInfos();
            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied += Instance_OnFutuOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated += Instance_OnFutuOrderInfosUpdated;
            this.EventAggregator.GetEvent<PubSubEvent<SingleClickFutuExtensionPlanEventArg>>().Subscribe(GetBatchNo);
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Replaces the batch filter, clears the subscription list, and rebuilds the orders so that
        /// only contracts from the new batches are collected and subscribed.
        /// </summary>
        private void GetBatchNo(SingleClickFutuExtensionPlanEventArg obj)
        {
            BatchNos = obj.OrderBatchNos;
            listsubs = new List<SubQuotationCode>();
            GetFutuOrderInfos();
            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
        }

        /// <summary>
        /// Called from UnInit and on StopWorkEventArg, so the current price choice and deviation
        /// are stored before the window goes away.
        /// </summary>
        public void SaveSetConfig()
        {
            st.SpotPriceType = PriceType.PriceTypeNo;
            st.SpotPriceDeviation = PriceDeviation;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }
        /// <summary>
        /// Saves first, then detaches the data-center and PubSub handlers, so no late push can
        /// touch this view model after it is torn down.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied -= Instance_OnFutuOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated -= Instance_OnFutuOrderInfosUpdated;
            this.EventAggregator.GetEvent<PubSubEvent<SingleClickFutuExtensionPlanEventArg>>().Unsubscribe(GetBatchNo);
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }
        #region 时点
        /// <summary>
        /// 初始化单价比例
        /// </summary>
        private void GetSpotPriceTypeList()
        {
            // The PriceTypeNo values 6, 5 and 7 are the codes the switch in DoCancelAdd handles: 6
            // uses the last price, 5 falls in the 1–5 group, and 7 falls in the 7–11 group.
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 6, PriceTypeName = "最新价" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 5, PriceTypeName = "对手盘" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 7, PriceTypeName = "本方盘" });
            // If the saved SpotPriceType is not one of the three codes, the first entry (code 6)
            // is used.
            PriceType = PriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.SpotPriceType);
            if (PriceType == null)
            {
                PriceType = PriceTypeList.FirstOrDefault();
            }
            PriceDeviation = st.SpotPriceDeviation;
        }
        #endregion
        /// <summary>
        /// Handles a single pushed order: updates the list, resubscribes the whole code list, and
        /// queues CalculateAggregates with BeginInvoke so it runs after any row removal queued by
        /// UpdateFutuOrderInfo.
        /// </summary>
        private void Instance_OnFutuOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateFutuOrderInfo(obj);
                QuotationDataCenter.Instance.SubQuotation(listsubs, this);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.FutuGridView.CalculateAggregates();
                }));
            });
        }

        /// <summary>
        /// The batch form of the single-order handler. Every order is merged first, then there is
        /// one resubscription and one aggregate recalculation for the whole batch.
        /// </summary>
        private void Instance_OnFutuOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateFutuOrderInfo(item);
                }
                QuotationDataCenter.Instance.SubQuotation(listsubs, this);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.FutuGridView.CalculateAggregates();
                }));
            });
        }
        /// <summary>
        /// Matches by OrderId. A listed order that no longer passes the filter is removed
        /// asynchronously. A listed order that still passes is left in place. An unlisted order
        /// that passes is inserted at the top synchronously, and its contract is added to listsubs.
        /// </summary>
        private void UpdateFutuOrderInfo(OrderInfo obj)
        {
            var order = FutuOrderList.FirstOrDefault(p => p.OrderId == obj.OrderId);
            if (order != null)
            {
                if (!FilterOrderInfo(obj))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                   {
                       FutuOrderList.Remove(order);
                   }));
                }
            }
            else
            {
                if (FilterOrderInfo(obj))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        FutuOrderList.Insert(0, obj);
                        AddSubQuotationCode(obj.StockCodeNo, obj.StockCode, obj.Exchange_no);
                    }));
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list from the data center's current orders. Codes of passing orders
        /// are collected while filtering. The result is sorted by OrderId descending, so ids 12,
        /// 15, 9 become 15, 12, 9.
        /// </summary>
        private void GetFutuOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                FutuOrderList = new ObservableCollection<OrderInfo>();
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                var tmpLst = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos();
                foreach (var item in tmpLst)
                {
                    if (FilterOrderInfo(item))
                    {
                        _orderInfos.Add(item);
                        AddSubQuotationCode(item.StockCodeNo, item.InstrumentID, item.Exchange_no);
                    }
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    FutuOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                }));
            });

        }
        /// <summary>
        /// Ignores a triple that is already present. The same code on two exchanges gives two
        /// entries.
        /// </summary>
        private void AddSubQuotationCode(int StockCodeNo, string StockCode, int ExchangeNo)
        {
            if (listsubs.FirstOrDefault(o => o.StockCodeNo == StockCodeNo && o.Code == StockCode && o.ExchangeNo == ExchangeNo) != null)
            {
                return;
            }
            listsubs.Add(new SubQuotationCode() { StockCodeNo = StockCodeNo, Code = StockCode, ExchangeNo = ExchangeNo });
        }
        /// <summary>
        /// Rules are checked in order: Oper_Kind must be "43", Batch_no must be in BatchNos, status
        /// rules follow the two check boxes, and finally the operator rule is applied. The order
        /// passes only if every rule passes.
        /// </summary>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            if (string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) || orderInfo.Oper_Kind != "43")
            {
                return false;
            }

            if (!BatchNos.Contains(orderInfo.Batch_no))
            {
                return false;
            }

            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "7")
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                if (orderInfo.OrderStatus == "6")
                {
                    return false;
                }
            }

            // With IsShowOrther set, the order's operator must be in the allowed list; without it,
            // the operator must be the current operator. Either way, operator 99990001 always
            // passes. Rejections are logged with the allowed list.
            var operatorNos = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            bool isContains = operatorNos.Contains(orderInfo.Operator_no);
            if ((ConfigCenter.Instance.IsShowOrther && !isContains) || (!ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (orderInfo.Operator_no != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", operatorNos));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Supplied by the view through SetFutuRadGridView. It is used for aggregates, column setup
        /// and export.
        /// </summary>
        private RadGridView FutuGridView;
        public void SetFutuRadGridView(RadGridView grid)
        {
            FutuGridView = grid;
            // The key "FutuExtensionOrderInfoView" is the same one DoFutuCustomColumn passes to
            // the column dialog, so both refer to the same saved column layout.
            GridFieldManager.InitGridField("FutuExtensionOrderInfoView", FutuGridView);
        }

        private ICommand _FutuCustomColumnsCommand;
        public ICommand FutuCustomColumnsCommand
        {
            // The command is created on first access and reused afterwards.
            get { return _FutuCustomColumnsCommand ?? (_FutuCustomColumnsCommand = new DelegateCommand(DoFutuCustomColumn)); }
        }
        private void DoFutuCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuExtensionOrderInfoView", FutuGridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        private ICommand _FutuExportDataCommand;
        public ICommand FutuExportDataCommand
        {
            get { return _FutuExportDataCommand ?? (_FutuExportDataCommand = new DelegateCommand(DoFutuExportData)); }
        }
        private void DoFutuExportData()
        {
            var ehp = new GridViewExportHelper();
            ehp.Export(this.FutuGridView, this);
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get { return _CancelCommand ?? (_CancelCommand = new DelegateCommand(DoCancel)); }
        }
        /// <summary>
        /// Orders placed by another operator are counted and skipped. An order qualifies only if it
        /// is from the current InitDate and its status is not 3, 4, 6, 7, 8, 9 or a. The counter
        /// decides which alert appears: with 3 selected, 1 foreign and 2 in status "6", the counter
        /// is 1, not 3, so the status alert is shown.
        /// </summary>
        private void DoCancel()
        {
            if (SelectedFutuOrders.Count == 0)
            {
                this.Alert("请选择要撤销的订单");
                return;
            }
            var operInfo = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderCancelModel> lst = new List<FutuSpotOrderCancelModel>();
            var counter = 0;
            foreach (var order in SelectedFutuOrders)
            {
                if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    counter++;
                    continue;
                }
                if (order.Order_Date == operInfo.InitDate && order.OrderStatus != "3" && order.OrderStatus != "4" && order.OrderStatus != "6" && order.OrderStatus != "7" && order.OrderStatus != "8" && order.OrderStatus != "9" && order.OrderStatus != "a")
                {
                    lst.Add(new FutuSpotOrderCancelModel()
                    {
                        Product = order.Product_Name,
                        Account = order.Asset_Account_Name,
                        ExchangeGroup = order.Exch_Group_Name,
                        Order_Id = order.OrderId,
                        StockCode = order.InstrumentID,
                        StockName = order.StockName,
                        OpenClose = order.CombOffsetFlag,
                        Order_dir = order.Direction,
                        Order_qty = order.VolumeTotalOriginal,
                        Order_Date = order.Order_Date,
                        Order_price = order.LimitPrice,
                        OrderMsg = "待确认撤单"
                    });
                }
            }
            if (lst.Count == 0)
            {
                if (counter == SelectedFutuOrders.Count)
                {
                    this.Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                this.Alert("所选订单状态无法撤单");
                return;
            }
            // The dialog receives the eligible orders and an empty second list.
            var vm = new FutuSpotOrderCancelDlgViewModel(lst, new List<FutuSpotOrderCancelModel>());
            ShowDialog<FutuSpotOrderCancelDlgView>(vm);

        }
        private void Instance_OnFutuCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }

        }
        private ICommand _AdditionalCommand;
        public ICommand AdditionalCommand
        {
            get { return _AdditionalCommand ?? (_AdditionalCommand = new DelegateCommand(DoAdditional)); }
        }
        /// <summary>
        /// The reverse of cancel: only the current operator's orders from today with status 4, 7 or
        /// 8 qualify. Price limits come from the last quote, or stay 0 when no futures quote
        /// exists.
        /// </summary>
        private void DoAdditional()
        {
            if (SelectedFutuOrders.Count == 0)
            {
                this.Alert("请选择需补单的订单");
                return;
            }
            var operInfo = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderAdditionalModel> lst = new List<FutuSpotOrderAdditionalModel>();
            var counter = 0;
            foreach (var order in SelectedFutuOrders)
            {
                if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    counter++;
                    continue;
                }
                if (order.Order_Date != operInfo.InitDate)
                {
                    continue;
                }
                if (order.OrderStatus != "4" && order.OrderStatus != "7" && order.OrderStatus != "8")
                {
                    continue;
                }
                //获取单价幅度
                var quo = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.InstrumentID);
                double MaxPrice = 0.0, MinPrice = 0.0;
                if (quo != null && quo.futuData != null)
                {
                    MaxPrice = quo.futuData.UpperLimitPrice;
                    MinPrice = quo.futuData.LowerLimitPrice;
                }
                lst.Add(new FutuSpotOrderAdditionalModel()
                {
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
                    Exchange_no = order.Exchange_no,
                    ProductNo = order.Product_No,
                    AccountNo = order.Asset_account_No,
                    ExchangeGroupNo = order.Exch_group_No,
                    Order_Id = order.OrderId,
                    HedgeType = order.CombHedgeFlag,
                    StockCode = order.InstrumentID,
                    StockName = order.StockName,
                    OpenClose = order.CombOffsetFlag,
                    Order_dir = order.Direction,
                    Order_qty = order.VolumeTotalOriginal,
                    Limit_price = order.LimitPrice,
                    Step_price = order.Step_price,
                    NewOrder_price = order.LimitPrice,
                    MaxPrice = MaxPrice,
                    MinPrice = MinPrice,
                    NewOrder_qty = order.OrderStatus == "8" ? order.VolumeTotalOriginal : order.CancelAmount,
                    OrderBatchNo = order.Batch_no,
                    Order_Date = order.Order_Date,
                    OrderMsg = "待确认补单"
                });
            }
            if (lst.Count == 0)
            {
                if (counter == SelectedFutuOrders.Count)
                {
                    this.Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                this.Alert("所选订单状态无法补单");
                return;
            }
            // "43" matches the Oper_Kind value that FilterOrderInfo requires for listing.
            var vm = new FutuSpotOrderAdditionalDlgViewModel(lst, new List<FutuSpotOrderAdditionalModel>(), "43");
            ShowDialog<FutuSpotOrderModifyDlgView>(vm);

        }
        private ICommand _CancelAddCommand;
        public ICommand CancelAddCommand
        {
            get { return _CancelAddCommand ?? (_CancelAddCommand = new DelegateCommand(DoCancelAdd)); }
        }
        /// <summary>
        /// Eligibility is the same as in DoCancel. The new price is derived from the current quote,
        /// the chosen PriceType and PriceDeviation.
        /// </summary>
        private void DoCancelAdd()
        {
            if (SelectedFutuOrders.Count == 0)
            {
                this.Alert("请选择需撤补的订单");
                return;
            }
            var operInfo = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderModifyModel> lst = new List<FutuSpotOrderModifyModel>();
            var counter = 0;
            foreach (var order in SelectedFutuOrders)
            {
                if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    counter++;
                    continue;
                }
                if (order.Order_Date == operInfo.InitDate && order.OrderStatus != "3" && order.OrderStatus != "4" && order.OrderStatus != "6" && order.OrderStatus != "7" && order.OrderStatus != "8" && order.OrderStatus != "9" && order.OrderStatus != "a")
                {
                    //获取最新价
                    var quo = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.InstrumentID);
                    double price = 0.0;
                    if (quo != null && quo.futuData != null)
                    {
                        // Codes 1–5 with Direction 1 take AskPrice1, and other directions take
                        // BidPrice1. Codes 7–11 are mirrored. Code 6 takes LastPrice. A zero best
                        // price falls back to LastPrice, and unlisted codes leave the price at 0.
                        switch (PriceType.PriceTypeNo)
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                                price = order.Direction == 1 ? (quo.futuData.AskPrice1 == 0 ? quo.futuData.LastPrice : quo.futuData.AskPrice1) : (quo.futuData.BidPrice1 == 0 ? quo.futuData.LastPrice : quo.futuData.BidPrice1);
                                break;
                            case 6:
                                price = quo.futuData.LastPrice;
                                break;
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                                price = order.Direction == 1 ? (quo.futuData.BidPrice1 == 0 ? quo.futuData.LastPrice : quo.futuData.BidPrice1) : (quo.futuData.AskPrice1 == 0 ? quo.futuData.LastPrice : quo.futuData.AskPrice1);
                                break;

                        }
                        // The deviation is applied before clamping to the daily limits. For
                        // example, a bid of 100, a step of 0.5 and a deviation of 2 give 101; with
                        // an upper limit of 100.5 the price becomes 100.5.
                        price += order.Step_price * PriceDeviation;
                        if (price > quo.futuData.UpperLimitPrice)
                        {
                            price = quo.futuData.UpperLimitPrice;
                        }
                        if (price < quo.futuData.LowerLimitPrice)
                        {
                            price = quo.futuData.LowerLimitPrice;
                        }
                    }
                    // A price still at 0 (for example, with no quote) keeps the original
                    // LimitPrice.
                    double newOrderPrice = price == 0 ? order.LimitPrice : price;
                    // The replacement always uses the full original quantity, not what remains.
                    long newOrder_qty = order.VolumeTotalOriginal;
                    lst.Add(new FutuSpotOrderModifyModel()
                    {
                        Product_No = order.Product_No,
                        Exch_group_No = order.Exch_group_No,
                        Asset_account_No = order.Asset_account_No,
                        StockCodeNo = order.StockCodeNo,
                        HedgeType = order.HedgeType,
                        Execution_amt = order.Execution_amt,
                        Order_price = order.LimitPrice,
                        Qty_Unit = order.Qty_Unit,
                        Product = order.Product_Name,
                        Account = order.Asset_Account_Name,
                        ExchangeGroup = order.Exch_Group_Name,
                        Order_Id = order.OrderId,
                        StockCode = order.InstrumentID,
                        StockName = order.StockName,
                        OpenClose = order.CombOffsetFlag,
                        Order_dir = order.Direction,
                        Order_qty = order.VolumeTotalOriginal,
                        Exchange_no = order.Exchange_no,
                        Limit_price = order.LimitPrice,
                        Step_price = order.Step_price,
                        NewOrder_price = newOrderPrice,
                        NewOrder_qty = newOrder_qty,
                        OrderBatchNo = order.Batch_no,
                        Order_Date = order.Order_Date,
                        OrderMsg = "待确认撤补"
                    });

                }
            }
            if (lst.Count == 0)
            {
                if (counter == SelectedFutuOrders.Count)
                {
                    this.Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                this.Alert("所选订单状态无法撤补");
                return;
            }
            var vm = new FutuSpotOrderModifyDlgViewModel(lst, new List<FutuSpotOrderModifyModel>());
            ShowDialog<FutuSpotOrderModifyDlgView>(vm);
        }

        private ICommand _orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get { return _orderSelectCmd ?? (_orderSelectCmd = new DelegateCommand(DoCheckStatusCommand)); }
        }
        /// <summary>
        /// Reloads with the current check boxes and batches, which is how filter changes take
        /// effect.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetFutuOrderInfos();
        }


        public void OnQuotationRecevied(QuotationData obj)
        {

        }
    }

}

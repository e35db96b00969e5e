/*
 * Shows a live grid of spot orders whose operation kind is "42" and whose batch number belongs to
 * the batch last picked on a futures–spot sync monitor, and offers cancel, re-order and
 * cancel-and-replace actions on the selected rows. Batch selection arrives through two pub/sub
 * events; each replaces BatchNos, rebuilds SpotOrderList through FilterOrderInfo and re-subscribes
 * quotes for the codes collected in listsubs. Order pushes from the in-stock trading data center
 * go through the same filter to insert or remove single rows. The spot price type and price
 * deviation are loaded from a server-side setup template at construction and written back on
 * unload or on a stop-work event. SetSpotRadGridView must be called before grid-based actions,
 * because export, column setup and aggregate updates all use SpotGridView.
 */
using WELVAVEX.Client.Commom;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack only so it can be passed to SubQuotation; quote values are read on
    /// demand with GetLastQuotation rather than from the callback.
    /// </summary>
    public class FutuSpotSyncSpotOrderInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 字段
        /// <summary>
        /// Selected price level used by cancel-and-replace; set to a non-null entry of
        /// PriceTypeList in the constructor.
        /// </summary>
        private ContractPriceType _PriceType;
        /// <summary>
        /// Number of price steps added to the chosen level price in DoCancelAdd; it may be negative
        /// or zero.
        /// </summary>
        private double _PriceDeviation;
        private bool _isTradCancelCheck;//交易被撤单是否显示
        /// <summary>
        /// When false, orders with status "6" are hidden by FilterOrderInfo.
        /// </summary>
        private bool _isTradDoneCheck;
        /// <summary>
        /// Assigned only through SetSpotRadGridView; stays null until the view hands over its grid.
        /// </summary>
        private RadGridView SpotGridView;
        private ObservableCollection<OrderInfo> _SpotOrderList = new ObservableCollection<OrderInfo>();
        private ObservableCollection<OrderInfo> _SelectedSpotOrders = new ObservableCollection<OrderInfo>();
        private ObservableCollection<ContractPriceType> _PriceTypeList = new ObservableCollection<ContractPriceType>();
        /// <summary>
        /// Setup template holding SpotPriceType and SpotPriceDeviation; replaced by the server copy
        /// in the constructor and saved back by SaveSetConfig.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.FutuSpotSyncMonitor;
        /// <summary>
        /// Batch numbers an order must belong to. It starts empty, so FilterOrderInfo rejects every
        /// order until one of the GetBatchNo handlers runs.
        /// </summary>
        List<int> BatchNos = new List<int>();
        /// <summary>
        /// Distinct code/exchange triples of the displayed orders, built up by AddSubQuotationCode
        /// and passed to SubQuotation; it is only appended to between rebuilds.
        /// </summary>
        List<SubQuotationCode> listsubs = new List<SubQuotationCode>();

        #endregion

        #region 属性
        public ObservableCollection<OrderInfo> SpotOrderList
        {
            get { return _SpotOrderList; }
            set { SetProperty(ref _SpotOrderList, value); }
        }
        public ObservableCollection<OrderInfo> SelectedSpotOrders
        {
            get { return _SelectedSpotOrders; }
        }
        public ObservableCollection<ContractPriceType> PriceTypeList
        {
            get { return _PriceTypeList; }
            set { SetProperty(ref _PriceTypeList, value); }
        }
        public ContractPriceType PriceType
        {
            get { return _PriceType; }
            set { SetProperty(ref _PriceType, value); }
        }
        public double PriceDeviation
        {
            get { return _PriceDeviation; }
            set
            {
                // Skips SetProperty when the value is unchanged, so no change notification is
                // raised for the same number.
                if (_PriceDeviation != value)
                {
                    SetProperty(ref _PriceDeviation, value);
                }
            }
        }
        /// <summary>
        /// Changing this flag does not re-filter the grid by itself; the rows change only on the
        /// next GetSpotOrderInfos or on later order pushes.
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }

            set
            {
                SetProperty(ref _isTradCancelCheck, value);
            }
        }

        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }

            set
            {
                SetProperty(ref _isTradDoneCheck, value);
            }
        }
        #endregion

        #region 构造
        /// <summary>
        /// The template must be loaded before GetSpotPriceTypeList, which reads the saved price
        /// type and deviation from st. The first GetSpotOrderInfos runs while BatchNos is empty and
        /// so yields an empty grid.
        /// </summary>
        public FutuSpotSyncSpotOrderInfoViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            GetSpotPriceTypeList();
            listsubs = new List<SubQuotationCode>();
            GetSpotOrderInfos();

            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnSpotOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnSpotOrderInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncProMonitorEventArg>>().Subscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncWaitOrderEventArg>>().Subscribe(GetBatchNo);

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Takes the batch list from the monitor event as a whole, then rebuilds rows and the quote
        /// subscription list for those batches.
        /// </summary>
        private void GetBatchNo(SingleClickFutuSpotSyncProMonitorEventArg obj)
        {
            BatchNos = obj.OrderBatchNos;
            listsubs = new List<SubQuotationCode>();
            GetSpotOrderInfos();
            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
        }

        /// <summary>
        /// Narrows the filter to the single batch of the waiting-order event by clearing and
        /// refilling BatchNos in place.
        /// </summary>
        private void GetBatchNo(SingleClickFutuSpotSyncWaitOrderEventArg obj)
        {
            BatchNos.Clear();
            BatchNos.Add(obj.OrderBatchNo);
            // listsubs is replaced before the rebuild so only codes of orders passing the new
            // batch filter are collected.
            listsubs = new List<SubQuotationCode>();
            GetSpotOrderInfos();
            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
        }

        #endregion

        #region 保存配置

        /// <summary>
        /// Throws if PriceType has been set to null, because PriceTypeNo is read without a check.
        /// </summary>
        public void SaveSetConfig()
        {
            st.SpotPriceType = PriceType.PriceTypeNo;
            st.SpotPriceDeviation = PriceDeviation;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// Saves the current price settings when a stop-work event is published, the same save
        /// UnInit performs.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        #endregion

        #region 解除加载
        /// <summary>
        /// Saves first, then detaches every handler attached in the constructor so no more order
        /// pushes or batch events reach this instance.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnSpotOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnSpotOrderInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncProMonitorEventArg>>().Unsubscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncWaitOrderEventArg>>().Unsubscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }
        #endregion

        #region 现货价格类型
        /// <summary>
        /// Fills the fixed list of eleven price levels: 6 is the latest price, 5 down to 1 are
        /// counterparty levels 1 to 5, and 7 to 11 are own-side levels 1 to 5. DoCancelAdd switches
        /// on these same numbers.
        /// </summary>
        private void GetSpotPriceTypeList()
        {
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 6, PriceTypeName = "最新价" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 5, PriceTypeName = "对手盘1" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 4, PriceTypeName = "对手盘2" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "对手盘3" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "对手盘4" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "对手盘5" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 7, PriceTypeName = "本方盘1" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 8, PriceTypeName = "本方盘2" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 9, PriceTypeName = "本方盘3" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 10, PriceTypeName = "本方盘4" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 11, PriceTypeName = "本方盘5" });
            // Restores the saved level; if the template holds a number not in the list, for
            // example 0, the first entry (latest price, 6) is used.
            PriceType = PriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.SpotPriceType);
            if (PriceType == null)
            {
                PriceType = PriceTypeList.FirstOrDefault();
            }
            PriceDeviation = st.SpotPriceDeviation;
        }
        #endregion

        #region 现货票据
        #region 订单更新接收处理

        /// <summary>
        /// Single order push: updates the grid, re-sends the subscription list in case a new code
        /// was added, then refreshes the grid's aggregate rows.
        /// </summary>
        private void Instance_OnSpotOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateSpotOrderInfo(obj);
                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                UpdateCalculateAggregates(SpotGridView);
            }, "Instance_OnSpotOrderInfoRecevied");
        }

        /// <summary>
        /// Batch push: same as the single-order handler, but the subscription and aggregates are
        /// refreshed once after all orders are processed.
        /// </summary>
        private void Instance_OnSpotOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (OrderInfo info in obj)
                {
                    UpdateSpotOrderInfo(info);
                }
                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                UpdateCalculateAggregates(SpotGridView);
            }, "Instance_OnSpotOrderInfosUpdated");
        }

        /// <summary>
        /// Matches rows by OrderId. A row already shown that now fails the filter is removed; an
        /// unseen order that passes is inserted at the top; an existing row that still passes is
        /// left as it is.
        /// </summary>
        private void UpdateSpotOrderInfo(OrderInfo obj)
        {
            OrderInfo orderInfo = SpotOrderList.FirstOrDefault(p => p.OrderId == obj.OrderId);
            if (orderInfo != null)
            {
                if (!FilterOrderInfo(obj))
                {
                    // Removal is queued with BeginInvoke, while insertion below uses Invoke and
                    // finishes before the method returns.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SpotOrderList.Remove(orderInfo);
                    }), "UpdateSpotOrderInfo");
                }
            }
            else
            {
                if (FilterOrderInfo(obj))
                {
                    Dispatcher.Invoke(() =>
                    {
                        // Inserting at index 0 keeps new orders first, matching the descending
                        // OrderId order of the initial load.
                        SpotOrderList.Insert(0, obj);
                        AddSubQuotationCode(obj.StockCodeNo, obj.StockCode, obj.Exchange_no);
                    }, "UpdateSpotOrderInfo");
                }
            }
        }

        #endregion

        /// <summary>
        /// 初始化获取指令信息
        /// </summary>
        private void GetSpotOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                // Clears the bound list before the rebuild; the final list is assigned further
                // down after filtering.
                SpotOrderList = new ObservableCollection<OrderInfo>();
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                // The data center hands back a ConcurrentBag, whose enumeration order is
                // unspecified, so the rows are sorted afterwards.
                ConcurrentBag<OrderInfo> _OrderList = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                if (_OrderList != null)
                {
                    foreach (OrderInfo _OrderInfo in _OrderList)
                    {
                        if (FilterOrderInfo(_OrderInfo))
                        {
                            _orderInfos.Add(_OrderInfo);
                            AddSubQuotationCode(_OrderInfo.StockCodeNo, _OrderInfo.StockCode, _OrderInfo.Exchange_no);                           
                        }
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    // Sorts by OrderId descending, for example ids 12, 15, 13 become 15, 13, 12.
                    SpotOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                }, "GetSpotOrderInfos");
            }, "GetSpotOrderInfos");
        }

        /// <summary>
        /// Adds a subscription entry only when no entry has the same StockCodeNo, code and
        /// exchange, so repeated orders on one stock add a single entry.
        /// </summary>
        private void AddSubQuotationCode(int StockCodeNo, string StockCode, int ExchangeNo)
        {
            if (listsubs.FirstOrDefault(o => o.StockCodeNo == StockCodeNo && o.Code == StockCode && o.ExchangeNo == ExchangeNo) != null)
            {
                return;
            }
            SubQuotationCode squote = new SubQuotationCode()
            {
                StockCodeNo = StockCodeNo,
                Code = StockCode,
                ExchangeNo = ExchangeNo,
            };
            listsubs.Add(squote);
        }

        /// <summary>
        /// Returns true only when an order passes every check in turn: operation kind "42", batch
        /// in BatchNos, status allowed by the two checkboxes, and operator allowed by the operator
        /// rule below.
        /// </summary>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            if (string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) || orderInfo.Oper_Kind != "42")
            {
                return false;
            }
            if (!BatchNos.Contains(orderInfo.Batch_no))
            {
                return false;
            }
            // Statuses "4" and "7" are shown only when IsTradCancelCheck is set.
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

            // With IsShowOrther set, the order's operator must be in the allowed operator list;
            // otherwise it must be the logged-in operator.
            int[] oporlist = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if ((ConfigCenter.Instance.IsShowOrther && !oporlist.Contains(orderInfo.Operator_no)) || (!ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                // Orders from operator number 99990001 pass the operator rule in both modes.
                if (orderInfo.Operator_no != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", oporlist));
                    return false; //过滤非本地操作员下达的订单
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the view's grid and applies the saved column layout under the key
        /// "FutuSpotSyncOrderInfoViewForSpot", the same key the column dialog uses.
        /// </summary>
        public void SetSpotRadGridView(RadGridView grid)
        {
            SpotGridView = grid;
            GridFieldManager.InitGridField("FutuSpotSyncOrderInfoViewForSpot", SpotGridView);
        }
        #endregion

        #region 表头设置
        private ICommand _SpotCustomColumnsCommand;
        public ICommand SpotCustomColumnsCommand
        {
            get
            {
                if (_SpotCustomColumnsCommand == null)
                {
                    _SpotCustomColumnsCommand = new DelegateCommand(DoSpotCustomColumn);
                }
                return _SpotCustomColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column settings dialog for the same grid key used in SetSpotRadGridView.
        /// </summary>
        private void DoSpotCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuSpotSyncOrderInfoViewForSpot", SpotGridView, null);
            ShowDialog<GridParamDlgView>(vm);
        }
        #endregion

        #region 导出表单数据
        private ICommand _SpotExportDataCommand;
        public ICommand SpotExportDataCommand
        {
            get
            {
                if (_SpotExportDataCommand == null)
                {
                    _SpotExportDataCommand = new DelegateCommand(DoSpotExportData);
                }
                return _SpotExportDataCommand;
            }
        }
        /// <summary>
        /// Exports what SpotGridView currently shows.
        /// </summary>
        private void DoSpotExportData()
        {
            new GridViewExportHelper().Export(SpotGridView, this);
        }
        #endregion

        #region 撤销
        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand(DoCancel);
                }
                return _CancelCommand;
            }
        }
        /// <summary>
        /// Builds cancel rows from the selection, then either shows a confirmation dialog or sends
        /// one cancel request per eligible order directly.
        /// </summary>
        private void DoCancel()
        {
            if (SelectedSpotOrders.Count == 0)
            {
                Alert("请选择要撤销的订单");
                return;
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderCancelModel> lists = new List<FutuSpotOrderCancelModel>();
            int count = 0;
            foreach (OrderInfo o in SelectedSpotOrders)
            {
                // Orders of other operators are counted so that the alert below can tell "all
                // belong to others" apart from "none in a cancellable status".
                if (o.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    count++;
                    continue;
                }
                // Only orders dated on the operator's InitDate and not in status "3", "4", "6",
                // "7", "8", "9" or "a" can be cancelled.
                if (o.Order_Date != op.InitDate || o.OrderStatus == "3" || o.OrderStatus == "4" || o.OrderStatus == "6" || o.OrderStatus == "7" || o.OrderStatus == "8" || o.OrderStatus == "9" || o.OrderStatus == "a")
                {
                    continue;
                }
                lists.Add(new FutuSpotOrderCancelModel()
                {
                    Product = o.Product_Name,
                    Account = o.Asset_Account_Name,
                    ExchangeGroup = o.Exch_Group_Name,
                    Order_Id = o.OrderId,
                    StockCode = o.StockCode,
                    StockName = o.StockName,
                    Exchange_no = o.Exchange_no,
                    Exchange_name = o.Exchange_name,
                    Order_dir = o.Direction,
                    Order_qty = o.VolumeTotalOriginal,
                    Order_Date = o.Order_Date,
                    Order_price = o.LimitPrice,
                    OrderMsg = "待确认撤单"
                });
            }

            if (lists.Count == 0)
            {
                // When every selected order was skipped for its operator, the operator alert is
                // shown; any mix with status skips shows the status alert.
                if (count == SelectedSpotOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法撤单");
                return;
            }

            // Confirmation is on by default when the "befor_cancel_confirm" setting is missing.
            bool BeforCancelConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.BaseSet, "befor_cancel_confirm", true);
            if (BeforCancelConfirm)
            {
                FutuSpotOrderCancelDlgViewModel vm = new FutuSpotOrderCancelDlgViewModel(new List<FutuSpotOrderCancelModel>(), lists);
                ShowDialog<FutuSpotOrderCancelDlgView>(vm);//撤单前需进行弹窗提醒
            }
            else
            {
                // Applies the same operator, date and status checks again, because this loop walks
                // SelectedSpotOrders rather than the lists built above.
                foreach (OrderInfo o in SelectedSpotOrders)
                {
                    if (o.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no ||
                        o.Order_Date != op.InitDate || o.OrderStatus == "3" || o.OrderStatus == "4" ||
                        o.OrderStatus == "6" || o.OrderStatus == "7" || o.OrderStatus == "8" || o.OrderStatus == "9" || o.OrderStatus == "a")
                    {
                        continue;
                    }
                    // Each cancel carries only the order date and id, on a copy built from the
                    // operator's common fields, with the menu number looked up from its function
                    // code.
                    ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.order_date = o.Order_Date;
                    req.order_id = o.OrderId;
                    string error;
                    // Sends asynchronously with a timeout argument of 5000; the result arrives in
                    // Instance_OnSpotCancelReceviedCallBack.
                    op.TradeLogic.AsyncSend(req, out error, Instance_OnSpotCancelReceviedCallBack, 5000);
                }
            }
        }

        /// <summary>
        /// Detaches itself from the request first so a request reports its result only once, then
        /// logs failures to the message center.
        /// </summary>
        private void Instance_OnSpotCancelReceviedCallBack(ReqBaseDTO req1, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req1.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;
            if (!req1.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req1.ErrorInfo);
            }
        }
        #endregion

        #region 补单

        private ICommand _AdditionalCommand;
        public ICommand AdditionalCommand
        {
            get
            {
                if (_AdditionalCommand == null)
                {
                    _AdditionalCommand = new DelegateCommand(DoAdditional);
                }
                return _AdditionalCommand;
            }
        }
        /// <summary>
        /// Prepares re-order rows for orders that were cancelled today and lets the user confirm
        /// them in the dialog.
        /// </summary>
        private void DoAdditional()
        {
            if (SelectedSpotOrders.Count == 0)
            {
                Alert("请选择需补单的订单");
                return;
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderAdditionalModel> lists = new List<FutuSpotOrderAdditionalModel>();
            int count = 0;
            foreach (OrderInfo o in SelectedSpotOrders)
            {
                if (o.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    count++;
                    continue;
                }
                if (o.Order_Date != op.InitDate)
                {
                    continue;
                }
                // Only statuses "4", "7" and "8" can be re-ordered; the rest are skipped without
                // being counted.
                if (o.OrderStatus != "4" && o.OrderStatus != "7" && o.OrderStatus != "8")
                {
                    continue;
                }

                // This lookup passes InstrumentID as the code, unlike DoCancelAdd, which passes
                // StockCode.
                QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(o.StockCodeNo, o.Exchange_no, o.InstrumentID);
                double maxprice = 0;
                double minprice = 0;
                if (qd != null && qd.stockData != null)
                {
                    // Converts raw limit prices by PriceUnit, using 1000 when it is 0; for example
                    // an UpPrice of 11000 with unit 1000 gives 11.0. With no quote, both limits
                    // stay 0.
                    maxprice = ((double)qd.stockData.UpPrice) / (qd.stockData.PriceUnit == 0 ? 1000 : qd.stockData.PriceUnit);
                    minprice = ((double)qd.stockData.DownPrice) / (qd.stockData.PriceUnit == 0 ? 1000 : qd.stockData.PriceUnit);
                }

                // The new quantity defaults to the order's cancelled amount and the new price to
                // its old limit price.
                lists.Add(new FutuSpotOrderAdditionalModel()
                {
                    Product = o.Product_Name,
                    Account = o.Asset_Account_Name,
                    ExchangeGroup = o.Exch_Group_Name,
                    ProductNo = o.Product_No,
                    AccountNo = o.Asset_account_No,
                    ExchangeGroupNo = o.Exch_group_No,
                    Order_Id = o.OrderId,
                    StockCode = o.StockCode,
                    StockName = o.StockName,
                    Exchange_no = o.Exchange_no,
                    Order_dir = o.Direction,
                    Order_qty = o.VolumeTotalOriginal,
                    Limit_price = o.LimitPrice,
                    NewOrder_price = o.LimitPrice,
                    MaxPrice = maxprice,
                    MinPrice = minprice,
                    NewOrder_qty = o.CancelAmount,
                    OrderBatchNo = o.Batch_no,
                    Order_Date = o.Order_Date,
                    OrderMsg = "待确认补单"
                });
            }
            if (lists.Count == 0)
            {
                if (count == SelectedSpotOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法补单");
                return;
            }

            // Passes operation kind "42", the same kind FilterOrderInfo requires.
            FutuSpotOrderAdditionalDlgViewModel vm = new FutuSpotOrderAdditionalDlgViewModel(new List<FutuSpotOrderAdditionalModel>(), lists, "42");
            ShowDialog<FutuSpotOrderModifyDlgView>(vm);
        }
        #endregion

        #region 撤补单

        private ICommand _CancelAddCommand;
        public ICommand CancelAddCommand
        {
            get
            {
                if (_CancelAddCommand == null)
                {
                    _CancelAddCommand = new DelegateCommand(DoCancelAdd);
                }
                return _CancelAddCommand;
            }
        }
        /// <summary>
        /// For each eligible order, computes a replacement price from the live quote using
        /// PriceType and PriceDeviation, then opens the modify dialog with the old and new values.
        /// </summary>
        private void DoCancelAdd()
        {
            if (SelectedSpotOrders.Count == 0)
            {
                Alert("请选择需撤补的订单");
                return;
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderModifyModel> lists = new List<FutuSpotOrderModifyModel>();
            int count = 0;
            foreach (OrderInfo o in SelectedSpotOrders)
            {
                if (o.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    count++;
                    continue;
                }
                // Uses the same date and status exclusions as DoCancel.
                if (o.Order_Date != op.InitDate || o.OrderStatus == "3" || o.OrderStatus == "4" ||
                    o.OrderStatus == "6" || o.OrderStatus == "7" || o.OrderStatus == "8" || o.OrderStatus == "9" || o.OrderStatus == "a")
                {
                    continue;
                }

                QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(o.StockCodeNo, o.Exchange_no, o.StockCode);
                // Computed in raw quote units and converted by PriceUnit at the end; stays 0 when
                // no quote is available.
                double newprice = 0;//最新价格

                if (qd != null && qd.stockData != null)
                {
                    // Direction 1 takes counterparty levels from the sell side and own-side levels
                    // from the buy side; other directions use the opposite sides. Each case falls
                    // back toward level 1 when the chosen level is 0, and to NewPrice when all are
                    // 0.
                    switch (PriceType.PriceTypeNo)
                    {
                        // Counterparty level 5; for direction 1 with SellPrice5 and SellPrice4
                        // both 0 and SellPrice3 10500, the result is 10500.
                        case 1:
                            newprice = o.Direction == 1 ? ((qd.stockData.SellPrice5 != 0) ? qd.stockData.SellPrice5 :
                                ((qd.stockData.SellPrice4 != 0) ? qd.stockData.SellPrice4 :
                                ((qd.stockData.SellPrice3) != 0 ? qd.stockData.SellPrice3 :
                                ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                qd.stockData.NewPrice))))) :
                                ((qd.stockData.BuyPrice5 != 0) ? qd.stockData.BuyPrice5 :
                                ((qd.stockData.BuyPrice4 != 0) ? qd.stockData.BuyPrice4 :
                                ((qd.stockData.BuyPrice3) != 0 ? qd.stockData.BuyPrice3 :
                                ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                    ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                    qd.stockData.NewPrice)))));
                            break;
                        case 2:
                            newprice = o.Direction == 1 ? ((qd.stockData.SellPrice4 != 0) ? qd.stockData.SellPrice4 :
                                            ((qd.stockData.SellPrice3) != 0 ? qd.stockData.SellPrice3 :
                                            ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice)))) :
                                            ((qd.stockData.BuyPrice4 != 0) ? qd.stockData.BuyPrice4 :
                                            ((qd.stockData.BuyPrice3) != 0 ? qd.stockData.BuyPrice3 :
                                            ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice))));
                            break;
                        case 3:
                            newprice = o.Direction == 1 ? ((qd.stockData.SellPrice3) != 0 ? qd.stockData.SellPrice3 :
                                            ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice))) :
                                            ((qd.stockData.BuyPrice3) != 0 ? qd.stockData.BuyPrice3 :
                                            ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice)));
                            break;
                        case 4:
                            newprice = o.Direction == 1 ? ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice)) :
                                            ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice));
                            break;
                        case 5:
                            newprice = o.Direction == 1 ? ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice) :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice);
                            break;
                        // Latest price is used for both directions.
                        case 6:
                            newprice = qd.stockData.NewPrice;
                            break;
                        // Own-side level 1; for direction 1 this reads BuyPrice1.
                        case 7:
                            newprice = o.Direction == 1 ? ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice) :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice);
                            break;
                        case 8:
                            newprice = o.Direction == 1 ? ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice)) :
                                            ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice));
                            break;
                        case 9:
                            newprice = o.Direction == 1 ? ((qd.stockData.BuyPrice3) != 0 ? qd.stockData.BuyPrice3 :
                                            ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice))) :
                                            ((qd.stockData.SellPrice3) != 0 ? qd.stockData.SellPrice3 :
                                            ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice)));
                            break;
                        case 10:
                            newprice = o.Direction == 1 ? ((qd.stockData.BuyPrice4 != 0) ? qd.stockData.BuyPrice4 :
                                            ((qd.stockData.BuyPrice3) != 0 ? qd.stockData.BuyPrice3 :
                                            ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice)))) :
                                            ((qd.stockData.SellPrice4 != 0) ? qd.stockData.SellPrice4 :
                                            ((qd.stockData.SellPrice3) != 0 ? qd.stockData.SellPrice3 :
                                            ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice))));
                            break;
                        case 11:
                            newprice = o.Direction == 1 ? ((qd.stockData.BuyPrice5 != 0) ? qd.stockData.BuyPrice5 :
                                            ((qd.stockData.BuyPrice4 != 0) ? qd.stockData.BuyPrice4 :
                                            ((qd.stockData.BuyPrice3) != 0 ? qd.stockData.BuyPrice3 :
                                            ((qd.stockData.BuyPrice2 != 0) ? qd.stockData.BuyPrice2 :
                                            ((qd.stockData.BuyPrice1) != 0 ? qd.stockData.BuyPrice1 :
                                            qd.stockData.NewPrice))))) :
                                            ((qd.stockData.SellPrice5 != 0) ? qd.stockData.SellPrice5 :
                                            ((qd.stockData.SellPrice4) != 0 ? qd.stockData.SellPrice4 :
                                            ((qd.stockData.SellPrice3) != 0 ? qd.stockData.SellPrice3 :
                                            ((qd.stockData.SellPrice2 != 0) ? qd.stockData.SellPrice2 :
                                            ((qd.stockData.SellPrice1) != 0 ? qd.stockData.SellPrice1 :
                                            qd.stockData.NewPrice)))));
                            break;
                    }
                    // Adds the deviation in raw units: with Step_price 0.01, PriceDeviation 2 and
                    // PriceUnit 1000, 20 is added, so 10500 becomes 10520.
                    newprice += o.Step_price * PriceDeviation * ((qd.stockData.PriceUnit == 0) ? 1000 : qd.stockData.PriceUnit);
                    // Clamps to the raw up and down limits before conversion; with UpPrice 10510,
                    // 10520 becomes 10510.
                    if (newprice > qd.stockData.UpPrice)
                    {
                        newprice = qd.stockData.UpPrice;
                    }
                    if (newprice < qd.stockData.DownPrice)
                    {
                        newprice = qd.stockData.DownPrice;
                    }

                    // Converts to a price, for example 10510 with unit 1000 gives 10.51.
                    newprice = newprice / ((qd.stockData.PriceUnit == 0) ? 1000 : qd.stockData.PriceUnit);
                }
                // A result of exactly 0, such as when no quote was found, keeps the order's
                // original limit price.
                double limitprice = (newprice == 0) ? o.LimitPrice : newprice;
                // The replacement quantity is the full original order quantity, not the remaining
                // quantity.
                long restQty = o.VolumeTotalOriginal;
                lists.Add(new FutuSpotOrderModifyModel()
                {
                    Product_No = o.Product_No,
                    Exch_group_No = o.Exch_group_No,
                    Asset_account_No = o.Asset_account_No,
                    StockCodeNo = o.StockCodeNo,
                    HedgeType = o.CombHedgeFlag,
                    Execution_amt = o.Execution_amt,
                    Order_price = o.LimitPrice,
                    Qty_Unit = o.Qty_Unit,
                    Product = o.Product_Name,
                    Account = o.Asset_Account_Name,
                    ExchangeGroup = o.Exch_Group_Name,
                    Order_Id = o.OrderId,
                    StockCode = o.StockCode,
                    StockName = o.StockName,
                    Exchange_no = o.Exchange_no,
                    Order_dir = o.Direction,
                    Order_qty = o.VolumeTotalOriginal,
                    Limit_price = o.LimitPrice,
                    NewOrder_price = limitprice,
                    NewOrder_qty = restQty,
                    OrderBatchNo = o.Batch_no,
                    Order_Date = o.Order_Date,
                    OrderMsg = "待确认撤补"
                });
            }
            if (lists.Count == 0)
            {
                if (count == SelectedSpotOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法撤补");
                return;
            }

            FutuSpotOrderModifyDlgViewModel vm = new FutuSpotOrderModifyDlgViewModel(new List<FutuSpotOrderModifyModel>(), lists);
            ShowDialog<FutuSpotOrderModifyDlgView>(vm);//撤单前需进行弹窗提醒
        }
        #endregion

        #region 刷新
        private ICommand _orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    _orderSelectCmd = new DelegateCommand(DoCheckStatusCommand);
                }
                return _orderSelectCmd;
            }
        }
        /// <summary>
        /// Rebuilds the rows from the data center's local orders under the current filter and
        /// checkbox state, without querying the server.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetSpotOrderInfos();
        }

        /// <summary>
        /// Rebuilds from local data, then asks the data center to query orders again; results of
        /// that query reach the grid through the order push handlers.
        /// </summary>
        public void DoRefurbish()
        {
            GetSpotOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }
        #endregion

        #region 行情刷新
        /// <summary>
        /// Left empty; the order actions read quotes with GetLastQuotation when they run.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {

        }
        #endregion

    }
}

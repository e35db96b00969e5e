/*
 * Shows the futures orders of the selected batch numbers in a grid and lets the current operator
 * cancel, resubmit or cancel-and-replace the ones selected. Orders come from the futures trading
 * data center and pass through FilterOrderInfo. Each accepted order's code goes into a
 * deduplicated subscription list (listsubs), which is sent to QuotationDataCenter after every
 * reload and every order push. Two pub/sub events supply batch numbers, and each one resets
 * listsubs and reloads the grid. The price type and deviation are read from a template stored on
 * the server, and are written back on UnInit or on a stop-work event.
 */
using WELVAVEX.ClientPlugin;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotSyncFutuOrderInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region DataContext

        /// <summary>
        /// Bound to the grid. GetFutuOrderInfos replaces this collection as a whole rather than
        /// editing it, so the setter raises the change notification that makes the grid rebind.
        /// </summary>
        private ObservableCollection<OrderInfo> _FutuOrderList = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> FutuOrderList
        {
            get { return this._FutuOrderList; }
            set
            {
                this.SetProperty<ObservableCollection<OrderInfo>>(ref this._FutuOrderList, value, "FutuOrderList");
            }
        }

        /// <summary>
        /// Has no setter, and nothing in this class adds to it. Its contents arrive through the
        /// returned collection, and the cancel, resubmit and cancel-and-replace commands only read
        /// it.
        /// </summary>
        private ObservableCollection<OrderInfo> _SelectedFutuOrders = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectedFutuOrders
        {
            get { return this._SelectedFutuOrders; }
        }

        /// <summary>
        /// Filled once with three entries by GetSpotPriceTypeList. PriceType is always picked from
        /// this list.
        /// </summary>
        private ObservableCollection<ContractPriceType> _PriceTypeList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> PriceTypeList
        {
            get { return this._PriceTypeList; }
            set
            {
                this.SetProperty<ObservableCollection<ContractPriceType>>(ref this._PriceTypeList, value, "PriceTypeList");
            }
        }

        /// <summary>
        /// Its PriceTypeNo selects the quote side in DoCancelAdd and is stored as st.SpotPriceType
        /// when the settings are saved.
        /// </summary>
        private ContractPriceType _PriceType;
        public ContractPriceType PriceType
        {
            get { return this._PriceType; }
            set
            {
                this.SetProperty<ContractPriceType>(ref this._PriceType, value, "PriceType");
            }
        }

        /// <summary>
        /// The number of price steps added to the base price in DoCancelAdd. For example, 2 with a
        /// Step_price of 0.2 adds 0.4, and a negative value lowers the price.
        /// </summary>
        private double _PriceDeviation;
        public double PriceDeviation
        {
            get { return _PriceDeviation; }
            set
            {
                if (_PriceDeviation != value)
                {
                    this.SetProperty<double>(ref this._PriceDeviation, value, "PriceDeviation");
                }
            }
        }

        /// <summary>
        /// When false, FilterOrderInfo hides orders with status "4" or "7". Changing it does not
        /// refilter by itself; the grid changes only when GetFutuOrderInfos runs again, for example
        /// through OrderSelectCmd.
        /// </summary>
        private bool _isTradCancelCheck;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty<bool>(ref _isTradCancelCheck, value, "IsTradCancelCheck");
            }
        }

        /// <summary>
        /// When false, FilterOrderInfo hides orders with status "6". As with the cancel flag, the
        /// list is refiltered only on the next reload.
        /// </summary>
        private bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty<bool>(ref _isTradDoneCheck, value, "IsTradDoneCheck");
            }
        }

        #endregion

        #region Member

        /// <summary>
        /// Replaced in the constructor by the template loaded from the server. SaveSetConfig writes
        /// the current price settings back into it.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The key under which the template is both loaded and saved.
        /// </summary>
        ConfigType configtype = ConfigType.FutuSpotSyncFutuOrderInfoParamDlg;
        /// <summary>
        /// Only orders whose Batch_no is in this list pass the filter. It starts empty, so the load
        /// in the constructor shows no rows until one of the batch events supplies numbers.
        /// </summary>
        private List<int> BatchNos = new List<int>();
        /// <summary>
        /// Codes to subscribe, with no duplicates, built by AddSubQuotationCode. It is replaced by
        /// a new list each time the batch numbers change.
        /// </summary>
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();

        /// <summary>
        /// Stays null until the view calls SetFutuRadGridView. It is used for aggregates, column
        /// setup and export.
        /// </summary>
        private RadGridView FutuGridView;

        #endregion

        #region Construction

        public FutuSpotSyncFutuOrderInfoViewModel()
            : base()
        {
            // Must run before GetSpotPriceTypeList, which reads SpotPriceType and
            // SpotPriceDeviation from st.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            GetSpotPriceTypeList();

            listsubs = new List<SubQuotationCode>();

            // Fills listsubs through AddSubQuotationCode. The subscription call below sends
            // whatever listsubs holds at that point.
            GetFutuOrderInfos();

            QuotationDataCenter.Instance.SubQuotation(listsubs, this);

            // Both trading data center handlers move their work onto the dispatcher before
            // touching FutuOrderList.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied += new Action<OrderInfo>(Instance_OnFutuOrderInfoRecevied);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated += new Action<List<OrderInfo>>(Instance_OnFutuOrderInfosUpdated);
            // The two event types are handled by the two GetBatchNo overloads, which the compiler
            // picks by parameter type.
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncProMonitorEventArg>>().Subscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncWaitOrderEventArg>>().Subscribe(GetBatchNo);
            // A stop-work event saves the price settings, the same way UnInit does.
            EventAggregator.GetEvent<PubSubEvent<Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Adopts the event's list as the new batch filter. It then starts a fresh subscription
        /// list, reloads the grid and resubscribes.
        /// </summary>
        private void GetBatchNo(SingleClickFutuSpotSyncProMonitorEventArg obj)
        {
            this.BatchNos = obj.OrderBatchNos;
            listsubs = new List<SubQuotationCode>();
            GetFutuOrderInfos();
            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
        }

        /// <summary>
        /// Narrows the filter to the single batch carried by the event, then reloads and
        /// resubscribes the same way as the other overload.
        /// </summary>
        private void GetBatchNo(SingleClickFutuSpotSyncWaitOrderEventArg obj)
        {
            this.BatchNos.Clear();
            this.BatchNos.Add(obj.OrderBatchNo);
            listsubs = new List<SubQuotationCode>();
            GetFutuOrderInfos();
            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
        }

        /// <summary>
        /// Copies the chosen price type number and the deviation into the template and saves it to
        /// the server under configtype.
        /// </summary>
        public void SaveSetConfig()
        {
            st.SpotPriceType = PriceType.PriceTypeNo;
            st.SpotPriceDeviation = PriceDeviation;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        private void ForceToSave(Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Saves the settings first, then detaches every handler added in the constructor. C#
        /// delegate removal matches by target and method, so the newly created delegates remove the
        /// ones attached earlier.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied -= new Action<OrderInfo>(Instance_OnFutuOrderInfoRecevied);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated -= new Action<List<OrderInfo>>(Instance_OnFutuOrderInfosUpdated);
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncProMonitorEventArg>>().Unsubscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncWaitOrderEventArg>>().Unsubscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }

        /// <summary>
        /// Offers last price (6), counterparty price (5) and own-side price (7). It selects the
        /// entry whose number equals the saved SpotPriceType, so a saved 5 selects the second
        /// entry. If nothing matches, for example a saved 0, it falls back to the first entry, 6.
        /// </summary>
        private void GetSpotPriceTypeList()
        {
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 6, PriceTypeName = "最新价" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 5, PriceTypeName = "对手盘" });
            PriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 7, PriceTypeName = "本方盘" });
            PriceType = PriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.SpotPriceType);
            if (PriceType == null)
            {
                PriceType = PriceTypeList.FirstOrDefault();
            }

            PriceDeviation = st.SpotPriceDeviation;
        }

        /// <summary>
        /// 成交回报
        /// </summary>
        /// <param name="obj"></param>
        void Instance_OnFutuOrderInfoRecevied(OrderInfo obj)
        {
            // Applies a single pushed order, then resubscribes so that a newly added code starts
            // receiving quotes, then recalculates the grid aggregates.
            myDispatachInvoke(() =>
            {
                UpdateFutuOrderInfo(obj);

                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                UpdateCalculateAggregates(FutuGridView);
            });
        }

        /// <summary>
        /// 成交回报
        /// </summary>
        /// <param name="obj"></param>
        void Instance_OnFutuOrderInfosUpdated(List<OrderInfo> obj)
        {
            // Batch form of the single-order handler: every order is applied before one
            // resubscribe and one aggregate refresh.
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateFutuOrderInfo(item);
                }

                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                UpdateCalculateAggregates(FutuGridView);
            });
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateFutuOrderInfo(OrderInfo obj)
        {
            // Rows are matched to pushed orders by OrderId alone.
            OrderInfo orderInfo = FutuOrderList.FirstOrDefault((OrderInfo p) => { return p.OrderId == obj.OrderId; });
            if (orderInfo != null)
            {
                // A row already listed is removed only when the pushed version no longer passes
                // the filter, for example when its status turns to "6" while IsTradDoneCheck is
                // off. An existing row that still passes is left as it is.
                if (!FilterOrderInfo(obj))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FutuOrderList.Remove(orderInfo);
                    }));
                }
                return;
            }

            // A new order that passes the filter goes to the top, which matches the descending
            // OrderId order used by a full reload. Its code is also added to listsubs.
            if (FilterOrderInfo(obj))
            {
                Dispatcher.Invoke((() =>
                {
                    FutuOrderList.Insert(0, obj);
                    AddSubQuotationCode(obj.StockCodeNo, obj.StockCode, obj.Exchange_no);
                }));
            }
        }

        #endregion

        #region Funcation

        /// <summary>
        /// Empties the grid at once, filters every order held by the data center, and collects the
        /// subscription codes of the accepted orders. It then shows the accepted orders sorted by
        /// OrderId descending; for example, orders 101, 105 and 103 appear as 105, 103, 101.
        /// </summary>
        private void GetFutuOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                FutuOrderList = new ObservableCollection<OrderInfo>();
                List<OrderInfo> _orderInfos = new List<OrderInfo>();

                List<OrderInfo> _FutuOrderInfos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos();
                foreach (var item in _FutuOrderInfos)
                {
                    if (FilterOrderInfo(item))
                    {
                        _orderInfos.Add(item);
                        AddSubQuotationCode(item.StockCodeNo, item.InstrumentID, item.Exchange_no);
                    }
                }

                Dispatcher.Invoke((() =>
                {
                    FutuOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending((OrderInfo p) => { return p.OrderId; }));
                }));
            });
        }

        /// <summary>
        /// Adds a code only when no existing entry matches all three fields, so repeated orders on
        /// the same instrument add one subscription.
        /// </summary>
        private void AddSubQuotationCode(int StockCodeNo, string StockCode, int ExchangeNo)
        {
            SubQuotationCode item0 = listsubs.FirstOrDefault(o => { return o.StockCodeNo == StockCodeNo && o.Code == StockCode && o.ExchangeNo == ExchangeNo; });
            if (item0 != null)
            {
                return;
            }

            SubQuotationCode item = new SubQuotationCode() { StockCodeNo = StockCodeNo, Code = StockCode, ExchangeNo = ExchangeNo };
            listsubs.Add(item);
        }

        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            // Oper_Kind must be exactly "42". A null or blank value is rejected before the
            // comparison.
            if (string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) || (orderInfo.Oper_Kind != "42"))
                return false;
            if (!this.BatchNos.Contains(orderInfo.Batch_no))
                return false;

            // Statuses "4" and "7" are shown only when the cancel check is on, and status "6" only
            // when the traded check is on.
            if (!IsTradCancelCheck && (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "7"))//已撤、已拒绝
                return false;
            if (!IsTradDoneCheck && (orderInfo.OrderStatus == "6"))//已成交
                return false;
            // The operator numbers allowed for display. This list is fetched on every call and
            // also written to the debug log.
            int[] otheroperlist = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With IsShowOrther on, the order's operator must be in the allowed list; with it off,
            // the order's operator must be the current one. An order failing this test is still
            // kept when Operator_no is 99990001.
            if ((ConfigCenter.Instance.IsShowOrther && !otheroperlist.Contains(orderInfo.Operator_no)) || (!ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (orderInfo.Operator_no != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", otheroperlist));
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region RadGridViewConfig

        /// <summary>
        /// The view hands its grid over here, and the column layout is set up under the same key
        /// that DoFutuCustomColumn uses.
        /// </summary>
        public void SetFutuRadGridView(RadGridView grid)
        {
            this.FutuGridView = grid;
            GridFieldManager.InitGridField("FutuSpotSyncOrderInfoViewForFutu", FutuGridView);
        }

        private ICommand _FutuCustomColumnsCommand;
        /// <summary>
        /// This and the other commands are created on first access and then reused.
        /// </summary>
        public ICommand FutuCustomColumnsCommand
        {
            get
            {
                if (this._FutuCustomColumnsCommand == null)
                {
                    this._FutuCustomColumnsCommand = new DelegateCommand(DoFutuCustomColumn);
                }
                return this._FutuCustomColumnsCommand;
            }
        }

        private void DoFutuCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuSpotSyncOrderInfoViewForFutu", this.FutuGridView, null);
            ShowDialog<GridParamDlgView>(vm);
        }

        private ICommand _FutuExportDataCommand;
        public ICommand FutuExportDataCommand
        {
            get
            {
                if (this._FutuExportDataCommand == null)
                {
                    this._FutuExportDataCommand = new DelegateCommand(DoFutuExportData);
                }
                return this._FutuExportDataCommand;
            }
        }

        /// <summary>
        /// Exports whatever FutuGridView currently displays.
        /// </summary>
        private void DoFutuExportData()
        {
            GridViewExportHelper h = new GridViewExportHelper();
            h.Export(this.FutuGridView, this);
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get { return this._CancelCommand ?? (_CancelCommand = new DelegateCommand(DoCancel)); }
        }

        /// <summary>
        /// Counts the selected orders that belong to other operators. Orders are eligible when they
        /// are the current operator's, dated oper.InitDate, and not in a finished or cancelling
        /// status. When none are eligible, the message depends on whether every selected order was
        /// foreign. Example: three selected, one foreign and two already traded gives errornum 1,
        /// which is not 3, so the status message is shown.
        /// </summary>
        private void DoCancel()
        {
            if (SelectedFutuOrders.Count == 0)
            {
                Alert("请选择要撤销的订单");
                return;
            }

            Operator oper = DataCenter.OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderCancelModel> listcancelmodel = new List<FutuSpotOrderCancelModel>();
            int errornum = 0;
            foreach (var item in SelectedFutuOrders)
            {
                if (item.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    errornum++;
                }
                else if (item.Order_Date == oper.InitDate
                    && item.OrderStatus != "3"//已完成
                    && item.OrderStatus != "4"//已撤
                    && item.OrderStatus != "6"//成交
                    && item.OrderStatus != "7"//已拒绝
                    && item.OrderStatus != "8"//非法(未成交撤单)
                    && item.OrderStatus != "9"//部份撤单
                    && item.OrderStatus != "a")//等待撤单
                {
                    listcancelmodel.Add(new FutuSpotOrderCancelModel()
                    {
                        Product = item.Product_Name,
                        Account = item.Asset_Account_Name,
                        ExchangeGroup = item.Exch_Group_Name,
                        Order_Id = item.OrderId,
                        StockCode = item.InstrumentID,
                        StockName = item.StockName,
                        OpenClose = item.CombOffsetFlag,
                        Order_dir = item.Direction,
                        Order_qty = item.VolumeTotalOriginal,
                        Order_Date = item.Order_Date,
                        Order_price = item.LimitPrice,
                        OrderMsg = "待确认撤单",
                    });
                }
            }

            if (listcancelmodel.Count == 0)
            {
                if (errornum == SelectedFutuOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                else
                {
                    Alert("所选订单状态无法撤单");
                    return;
                }
            }

            // The setting defaults to true, which shows a confirmation dialog listing the eligible
            // orders. When it is off, cancel requests are sent directly, after rechecking the same
            // conditions for each selected order.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.FutuSpotSyncOrderInfoParamDlg, "befor_cancel_confirm", true))
            {
                FutuSpotOrderCancelDlgViewModel vm = new FutuSpotOrderCancelDlgViewModel(listcancelmodel, new List<FutuSpotOrderCancelModel>());
                ShowDialog<FutuSpotOrderCancelDlgView>(vm);
            }
            else
            {
                foreach (var item in SelectedFutuOrders)
                {
                    if (item.Operator_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                        && item.Order_Date == oper.InitDate
                        && item.OrderStatus != "3"//已完成
                        && item.OrderStatus != "4"//已撤
                        && item.OrderStatus != "6"//成交
                        && item.OrderStatus != "7"//已拒绝
                        && item.OrderStatus != "8"//非法(未成交撤单)
                        && item.OrderStatus != "9"//部份撤单
                        && item.OrderStatus != "a")//等待撤单
                    {
                        // The request is built from the operator's common DTO. The menu number is
                        // looked up from the request's own function code, and the order is
                        // identified by its date and OrderId.
                        ReqFunctdfutuL_4_12DTO req = new ReqFunctdfutuL_4_12DTO(oper.CommonDTO);
                        req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                        req.order_date = item.Order_Date;
                        req.order_id = item.OrderId;
                        string data;
                        oper.TradeLogic.AsyncSend(req, out data, Instance_OnFutuCancelReceviedCallBack, 5000);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches itself from the request before checking it, then logs any failure to the
        /// message log.
        /// </summary>
        void Instance_OnFutuCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0);
            }
        }

        private ICommand _AdditionalCommand;
        public ICommand AdditionalCommand
        {
            get { return this._AdditionalCommand ?? (_AdditionalCommand = new DelegateCommand(DoAdditional)); }
        }

        /// <summary>
        /// Offers resubmission of today's orders from the current operator that ended with status
        /// "4", "7" or "8". Price limits come from the last quote and stay 0 when no futures quote
        /// is available.
        /// </summary>
        private void DoAdditional()
        {
            if (SelectedFutuOrders.Count == 0)
            {
                Alert("请选择需补单的订单");
                return;
            }

            Operator oper = DataCenter.OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderAdditionalModel> listadditionalmodel = new List<FutuSpotOrderAdditionalModel>();
            int errornum = 0;
            foreach (var item in SelectedFutuOrders)
            {
                if (item.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    errornum++;
                }
                else if (item.Order_Date == oper.InitDate)
                {
                    if (item.OrderStatus == "4"//已撤
                        || item.OrderStatus == "7"//已拒绝
                        || item.OrderStatus == "8")//非法(未成交撤单)
                    {
                        QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.Exchange_no, item.InstrumentID);
                        double _maxPrice = 0;
                        double _minPrice = 0;
                        if (qd != null && qd.futuData != null)
                        {
                            _maxPrice = qd.futuData.UpperLimitPrice;
                            _minPrice = qd.futuData.LowerLimitPrice;
                        }

                        listadditionalmodel.Add(new FutuSpotOrderAdditionalModel()
                        {
                            Product = item.Product_Name,
                            Account = item.Asset_Account_Name,
                            ExchangeGroup = item.Exch_Group_Name,
                            Exchange_no = item.Exchange_no,
                            ProductNo = item.Product_No,
                            AccountNo = item.Asset_account_No,
                            ExchangeGroupNo = item.Exch_group_No,
                            Order_Id = item.OrderId,
                            HedgeType = item.CombHedgeFlag,
                            StockCode = item.InstrumentID,
                            StockName = item.StockName,
                            OpenClose = item.CombOffsetFlag,
                            Order_dir = item.Direction,
                            Order_qty = item.VolumeTotalOriginal,
                            Limit_price = item.LimitPrice,
                            Step_price = item.Step_price,
                            NewOrder_price = item.LimitPrice,
                            MaxPrice = _maxPrice,
                            MinPrice = _minPrice,
                            NewOrder_qty = (item.OrderStatus == "8") ? item.VolumeTotalOriginal : item.CancelAmount,//非法(未成交撤单)
                            OrderBatchNo = item.Batch_no,
                            Order_Date = item.Order_Date,
                            OrderMsg = "待确认补单",
                        });
                    }
                }
            }

            if (listadditionalmodel.Count == 0)
            {
                if (errornum == SelectedFutuOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                else
                {
                    Alert("所选订单状态无法补单");
                    return;
                }
            }

            // The dialog receives "42", the same Oper_Kind value that FilterOrderInfo requires.
            FutuSpotOrderAdditionalDlgViewModel vm =
                new FutuSpotOrderAdditionalDlgViewModel(listadditionalmodel, new List<FutuSpotOrderAdditionalModel>(), "42");
            ShowDialog<FutuSpotOrderModifyDlgView>(vm);
        }

        private ICommand _CancelAddCommand;
        public ICommand CancelAddCommand
        {
            get { return this._CancelAddCommand ?? (_CancelAddCommand = new DelegateCommand(DoCancelAdd)); }
        }

        /// <summary>
        /// Uses the same eligibility rule as DoCancel. It computes a replacement price from the
        /// latest quote, the chosen price type and the deviation, while the quantity stays at the
        /// original volume.
        /// </summary>
        private void DoCancelAdd()
        {
            if (SelectedFutuOrders.Count == 0)
            {
                Alert("请选择需撤补的订单");
                return;
            }

            Operator oper = DataCenter.OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotOrderModifyModel> listmodifymodel = new List<FutuSpotOrderModifyModel>();
            int errornum = 0;
            foreach (var item in SelectedFutuOrders)
            {
                if (item.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    errornum++;
                }
                else if (item.Order_Date == oper.InitDate
                    && item.OrderStatus != "3"//已完成
                    && item.OrderStatus != "4"//已撤
                    && item.OrderStatus != "6"//成交
                    && item.OrderStatus != "7"//已拒绝
                    && item.OrderStatus != "8"//非法(未成交撤单)
                    && item.OrderStatus != "9"//部份撤单
                    && item.OrderStatus != "a")//等待撤单
                {

                    QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.Exchange_no, item.InstrumentID);
                    double _modifyprice = 0;
                    if (qd != null && qd.futuData != null)
                    {
                        // Types 1–5 use the counterparty side: a buy (Direction 1) takes
                        // AskPrice1, anything else takes BidPrice1. Types 7–11 reverse that and
                        // use the own side. A zero best price falls back to LastPrice, and any
                        // other type leaves 0 before the deviation is added.
                        switch (PriceType.PriceTypeNo)
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5://对手盘价
                                _modifyprice = item.Direction == 1 ? (qd.futuData.AskPrice1 == 0 ? qd.futuData.LastPrice : qd.futuData.AskPrice1) :
                                                                     (qd.futuData.BidPrice1 == 0 ? qd.futuData.LastPrice : qd.futuData.BidPrice1);
                                break;
                            case 6:
                                _modifyprice = qd.futuData.LastPrice;
                                break;
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                                _modifyprice = item.Direction == 1 ? (qd.futuData.BidPrice1 == 0 ? qd.futuData.LastPrice : qd.futuData.BidPrice1) :
                                                                     (qd.futuData.AskPrice1 == 0 ? qd.futuData.LastPrice : qd.futuData.AskPrice1);
                                break;
                        }

                        // The deviation is added before the price is clamped to the limits. For
                        // example, an ask of 3500 with Step_price 1 and deviation 2 gives 3502;
                        // with an upper limit of 3501 the result becomes 3501.
                        _modifyprice += item.Step_price * PriceDeviation;

                        if (_modifyprice > qd.futuData.UpperLimitPrice)
                            _modifyprice = qd.futuData.UpperLimitPrice;
                        if (_modifyprice < qd.futuData.LowerLimitPrice)
                            _modifyprice = qd.futuData.LowerLimitPrice;
                    }

                    // When no usable quote exists the computed price stays 0, and the order's own
                    // LimitPrice is used unchanged.
                    double finalmodifyprice = _modifyprice == 0 ? item.LimitPrice : _modifyprice;
                    long finalmodifyqty = item.VolumeTotalOriginal;

                    listmodifymodel.Add(new FutuSpotOrderModifyModel()
                    {
                        Product_No = item.Product_No,
                        Exch_group_No = item.Exch_group_No,
                        Asset_account_No = item.Asset_account_No,
                        StockCodeNo = item.StockCodeNo,
                        HedgeType = item.CombHedgeFlag,
                        Execution_amt = item.Execution_amt,
                        Order_price = item.LimitPrice,
                        Qty_Unit = item.Qty_Unit,
                        Product = item.Product_Name,
                        Account = item.Asset_Account_Name,
                        ExchangeGroup = item.Exch_Group_Name,
                        Order_Id = item.OrderId,
                        StockCode = item.InstrumentID,
                        StockName = item.StockName,
                        OpenClose = item.CombOffsetFlag,
                        Order_dir = item.Direction,
                        Order_qty = item.VolumeTotalOriginal,
                        Exchange_no = item.Exchange_no,
                        Limit_price = item.LimitPrice,
                        Step_price = item.Step_price,
                        NewOrder_price = finalmodifyprice,
                        NewOrder_qty = finalmodifyqty,
                        OrderBatchNo = item.Batch_no,
                        Order_Date = item.Order_Date,
                        OrderMsg = "待确认撤补",
                    });
                }
            }

            if (listmodifymodel.Count == 0)
            {
                if (errornum == SelectedFutuOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                else
                {
                    Alert("所选订单状态无法撤补");
                    return;
                }
            }

            // Only orders passing every check reach the dialog, which carries out the replacement.
            FutuSpotOrderModifyDlgViewModel vm =
                new FutuSpotOrderModifyDlgViewModel(listmodifymodel, new List<FutuSpotOrderModifyModel>());
            ShowDialog<FutuSpotOrderModifyDlgView>(vm);
        }

        #endregion

        #region CheckStatus
        private ICommand _orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                return this._orderSelectCmd ?? (_orderSelectCmd = new DelegateCommand(DoCheckStatusCommand));
            }
        }

        /// <summary>
        /// Reloads the grid so that a change to either status check takes effect.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetFutuOrderInfos();
        }

        /// <summary>
        /// Rebuilds the grid from the orders already held by the data center, then asks the data
        /// center to query orders again.
        /// </summary>
        public void DoRefurbish()
        {
            GetFutuOrderInfos();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryOrder();
        }
        #endregion
        /// <summary>
        /// Lets this instance be passed to SubQuotation as the callback. Incoming quotations are
        /// ignored here; DoAdditional and DoCancelAdd instead read the latest quote when needed
        /// through GetLastQuotation.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
        }
    }
}

/*
 * Shows two lists of orders, futures and spot, limited to the command batch and order batch
 * numbers picked elsewhere in the client, and lets the user cancel orders from them. A Prism
 * pub/sub event sets the batch filters and rebuilds both lists from the futures and stock trading
 * data centers. Push events from those same data centers then insert new matching orders at the
 * top of the current lists. A five-second timer recalculates the aggregates of the two grids
 * handed in through SetRadGridView. Cancel commands filter the selected rows, optionally show a
 * confirm dialog and send async cancel requests whose callbacks report the results. UnInit undoes
 * the constructor's subscriptions and timer.
 */
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.DataCenter;
using System.Windows;
using System.Collections.Concurrent;
using System.Windows.Input;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Util;
using System.Timers;
using System.Threading;
using WELVAVEX.Client.MessageManager;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuAndStockDetailOrderViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Ticks every 5000 ms. Elapsed runs on a thread-pool thread, so grid work in the handler
        /// has to go through the Dispatcher.
        /// </summary>
        private System.Timers.Timer pTimer;
        /// <summary>
        /// Grids from SetRadGridView. The timer tick dereferences both, so SetRadGridView must run
        /// before the first tick, five seconds after construction.
        /// </summary>
        private RadGridView gridView1;
        private RadGridView gridView2;

        /// <summary>
        /// A reload replaces the whole collection through the setter, and SetProperty raises change
        /// notification so the grid rebinds to the new instance. A push inserts into whichever
        /// instance is current at that moment.
        /// </summary>
        private ObservableCollection<OrderInfo> _FutuOrderList = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> FutuOrderList
        { 
            get { return _FutuOrderList; } 
            set
            {
                SetProperty(ref _FutuOrderList, value, "FutuOrderList");
            } 
        }

        /// <summary>
        /// Get-only, so the instance is never swapped. The view fills it with the grid selection,
        /// and the futures cancel commands read it.
        /// </summary>
        private ObservableCollection<OrderInfo> _SelectedFutuOrders = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectedFutuOrders
        {
            get { return _SelectedFutuOrders; }
        }

        private ObservableCollection <OrderInfo> _SpotOrderList = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SpotOrderList
        { 
            get { return _SpotOrderList; } 
            set
            {
                SetProperty(ref _SpotOrderList, value, "SpotOrderList");
            }
        }

        private ObservableCollection <OrderInfo> _SelectedSpotOrders = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectedSpotOrders
        { 
            get { return _SelectedSpotOrders; } 
        }
        
        /// <summary>
        /// Reentrancy flag for pTimer_Elapsed: 0 means idle and 1 means busy. It is static, so
        /// every instance of this view model shares the one flag.
        /// </summary>
        static int inTimer = 0;
        /// <summary>
        /// Batch filters. An order is shown when its Command_Batch_no is in CommandBatchNos or its
        /// Batch_no is in OrderBatchNos. With both lists empty, nothing passes.
        /// </summary>
        List<int> OrderBatchNos = new List<int> { };
        List<int> CommandBatchNos = new List<int> { };
        /// <summary>
        /// Subscribes to futures and stock order pushes (single and batch) and to the two selection
        /// events, then starts the timer. UnInit removes the four data-center handlers and closes
        /// the timer.
        /// </summary>
        public FutuAndStockDetailOrderViewModel() : base()
        {
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied += Instance_OnFutuOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated += Instance_OnFutuOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnSpotOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnSpotOrderInfosUpdated;

            this.EventAggregator.GetEvent<PubSubEvent<FutuSpotSumOrderClickEventArg>>().Subscribe(GetBatchNo);
            this.EventAggregator.GetEvent<PubSubEvent<SelectCommandEventArg>>().Subscribe(GetOrdersByCommandBatchNos);
            // AutoReset true makes the timer fire again every interval, not once. Enabled true
            // starts it at once.
            pTimer = new System.Timers.Timer(5000);
            pTimer.Elapsed += new System.Timers.ElapsedEventHandler(pTimer_Elapsed);
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
        }

        /// <summary>
        /// Both grids get their column layout from GridFieldManager under the same keys that the
        /// custom-column dialogs use. A layout saved from a dialog therefore applies to these
        /// grids.
        /// </summary>
        public void SetRadGridView(RadGridView grid1, RadGridView grid2)
        {
            
            gridView1 = grid1;
            gridView2 = grid2;
            GridFieldManager.InitGridField("FutuAndStockDetailOrderViewForFutu", gridView1); 
            GridFieldManager.InitGridField("FutuAndStockDetailOrderViewForSpot", gridView2); 
        }

        private void pTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Interlocked.Exchange sets the flag to 1 and returns the old value. Only a caller
            // that saw 0 goes on, and a tick that finds 1 does nothing.
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                // BeginInvoke queues the aggregate work on the UI thread and returns at once. The
                // flag is cleared right after the queuing, not after the grids finish.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridView1.CalculateAggregates();
                    gridView2.CalculateAggregates();

                }));
                Interlocked.Exchange(ref inTimer, 0);
            }
        }
        /// <summary>
        /// Handles the sum-order click event. Both filter lists are replaced by the event's lists
        /// before the rebuilds, because both rebuild methods read the filters.
        /// </summary>
        private void GetBatchNo(FutuSpotSumOrderClickEventArg obj)
        {
            this.OrderBatchNos = obj.BatchNos;
            this.CommandBatchNos = obj.CommandBatchNos;
            GetFutuOrderInfosByOrderBatchNo();
            GetSpotOrderInfosByOrderBatchNo();
        }
        private void AddOraderBatchNOs(int comm_batch_no, int order_batch_no)
        {
            BatchNoInfo batchNoInfo = new BatchNoInfo();
            batchNoInfo.comm_batch_no = comm_batch_no;
            batchNoInfo.order_batch_no = order_batch_no;
        }
        /// <summary>
        /// Handles command selection. OrderBatchNos is cleared, so after this only command batch
        /// matches put an order in the lists.
        /// </summary>
        private void GetOrdersByCommandBatchNos(SelectCommandEventArg obj)
        {
            this.OrderBatchNos.Clear();
            this.CommandBatchNos = obj.CommandBatchNos;
            GetFutuOrderInfos();
            GetSpotOrderInfos();
        }
       
        /// <summary>
        /// Closing the timer stops further ticks. Removing the handlers drops the data-center
        /// singletons' references to this instance, so pushes no longer reach a closed view.
        /// </summary>
        public override void UnInit()
        {
            if (pTimer != null)
            {
                pTimer.Close();
            }
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied -= Instance_OnFutuOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated -= Instance_OnFutuOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnSpotOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnSpotOrderInfosUpdated;
            base.UnInit();
        }

        /// <summary>
        /// A single futures push goes to UpdateFutuOrderInfo through myDispatachInvoke.
        /// </summary>
        void Instance_OnFutuOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateFutuOrderInfo(obj);
            });
        }

        /// <summary>
        /// For a batch push, each order is handled in turn. UpdateFutuOrderInfo catches its own
        /// exceptions, so one bad order does not stop the rest of the batch.
        /// </summary>
        void Instance_OnFutuOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (OrderInfo info in obj)
                {
                    UpdateFutuOrderInfo(info);
                }
            });
        }

        /// <summary>
        /// Incremental path for one futures order. It applies the same Oper_Kind and batch filters
        /// as the full rebuild, then inserts the order only if its OrderId is not yet listed.
        /// </summary>
        private void UpdateFutuOrderInfo(OrderInfo obj)
        {
            try
            {
                // Only Oper_Kind "38" or "40" passes. Any other value, including null, returns
                // here.
                if (obj.Oper_Kind != "38" && obj.Oper_Kind != "40")
                {
                    return;
                }

                if (!(CommandBatchNos.Contains(obj.Command_Batch_no) || OrderBatchNos.Contains(obj.Batch_no)))
                {
                    return;
                }

                this.AddOraderBatchNOs(obj.Command_Batch_no, obj.Batch_no);

                // Duplicate check by OrderId. An order that is already listed is left as it stands
                // and not replaced.
                if (FutuOrderList.FirstOrDefault(p => p.OrderId == obj.OrderId) == null)
                {
                    // Builds the display text "product-group-account". For example, "P1", "G" and
                    // "A" give "P1-G-A". When Product_Name is null, the text is the account name
                    // alone.
                    if (obj.Product_Name != null)
                    {
                        obj.Str_Temp = obj.Product_Name + "-" + obj.Exch_Group_Name + "-" + obj.Asset_Account_Name;
                    }
                    else
                    {
                        obj.Str_Temp = obj.Asset_Account_Name;
                    }
                    // Insert at index 0 puts the newest push at the top, ahead of the
                    // descending-OrderId order that a rebuild produces.
                    Dispatcher.Invoke(() =>
                {
                    FutuOrderList.Insert(0, obj);
                });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }


        }

        /// <summary>
        /// Full rebuild of the futures list from the data center's current orders. Only the
        /// filter-passing orders are kept, sorted by OrderId, highest first.
        /// </summary>
        private void GetFutuOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                // The list is first replaced by an empty one, so the grid clears before the
                // filtered list is assigned.
                FutuOrderList = new ObservableCollection<OrderInfo>();
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos();
                foreach (OrderInfo orderInfo in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos())
                {
                    if (orderInfo.Oper_Kind != "38" && orderInfo.Oper_Kind != "40")
                    {
                        continue;
                    }
                    
                    if (!(CommandBatchNos.Contains(orderInfo.Command_Batch_no) || OrderBatchNos.Contains(orderInfo.Batch_no)))
                    {
                        continue;
                    }
                    // Unlike the push path, this always joins all three names. C# concatenation
                    // treats null as empty, so a null Product_Name yields "-G-A".
                    orderInfo.Str_Temp = orderInfo.Product_Name + "-" + orderInfo.Exch_Group_Name + "-" + orderInfo.Asset_Account_Name;
                    _orderInfos.Add(orderInfo);
                    this.AddOraderBatchNOs(orderInfo.Command_Batch_no, orderInfo.Batch_no);
                }
                // OrderByDescending on OrderId: ids 5, 12, 7 end up as 12, 7, 5.
                FutuOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
            });
        }

        /// <summary>
        /// Same steps as GetFutuOrderInfos. It is reached from GetBatchNo, where both filter lists
        /// may be non-empty.
        /// </summary>
        private void GetFutuOrderInfosByOrderBatchNo()
        {
            myDispatachInvoke(() =>
            {
                FutuOrderList = new ObservableCollection<OrderInfo>();
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos();
                foreach (OrderInfo orderInfo in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos())
                {
                    if (orderInfo.Oper_Kind != "38" && orderInfo.Oper_Kind != "40")
                    {
                        continue;
                    }

                    if (!(CommandBatchNos.Contains(orderInfo.Command_Batch_no) || OrderBatchNos.Contains(orderInfo.Batch_no)))
                    {
                        continue;
                    }
                    orderInfo.Str_Temp = orderInfo.Product_Name + "-" + orderInfo.Exch_Group_Name + "-" + orderInfo.Asset_Account_Name;
                    _orderInfos.Add(orderInfo);
                    this.AddOraderBatchNOs(orderInfo.Command_Batch_no, orderInfo.Batch_no);
                }
                FutuOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
            });
        }
        #region 现货部分
        /// <summary>
        /// A single spot push goes to UpdateSpotOrderInfo through myDispatachInvoke.
        /// </summary>
        void Instance_OnSpotOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateSpotOrderInfo(obj);
            });
        }

        /// <summary>
        /// Spot batch push: UpdateSpotOrderInfo is called once per order.
        /// </summary>
        void Instance_OnSpotOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (OrderInfo info in obj)
                {
                    UpdateSpotOrderInfo(info);
                }
            });
        }

        /// <summary>
        /// Spot counterpart of UpdateFutuOrderInfo, with the same filters and OrderId duplicate
        /// check. It sets no Str_Temp and has no try/catch, so an exception leaves this method and
        /// ends the rest of a batch loop.
        /// </summary>
        private void UpdateSpotOrderInfo(OrderInfo obj)
        {
            if(obj.Oper_Kind != "38" && obj.Oper_Kind != "40")
            {
                return;
            }

            if (!(CommandBatchNos.Contains(obj.Command_Batch_no) || OrderBatchNos.Contains(obj.Batch_no)))
            {
                return;
            }

            this.AddOraderBatchNOs(obj.Command_Batch_no, obj.Batch_no);

            // New spot orders only, inserted at the top. Existing entries are not touched.
            if (SpotOrderList.FirstOrDefault(p => p.OrderId == obj.OrderId) == null)
            {
                Dispatcher.Invoke(() =>
                {
                    SpotOrderList.Insert(0, obj);
                });
            }
        }

        /// <summary>
        /// Full spot rebuild. Filtering runs on the calling thread, and only the final assignment
        /// is marshalled to the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void GetSpotOrderInfos()
        {
            SpotOrderList = new ObservableCollection<OrderInfo>();
            List<OrderInfo> _orderInfos = new List<OrderInfo>();
            // The data center returns a ConcurrentBag, whose enumeration order is unspecified. The
            // sort below is what gives the list a stable order.
            ConcurrentBag<OrderInfo> orders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
            // A null bag leaves the list empty rather than failing.
            if (orders != null)
            {
                foreach (OrderInfo item in orders)
                {
                    if (item.Oper_Kind != "38" && item.Oper_Kind != "40")
                    {
                        continue;
                    }

                    if (!(CommandBatchNos.Contains(item.Command_Batch_no) || OrderBatchNos.Contains(item.Batch_no)))
                    {
                        continue;
                    }
                    _orderInfos.Add(item);
                    this.AddOraderBatchNOs(item.Command_Batch_no, item.Batch_no);
                }
            }
            // Assigning on the UI thread raises the change notification where the bound grid
            // lives.
            Dispatcher.Invoke(() =>
                {
                    SpotOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                });
        }

        /// <summary>
        /// Same steps as GetSpotOrderInfos, used from GetBatchNo.
        /// </summary>
        private void GetSpotOrderInfosByOrderBatchNo()
        {
            SpotOrderList = new ObservableCollection<OrderInfo>();
            List<OrderInfo> _orderInfos = new List<OrderInfo>();
            ConcurrentBag<OrderInfo> orders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
            if (orders != null)
            {
                foreach (OrderInfo item in orders)
                {
                    if (item.Oper_Kind != "38" && item.Oper_Kind != "40")
                    {
                        continue;
                    }

                    if (!(CommandBatchNos.Contains(item.Command_Batch_no) || OrderBatchNos.Contains(item.Batch_no)))
                    {
                        continue;
                    }
                    _orderInfos.Add(item);
                    this.AddOraderBatchNOs(item.Command_Batch_no, item.Batch_no);
                }
            }
            Dispatcher.Invoke(() =>
            {
                SpotOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
            });
        }
        #endregion

        /// <summary>
        /// Grid set through SetFutuRadGridView. Futures export reads this grid, while the futures
        /// column dialog and the timer use gridView1.
        /// </summary>
        private RadGridView FutuGridView;

        public void SetFutuRadGridView(RadGridView grid)
        {
            FutuGridView = grid;
            GridFieldManager.InitGridField("FutuAndStockDetailOrderViewForFutu", FutuGridView); 
        }

        /// <summary>
        /// Each command property builds its DelegateCommand on first read and returns that same
        /// instance afterwards.
        /// </summary>
        private ICommand _FutuCustomColumnsCommand;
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

        /// <summary>
        /// Opens the column dialog under the futures layout key for gridView1 and blocks until the
        /// dialog closes.
        /// </summary>
        private void DoFutuCustomColumn()
        {
            GridParamDlgViewModel gridParamDlgViewModel = new GridParamDlgViewModel("FutuAndStockDetailOrderViewForFutu", gridView1);
            this.ShowDialog<GridParamDlgView>(gridParamDlgViewModel);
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

        private void DoFutuExportData()
        {
            new GridViewExportHelper().Export(FutuGridView, this);
        }

        private ICommand _FutuCancelCommand;
        public ICommand FutuCancelCommand
        {
            get
            {
                if (this._FutuCancelCommand == null)
                {
                    this._FutuCancelCommand = new DelegateCommand(DoFutuCancel);
                }
                return this._FutuCancelCommand;
            }
        }

        /// <summary>
        /// Cancels one futures order after a confirmation whose default button is Cancel. Any
        /// result other than true, including null, aborts.
        /// </summary>
        private void DoFutuCancel()
        {
            if (SelectedFutuOrders.Count == 0)
            {
                Alert("请先选择期货订单");
                return;
            }
            var result = Confirm("确定要撤销所选订单", "撤单确认", WELVAVEX.Client.Commom.EventArgs.CreateMessageBoxEventArg.DefaultButtonFocus.Cancel);
            if (result != true)
            {
                return;
            }
            // Only the first selected order, SelectedFutuOrders[0], is put into the request. Other
            // selected rows are not sent by this command.
            var oper = OperatorManager.Instance.GetOperatorInfo();
            var cancelReq = new ReqFunctdfutuL_4_12DTO(oper.CommonDTO);
            cancelReq.order_date = SelectedFutuOrders[0].Order_Date;
            cancelReq.order_id = SelectedFutuOrders[0].OrderId;
            string strkey;
            // The send is async, and Instance_OnReceviedCallBack reports the reply.
            oper.TradeLogic.AsyncSend(cancelReq, out strkey, Instance_OnReceviedCallBack);
        }

        /// <summary>
        /// The handler detaches itself from the request, so it runs once per request. It may run
        /// off the UI thread, so the success alert is raised through Dispatcher.Invoke, and
        /// failures go to the message log with ErrorMessage.
        /// </summary>
        private void Instance_OnReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() =>
                    {
                        this.Alert("撤单成功！");
                    });
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0);
            }
        }

        private ICommand _FutuCancelAddCommand;
        public ICommand FutuCancelAddCommand
        {
            get
            {
                if (this._FutuCancelAddCommand == null)
                {
                    this._FutuCancelAddCommand = new DelegateCommand(DoFutuCancelAdd);
                }
                return this._FutuCancelAddCommand;
            }
        }

        private void DoFutuCancelAdd()
        {
        }

        /// <summary>
        /// Grid set through SetSpotRadGridView and read by spot export. The spot column dialog uses
        /// gridView2.
        /// </summary>
        private RadGridView SpotGridView;
        public void SetSpotRadGridView(RadGridView grid)
        {
            SpotGridView = grid;
            GridFieldManager.InitGridField("FutuAndStockDetailOrderViewForSpot", SpotGridView); 
        }

        private ICommand _SpotCustomColumnsCommand;
        public ICommand SpotCustomColumnsCommand
        {
            get
            {
                if (this._SpotCustomColumnsCommand == null)
                {
                    this._SpotCustomColumnsCommand = new DelegateCommand(DoSpotCustomColumn);
                }
                return this._SpotCustomColumnsCommand;
            }
        }

        /// <summary>
        /// Column dialog under the spot layout key, bound to gridView2.
        /// </summary>
        private void DoSpotCustomColumn()
        {
            GridParamDlgViewModel gridParamDlgViewModel = new GridParamDlgViewModel("FutuAndStockDetailOrderViewForSpot", gridView2);
            this.ShowDialog<GridParamDlgView>(gridParamDlgViewModel);
        }

        private ICommand _SpotExportDataCommand;
        public ICommand SpotExportDataCommand
        {
            get
            {
                if (this._SpotExportDataCommand == null)
                {
                    this._SpotExportDataCommand = new DelegateCommand(DoSpotExportData);
                }
                return this._SpotExportDataCommand;
            }
        }

        private void DoSpotExportData()
        {
            new GridViewExportHelper().Export(SpotGridView, this);
        }

        private ICommand _SpotCancelCommand;
        public ICommand SpotCancelCommand
        {
            get
            {
                if (this._SpotCancelCommand == null)
                {
                    this._SpotCancelCommand = new DelegateCommand(DoSpotCancel);
                }
                return this._SpotCancelCommand;
            }
        }

        /// <summary>
        /// Non-null only while the spot cancel hint dialog is open.
        /// Instance_OnCancelReceviedCallBack forwards replies to it.
        /// </summary>
        private StockCancelHintViewModel hintCancelVm = null;
        /// <summary>
        /// Built on first use and cleared at the start of each DoSpotCancel, so it only holds the
        /// current run's rows.
        /// </summary>
        private List<OrderInfoRsp> orderCancelInfoReps = null;

        /// <summary>
        /// Spot-only cancel. It keeps the selected orders that the current operator placed and
        /// whose status is "1", "2", "5" or "b". It can show a confirm dialog, then shows a hint
        /// dialog that sends the requests.
        /// </summary>
        private void DoSpotCancel()
        {
            if (SelectedSpotOrders.Count() == 0)
            {
                Alert("请先选择现货订单");
                return;
            }
            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
            orderCancelInfoReps.Clear();
            int otherOperatorCount = 0;
            foreach (OrderInfo order in SelectedSpotOrders)
            {
                // Orders from other operators are counted so that the empty-result message can say
                // why nothing qualified.
                if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    ++otherOperatorCount;
                    continue;
                }
                // Allow-list of statuses. Any other status value is skipped without a count.
                if (order.OrderStatus != "1" &&
                   order.OrderStatus != "2" &&
                   order.OrderStatus != "5" &&
                   order.OrderStatus != "b")
                {
                    continue;
                }
                orderCancelInfoReps.Add(new OrderInfoRsp(order) { OrderMsg = "撤单发送中" });
            }
            if (orderCancelInfoReps.Count == 0)
            {
                // Picks the message. For example, with 3 selected, 2 from other operators and 1 in
                // a status that is not allowed, the count is 2, not 3, so the general message
                // shows. With all 3 from others, the operator message shows.
                if (otherOperatorCount == SelectedSpotOrders.Count())
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Alert("非本操作员下达订单，无法进行操作!");
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Alert("所选记录均不符合撤单要求！");
                    });
                }

                return;
            }
            // Read from TPMenuConfig under "is_befor_cancel_confirm", defaulting to true when not
            // set. Any dialog result other than true stops the cancel.
            bool is_befor_cancel_confirm = ConfigCenter.Instance.GetConfigBool(ConfigType.TPMenuConfig,
                                                      "is_befor_cancel_confirm", true);
            if (is_befor_cancel_confirm)
            {
                StockCancelConfirmViewModel scancelVm = new StockCancelConfirmViewModel();
                scancelVm.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
                var result = this.ShowDialog<StockCancelConfirmView>(scancelVm);
                if (result != true)
                {
                    return;
                }
            }
            // The handler is attached before the modal ShowDialog and removed after it returns.
            // While the dialog is open, each OnSendOrderInfo it raises sends cancels through
            // OnSendCancelInfo.
            hintCancelVm = new StockCancelHintViewModel();
            hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps, 0, MessageType.SpotCancelOrderMsg);
            this.ShowDialog<StockCancelHintView>(hintCancelVm);
            hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            // Clearing the field makes replies that arrive after the dialog closes be dropped in
            // Instance_OnCancelReceviedCallBack.
            hintCancelVm = null;
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (this._CancelCommand == null)
                {
                    this._CancelCommand = new DelegateCommand(DoCancel);
                }
                return this._CancelCommand;
            }
        }

        /// <summary>
        /// Cancels futures and spot selections together. Unlike DoSpotCancel, rows from other
        /// operators are skipped silently, and statuses use a deny-list.
        /// </summary>
        private void DoCancel()
        {
            // Alerts and stops when both selections are empty.
            if (SelectedFutuOrders.Count == 0 && SelectedSpotOrders.Count == 0)
            {
                Alert("请选择要撤销的订单");
                return;
            }
            var oper = OperatorManager.Instance.GetOperatorInfo();
            var futuOrderCancels = new List<FutuAndStockOrderCancelModel>();
            var spotOrderCancels = new List<FutuAndStockOrderCancelModel>();
            foreach (OrderInfo order in SelectedFutuOrders)
            {
                if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    continue;
                }

                // Statuses "3", "4", "6", "7", "8", "9" and "a" are excluded. Every other value,
                // including "b" or an unknown code, passes.
                if (order.OrderStatus == "3" || order.OrderStatus == "4" ||
                  order.OrderStatus == "6" || order.OrderStatus == "7" ||
                  order.OrderStatus == "8" || order.OrderStatus == "9" ||
                  order.OrderStatus == "a")
                {
                    continue;
                }
                // Futures rows take StockCode from InstrumentID and carry the CombOffsetFlag as
                // OpenClose. Spot rows below use StockCode and the exchange fields instead.
                futuOrderCancels.Add(new FutuAndStockOrderCancelModel()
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

            foreach (OrderInfo order in SelectedSpotOrders)
            {
                if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    continue;
                }
                if (order.OrderStatus == "3" || order.OrderStatus == "4" ||
                  order.OrderStatus == "6" || order.OrderStatus == "7" ||
                  order.OrderStatus == "8" || order.OrderStatus == "9" ||
                  order.OrderStatus == "a")
                {
                    continue;
                }

                spotOrderCancels.Add(new FutuAndStockOrderCancelModel()
                {
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
                    Order_Id = order.OrderId,
                    StockCode = order.StockCode,
                    StockName = order.StockName,
                    Exchange_no = order.Exchange_no,
                    Exchange_name = order.Exchange_name,
                    Order_dir = order.Direction,
                    Order_qty = order.VolumeTotalOriginal,
                    Order_Date = order.Order_Date,
                    Order_price = order.LimitPrice,
                    OrderMsg = "待确认撤单"
                });
            }
            // Alerts when nothing passed the filters for either market.
            if (futuOrderCancels.Count == 0 && spotOrderCancels.Count == 0)
            {
                Alert("所选订单状态无法撤单");
                return;
            }
            // Read from CommandOrderConfig under "befor_cancel_confirm", defaulting to true. This
            // is a different setting from the one DoSpotCancel reads.
            bool is_befor_cancel_confirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CommandOrderConfig,
                                                      "befor_cancel_confirm", true);
            if (is_befor_cancel_confirm)
            {
                // On this branch the two lists are handed to the combined dialog, and this method
                // sends nothing itself.
                FutuAndStockOrderCancelDlgViewModel fukuVm = new FutuAndStockOrderCancelDlgViewModel(futuOrderCancels, spotOrderCancels);
                this.ShowDialog<FutuSpotOrderCancelDlgView>(fukuVm);
            }
            else
            {
                // Without confirmation, the selections are walked again with the same filters, and
                // one request is sent per surviving order. This repetition must stay in step with
                // the filters used to build the lists above.
                foreach (OrderInfo order in SelectedFutuOrders)
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        continue;
                    }
                    if (order.OrderStatus == "3" || order.OrderStatus == "4" ||
                      order.OrderStatus == "6" || order.OrderStatus == "7" ||
                      order.OrderStatus == "8" || order.OrderStatus == "9" ||
                      order.OrderStatus == "a")
                    {
                        continue;
                    }

                    var cancelReq = new ReqFunctdfutuL_4_12DTO(oper.CommonDTO);
                    // Each request gets the menu number that SystemFunctionCenter maps to its
                    // function code before it is sent.
                    cancelReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(cancelReq.CommonDTO.function_code);
                    cancelReq.order_date = order.Order_Date;
                    cancelReq.order_id = order.OrderId;
                    string strkey;
                    oper.TradeLogic.AsyncSend(cancelReq, out strkey, Instance_OnFutuCancelReceviedCallBack);
                }
                foreach (OrderInfo order in SelectedSpotOrders)
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        continue;
                    }
                    if (order.OrderStatus == "3" || order.OrderStatus == "4" ||
                      order.OrderStatus == "6" || order.OrderStatus == "7" ||
                      order.OrderStatus == "8" || order.OrderStatus == "9" ||
                      order.OrderStatus == "a")
                    {
                        continue;
                    }

                    // Spot orders use the securities cancel DTO, and futures use the futures one.
                    // Both take the order date and id.
                    var cancelReq = new ReqFunctdsecuL_4_12DTO(oper.CommonDTO);
                    cancelReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(cancelReq.CommonDTO.function_code);
                    cancelReq.order_date = order.Order_Date;
                    cancelReq.order_id = order.OrderId;
                    string strkey;
                    oper.TradeLogic.AsyncSend(cancelReq, out strkey, Instance_OnSpotCancelReceviedCallBack);
                }
            }
        }

        /// <summary>
        /// The handler detaches itself once the reply arrives. Only failures are reported, logged
        /// with ErrorInfo, and a successful cancel gives no message.
        /// </summary>
        private void Instance_OnFutuCancelReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0);
            }
        }

        /// <summary>
        /// Spot counterpart of the handler above, with the same detach-then-log-failure steps.
        /// </summary>
        private void Instance_OnSpotCancelReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0);
            }
        }

        /// <summary>
        /// Sends one spot cancel per row that the hint dialog passes in, setting OperatorID from
        /// the row and putting the order id as text into StrTag.
        /// </summary>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            foreach (var order in orderInfos)
            {
                var oper = OperatorManager.Instance.GetOperatorInfo();
                var cancelReq = new ReqFunctdsecuL_4_12DTO(oper.CommonDTO);
                cancelReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(cancelReq.CommonDTO.function_code);
                cancelReq.OperatorID = order.OperatorID;
                cancelReq.order_date = order.Order_Date;
                cancelReq.order_id = order.OrderId;
                cancelReq.StrTag = order.OrderId.ToString();
                string strkey;
                oper.TradeLogic.AsyncSend(cancelReq, out strkey, Instance_OnCancelReceviedCallBack);
            }
        }

        /// <summary>
        /// Detaches itself, then hands the reply to the hint dialog's handler if the dialog is
        /// still open. Otherwise the reply is ignored.
        /// </summary>
        private void Instance_OnCancelReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        private ICommand _SpotCancelAddCommand;
        public ICommand SpotCancelAddCommand
        {
            get
            {
                if (this._SpotCancelAddCommand == null)
                {
                    this._SpotCancelAddCommand = new DelegateCommand(DoSpotCancelAdd);
                }
                return this._SpotCancelAddCommand;
            }
        }

        private void DoSpotCancelAdd()
        {
        }
    }
}

/*
 * View model behind a grid of command summary rows. It loads rows from the stock trading data
 * center and passes each one through FilterOrderInfo. All passing rows are kept in _orderInfos,
 * while OrderInfos holds the visible subset, which leaves out rows flagged NeedHide when
 * MarketHideCommand is on. After the constructor, Init must be called to load rows and subscribe
 * to pushed updates, and UnInit undoes every subscription made by the constructor and Init.
 * Checking rows publishes their details and batch numbers on the event aggregator, and
 * ExecuteOneCommand turns a summary's command details into shuffled, asynchronously sent order
 * requests. The three status checkboxes are saved to the setup template when a StopWorkEventArg
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.ClientPlugin;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using WELVAVEX.Client.SetParamDlg;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using System.Threading;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Util;

namespace WELVAVEX.Client.CommandOrder
{ 
    public class DirectReturnCommandExeCommandSumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Visible rows bound to the grid. Every item placed here must carry the
        /// ItemIsSelectedChanged handler, otherwise checking it publishes nothing.
        /// </summary>
        private ObservableCollection<StockCommandSumInfo> orderInfos = new ObservableCollection<StockCommandSumInfo>();
        public ObservableCollection<StockCommandSumInfo> OrderInfos
        {
            get { return orderInfos; }
            // Assigning a whole collection wires the selection handler to each of its items. Items
            // inserted one at a time later, in UpdateOldOrderInfo, have to be wired by hand.
            set
            {
                SetProperty(ref orderInfos, value, "OrderInfos");
                foreach (var item in orderInfos)
                {
                    item.AddEventHandler(ItemIsSelectedChanged);
                }
            }
        }

        /// <summary>
        /// When false, FilterOrderInfo drops status "6" rows and status "5" rows whose execution
        /// plus cancel quantity equals the command quantity. Changing it does not refilter; the
        /// grid changes only when GetOrderInfos runs again. It is saved as st.IsCancel.
        /// </summary>
        private bool _isTradCancelCheck;
        /// <summary>
        /// 已撤
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty(ref _isTradCancelCheck, value, "IsTradCancelCheck");

            }
        }
        /// <summary>
        /// Starts true and, when false, drops rows with summary status "3" and execution status
        /// "1". It is saved as st.IsExecuteButNotTraded.
        /// </summary>
        private bool _isTradExeCheck = true;
        /// <summary>
        /// 已执行
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {
                SetProperty(ref _isTradExeCheck, value, "IsTradExeCheck");
            }
        }
        /// <summary>
        /// When false, drops rows with execution status "3". It is saved as st.IsAllTraded.
        /// </summary>
        private bool _isTradDoneCheck;
        /// <summary>
        /// 已成
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty(ref _isTradDoneCheck, value, "IsTradDoneCheck");
            }
        }

        /// <summary>
        /// Replaced in the constructor by the template loaded from the server. The same instance is
        /// written back in ForceToSave.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Single key used for the template load and save and for every ConfigCenter flag read in
        /// this class.
        /// </summary>
        private ConfigType configtype = ConfigType.DIRECTRETURNCOMMANDEXECUTECOMMANDSUMINFO;
        public DirectReturnCommandExeCommandSumInfoViewModel()
        {
            // If the server returns null, IntSetConfig skips the copy and the three checkboxes
            // keep their field defaults: executed on, the others off.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            MarketHideCommand = ConfigCenter.Instance.GetConfigBool(configtype, "market_hide_command", false);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SetDirectReturnCommandExeParamChangedEventArg>>().Subscribe(DoSetParam);
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(configtype, "can_exe_one_command", false);
        }

        /// <summary>
        /// Rows are loaded before the pushes are subscribed. Without that order, UpdateOldOrderInfo
        /// could meet a push while _orderInfos is still being rebuilt.
        /// </summary>
        public void Init()
        {
            GetOrderInfos(false);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnCommandSumInfosUpdated;
        }
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate -= Instance_OnCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied -= Instance_OnCommandSumInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<SetDirectReturnCommandExeParamChangedEventArg>>().Unsubscribe(DoSetParam);
            base.UnInit();
        }
        /// <summary>
        /// Copies the saved template flags into the checkbox properties. It is the reverse of
        /// ForceToSave.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsTradDoneCheck = st.IsAllTraded;
                IsTradCancelCheck = st.IsCancel;
                IsTradExeCheck = st.IsExecuteButNotTraded;
            }
        }
        private void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsAllTraded = IsTradDoneCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        /// <summary>
        /// After a parameter change both flags are read again and the grid is rebuilt. needPush is
        /// false, so no selection events are published.
        /// </summary>
        private void DoSetParam(SetDirectReturnCommandExeParamChangedEventArg obj)
        {
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(configtype, "can_exe_one_command", false);
            MarketHideCommand = ConfigCenter.Instance.GetConfigBool(configtype, "market_hide_command", false);
            GetOrderInfos(false);
        }

        /// <summary>
        /// A single pushed summary is merged into the grid on the dispatcher.
        /// </summary>
        private void Instance_OnCommandSumInfoUpdated(StockCommandSumInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        /// <summary>
        /// A batch of summaries is merged in list order, inside one dispatcher call.
        /// </summary>
        private void Instance_OnCommandSumInfosUpdated(List<StockCommandSumInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var o in obj)
                {
                    UpdateOldOrderInfo(o);
                }
            });
        }

        /// <summary>
        /// Merges one pushed summary into both lists. A row is matched on batch number, executor
        /// and command date together, and it is searched in _orderInfos so that hidden rows are
        /// found too.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandSumInfoModel obj)
        {
            var commandInfo = _orderInfos.FirstOrDefault(p => p.Batch_no == obj.Batch_no && p.Command_executor == obj.Command_executor && p.Command_date == obj.Command_date);
            if (commandInfo != null)
            {
                // A known row that no longer passes the filter, for example after being cancelled
                // while the cancelled box is off, is removed from both lists.
                if (!FilterOrderInfo(obj))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (OrderInfos.Contains(commandInfo))
                        {
                            OrderInfos.Remove(commandInfo);
                        }
                        _orderInfos.Remove(commandInfo);
                    }));
                    //改变Grid选择行
                    // The 10 ms wait lets the removal posted to the dispatcher land before
                    // the remaining selected rows are collected.
                    PublishSelectedOnThread(10);
                }
                else
                {
                    // A known row that still passes is updated in place, so its position and
                    // checked state stay the same. Hidden rows are updated in _orderInfos only.
                    commandInfo.Update(obj);
                    NeedUpdate = true;
                    LogHelper.Logger.Debug("指令汇总主推处理：" + obj.Batch_no + "-" + obj.Command_qty + "-" + obj.Cancel_qty + "-" + obj.Execution_qty + "-" + DateTime.Now.ToString());
                }
            }
            else
            {
                // An unknown summary that fails the filter is ignored.
                if (FilterOrderInfo(obj))
                {
                    commandInfo = new StockCommandSumInfo(obj);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // New rows go to the front, which matches the descending batch-number
                        // order that GetOrderInfos produces.
                        _orderInfos.Insert(0, commandInfo);
                        // The row is shown unless it is flagged NeedHide while MarketHideCommand
                        // is on. Only shown rows get the selection handler.
                        if (!commandInfo.NeedHide || !MarketHideCommand)
                        {
                            commandInfo.AddEventHandler(ItemIsSelectedChanged);
                            OrderInfos.Insert(0, commandInfo);
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Returns true only when every check passes: operation way "78", ExterCommFlag 1, the
        /// three checkbox rules, an approve status other than "1", the current operator as
        /// executor, and a positive command quantity. Example: status "5" with Command_qty 1000,
        /// Execution_qty 600 and Cancel_qty 400 gives 600 + 400 = 1000, so the row is dropped while
        /// the cancelled box is off.
        /// </summary>
        private bool FilterOrderInfo(StockCommandSumInfoModel orderInfo)
        {
            switch (orderInfo.Command_oper_way)
            {
                case "78"://竞价
                    break;
                default:
                    return false;
            }
            if (orderInfo.ExterCommFlag != 1)
            {
                return false;
            }
            if (!IsTradCancelCheck)
            {
                if(orderInfo.Command_sum_status == "6"
                    ||(orderInfo.Command_sum_status == "5" && orderInfo.Command_qty == (orderInfo.Execution_qty + orderInfo.Cancel_qty)))
                {
                    return false;
                }
            }

            if (!IsTradExeCheck)
            {
                if (orderInfo.Command_sum_status == "3" && orderInfo.Execution_status == "1")
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                if (orderInfo.Execution_status == "3")
                {
                    return false;
                }
            }
            switch (orderInfo.Comm_sum_approve_status)
            {
                case "1":
                    return false;
                default:
                    break;
            }
            Operator latestOper = OperatorManager.Instance.GetOperatorInfo();
            orderInfo.Command_executor.ToString().CompareTo(latestOper.OperatorAccount);
            // Only commands assigned to the logged-in operator's operator_no are kept.
            if (orderInfo.Command_executor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }
            if (orderInfo.Command_qty <= 0)
            {
                return false;
            }
            return true;
        }

        private Telerik.Windows.Controls.RadGridView gridView;
        /// <summary>
        /// Must be called before CustomColumnsCommand or ExportDataCommand is used, because both
        /// work on this grid. The name passed here is the same key the column dialog uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("DirectReturnCommandExeCommandSumInfoView", gridView);
        }

        private ICommand customColumnsCommand;
        /// <summary>
        /// Created on first read, so later reads return the same command instance. The other
        /// command properties below follow the same pattern.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("DirectReturnCommandExeCommandSumInfoView", this.gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            GridViewExportHelper exporter = new GridViewExportHelper();
            exporter.Export(this.gridView, this);
        }
        private ICommand refurbishCommand;
        public ICommand RefurbishCommand
        {
            get
            {
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }
        private bool marketHideCommand;
        /// <summary>
        /// When true, rows flagged NeedHide stay in _orderInfos but are left out of OrderInfos.
        /// </summary>
        public bool MarketHideCommand
        {
            get
            {
                return marketHideCommand;
            }
            set
            {
                SetProperty(ref marketHideCommand, value, "MarketHideCommand");
            }
        }
      
        /// <summary>
        /// Asks the data center to query command details and command summaries again. It does not
        /// touch either list itself.
        /// </summary>
        public void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
        }
        private bool canExeOneCommand;
        /// <summary>
        /// Read from config in the constructor and again on every parameter change event.
        /// </summary>
        public bool CanExeOneCommand
        {
            get
            {
                return canExeOneCommand;
            }
            set
            {
                SetProperty(ref canExeOneCommand, value, "CanExeOneCommand");
            }
        }

        private ICommand doExecuteOneCommand;
        public ICommand DoExecuteOneCommand
        {
            get
            {
                if (doExecuteOneCommand == null)
                {
                    doExecuteOneCommand = new DelegateCommand<StockCommandSumInfo>(ExecuteOneCommand);
                }
                return doExecuteOneCommand;
            }
        }
        /// <summary>
        /// Builds one order per command detail of the summary's executor and batch. All the orders
        /// share a single new order batch number.
        /// </summary>
        public void ExecuteOneCommand(StockCommandSumInfo obj)
        {
            List<StockCommandInfoModel> infoList = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(obj.Command_executor, (int)obj.Batch_no);
            if (infoList == null || infoList.Count <= 0)
            {
                Alert("未找到指令明细");
                return;
            }
            int batch_no = OperatorManager.Instance.GetOperatorInfo().GetOrderBatchNo();
            // A batch number of 0 is treated as failure, and nothing is sent.
            if (batch_no == 0)
            {
                Alert("获取订单批号失败");
                return;
            }
            List<OrderInfoRsp> orderInfos = new List<OrderInfoRsp>();
            List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();
            foreach (var m in infoList)
            {
                OrderInfoRsp orderinfo = new OrderInfoRsp();
                orderinfo.Product_No = m.Product_No;
                orderinfo.Exch_group_No = m.Exch_group_No;
                orderinfo.Asset_account_No = m.AssetAccoNo;
                orderinfo.Exchange_no = m.Exchange_no;
                orderinfo.StockCode = m.StockCode;
                orderinfo.Direction = m.Command_dir;
                // Remaining quantity is the command quantity minus the ordered, cancelled and
                // strategy-captured quantities, plus the strategy-ordered quantity. Example: 1000
                // - 300 - 100 - 200 + 50 = 450. Execution_amt is then the limit price times 450.
                orderinfo.VolumeTotalOriginal = m.Command_qty - m.Order_qty - m.Cancel_qty - (long)m.Strategy_capt_qty + (long)m.Strategy_order_qty;
                orderinfo.LimitPrice = m.Limit_price;
                orderinfo.Execution_amt = m.Limit_price * orderinfo.VolumeTotalOriginal;
                orderinfo.Product_Name = m.Product_Name;
                orderinfo.Exch_Group_Name = m.Exch_group_name;
                orderinfo.StockName = m.StockName;
                orderinfo.OperatorID = m.OperatorID;
                orderinfo.Batch_no = batch_no;
                orderinfo.Command_id = (long)m.Command_id;
                orderinfo.Command_Batch_no = (int)m.Batch_no;
                orderinfo.comm_operator = m.Command_operator;
                // Each order gets its own generated ID, which is sent as the request's StrTag.
                orderinfo.Str_Temp = ToolUtils.GenerateIntID().ToString();
                orderinfo.OrderMsg = "订单下达中。。。";
                orderInfos.Add(orderinfo);
            }
            // Inserting each order at a random index from 0 to Count builds a shuffled send order.
            // The seed is the current tick count cast to int.
            Random Rnd = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (OrderInfoRsp v in orderInfos)
            {
                sendOrderInfos.Insert(Rnd.Next(sendOrderInfos.Count + 1), v);
            }
            SendOrderInfo(sendOrderInfos);
        }

        /// <summary>
        /// Sends one request per order, in list order. Each request is built from the current
        /// operator's common DTO, and its menu number is looked up from the request's function
        /// code.
        /// </summary>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos)
        {
            foreach (OrderInfoRsp v in sendOrderInfos)
            {
                Operator latestOper = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_130DTO req = new ReqFunctdsecuL_4_130DTO(latestOper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "82";
                req.exch_group_no = v.Exch_group_No;	//交易单元
                req.asset_acco_no = v.Asset_account_No;
                req.exch_no = v.Exchange_no;
                req.stock_code = v.StockCode;
                req.order_dir = v.Direction;
                // For direction 14 the volume goes into order_amt; for every other direction it
                // goes into order_qty.
                if (v.Direction == 14)
                {
                    req.order_amt = v.VolumeTotalOriginal;
                }
                else
                {
                    req.order_qty = v.VolumeTotalOriginal;
                }

                req.order_price = v.LimitPrice;
                req.order_batch_no = v.Batch_no;
                req.StrTag = v.Str_Temp;
                req.comm_id = v.Command_id;
                req.comm_opor = v.comm_operator;
                req.price_type = req.price_type;
                string installkey;
                // Sent asynchronously with a 5000 timeout argument. The returned key is not kept.
                latestOper.TradeLogic.AsyncSend(req, out installkey, Instance_OnReceviedCallBack, 5000);
            }
        }

        /// <summary>
        /// The response is not inspected; the callback only detaches itself from the request.
        /// </summary>
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
        }

        private ICommand dBCommandSumInfoCommand;
        public ICommand DBCommandSumInfoCommand
        {
            get
            {
                if (dBCommandSumInfoCommand == null)
                {
                    dBCommandSumInfoCommand = new DelegateCommand<StockCommandSumInfo>(DoCommandSumDB);
                }
                return dBCommandSumInfoCommand;
            }
        }

        /// <summary>
        /// Handles a double-click on a row. All checked rows are unchecked, and the clicked row
        /// alone is published as the selection. No batch list event is sent here.
        /// </summary>
        private void DoCommandSumDB(StockCommandSumInfo obj)
        {
            if (obj == null)
            {
                return;
            }
            // The unchecking is queued on the dispatcher rather than run inline, so it can run
            // after the event below has been published.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                List<StockCommandSumInfo> list = OrderInfos.Where(o => o.IsSelect).ToList();
                foreach (var s in list)
                {
                    s.SetIsSelect(false);
                }
            }));
            SelectDirectReturnCommandSumEventArg arg = new SelectDirectReturnCommandSumEventArg();
            arg.StockCode = obj.StockCode;
            arg.Command_Dir = obj.Command_dir;
            arg.ExchangeNo = obj.Exchange_no;
            arg.IsHKCommand = false;
            arg.IsDetilCommand = false;
            arg.IsDoubleClick = true;
            arg.CommInfos.Add(new CommOrderModel()
            {
                BatchNo = (int)obj.Batch_no,
                Cancel_qty = obj.Cancel_qty,
                CommandExecutor = obj.Command_executor,
                CommandOperator = obj.Command_operator,
                Command_qty = obj.Command_qty,
                ExecutionQty = obj.Execution_qty,
                Limit_price = obj.Limit_price,
                OperatorID = obj.OperatorID,
                Order_qty = obj.Order_qty,
            });
            EventAggregator.GetEvent<PubSubEvent<SelectDirectReturnCommandSumEventArg>>().Publish(arg);
        }

        private ICommand clickCommandSumInfoCommand;
        public ICommand ClickCommandSumInfoCommand
        {
            get
            {
                if (clickCommandSumInfoCommand == null)
                {
                    clickCommandSumInfoCommand = new DelegateCommand<StockCommandSumInfo>(DoClickCommandSum);
                }
                return clickCommandSumInfoCommand;
            }
        }

        /// <summary>
        /// A single click publishes only the clicked row's batch number, and only while no row is
        /// checked. A checked selection takes precedence.
        /// </summary>
        private void DoClickCommandSum(StockCommandSumInfo obj)
        {
            if (OrderInfos.Where(o => o.IsSelect).ToList().Count > 0)
            {
                return;
            }
            if (obj == null)
            {
                return;
            }
            DirectReturnCommandBatchNoListEventArg arg = new DirectReturnCommandBatchNoListEventArg();
            arg.BatchNoList.Add((int)obj.Batch_no);
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Publish(arg);
        }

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
        /// Runs when a status checkbox changes. It refilters with the new checkbox values and then
        /// publishes whatever is still checked.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos(true);
        }

        /// <summary>
        /// Every row that passed the filter, including rows hidden from the grid. Pushed updates
        /// are matched against this list.
        /// </summary>
        private List<StockCommandSumInfo> _orderInfos = new List<StockCommandSumInfo>();
        /// <summary>
        /// Rebuilds both lists from the data center's current summaries. OrderInfos is cleared on
        /// the calling thread first, and then replaced on the dispatcher, sorted by descending
        /// batch number. Replacing it through the property wires the selection handler to each new
        /// item.
        /// </summary>
        private void GetOrderInfos(bool needPush = false)
        {
            OrderInfos.Clear();
            _orderInfos = new List<StockCommandSumInfo>();
            List<StockCommandSumInfoModel> liResult = null;

            liResult = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockCommandSumInfo();
            if (liResult != null)//得到所有存在的指令
            {
                foreach (StockCommandSumInfoModel o in liResult)
                {
                    if (FilterOrderInfo(o))//过滤出符合条件的指令
                    {
                        StockCommandSumInfo commonInfo = new StockCommandSumInfo(o);
                        _orderInfos.Add(commonInfo);
                    }
                }
            }
            Dispatcher.Invoke(new Action(() =>
            {
                if (MarketHideCommand)
                {
                    OrderInfos = new ObservableCollection<StockCommandSumInfo>(_orderInfos.Where(p => p.NeedHide == false).OrderByDescending(p => p.Batch_no));
                }
                else
                {
                    OrderInfos = new ObservableCollection<StockCommandSumInfo>(_orderInfos.OrderByDescending(p => p.Batch_no));
                }
            }));
            if (needPush)
            {
                //改变Grid选择行
                // The 100 ms wait lets the grid settle after the collection is replaced before
                // selected rows are read and published.
                PublishSelectedOnThread(100);
            }
        }

        /// <summary>
        /// Publishes the checked rows (SelectDirectReturnCommandSumEventArg, then their batch
        /// numbers) from a background STA thread after sleeping sleepMilliseconds; the rows are
        /// read on the dispatcher.
        /// </summary>
        private void PublishSelectedOnThread(int sleepMilliseconds)
        {
            var thread = new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(sleepMilliseconds);
                List<StockCommandSumInfo> list = null;
                Dispatcher.Invoke(new Action(() =>
                {
                    list = OrderInfos.Where(o => o.IsSelect).ToList();
                }));
                // When nothing is checked, fixed default values are published with an empty row
                // list. Listeners then still receive a cleared selection.
                PublishRows(list.Count > 0 ? list[0].StockCode : "", list.Count > 0 ? list[0].Command_dir : 5, list.Count > 0 ? list[0].Exchange_no : 1, list);
            }));
            // The thread is background, so it does not keep the process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// When a row is checked while others are checked, it must share stock code, direction and
        /// exchange with one of them. Otherwise it is unchecked again and an alert is shown.
        /// Example: with row A checked, checking B for another stock gives 2 checked rows but only
        /// 1 matching B, so B is rejected. A first check is always allowed. Unchecking publishes
        /// the rows that remain checked.
        /// </summary>
        protected void ItemIsSelectedChanged(object sender, CheckedCommandEventArg arg)//多个相同证券，同方向的数据执行
        {
            StockCommandSumInfo select = (StockCommandSumInfo)sender;
            if (select.IsSelect)
            {
                if (OrderInfos.Where(o => o.IsSelect).ToList().Count > 1
                    && OrderInfos.Where(o => o.IsSelect && o.StockCode == select.StockCode && o.Command_dir == select.Command_dir && o.Exchange_no == select.Exchange_no).ToList().Count == 1)
                {
                    select.SetIsSelect(false);
                    select = OrderInfos.FirstOrDefault(o => o.IsSelect);
                    Alert("仅支持同证券同方向的多条指令同时执行！");
                    return;
                }
            }
            PublishRows(select.StockCode, select.Command_dir, select.Exchange_no, OrderInfos.Where(o => o.IsSelect).ToList());
        }

        /// <summary>
        /// Publishes the rows under the given stock code, direction and exchange: each with its
        /// command details and its batch number, in the selection event and the batch list event
        /// alike.
        /// </summary>
        private void PublishRows(string stockCode, int commandDir, int exchangeNo, List<StockCommandSumInfo> rows)
        {
            // Both events carry the same rows in the same order, and the selection event is
            // published before the batch list event.
            SelectDirectReturnCommandSumEventArg selectEventArg = new SelectDirectReturnCommandSumEventArg();
            DirectReturnCommandBatchNoListEventArg batchEventArg = new DirectReturnCommandBatchNoListEventArg();
            selectEventArg.StockCode = stockCode;
            selectEventArg.Command_Dir = commandDir;
            selectEventArg.ExchangeNo = exchangeNo;
            selectEventArg.IsHKCommand = false;
            selectEventArg.IsDetilCommand = false;
            selectEventArg.IsDoubleClick = true;          
            foreach (var s in rows)
            {
                selectEventArg.CommInfos.Add(new CommOrderModel()
                {
                    BatchNo = (int)s.Batch_no,
                    Cancel_qty = s.Cancel_qty,
                    CommandExecutor = s.Command_executor,
                    CommandOperator = s.Command_operator,
                    Command_qty = s.Command_qty,
                    ExecutionQty = s.Execution_qty,
                    Limit_price = s.Limit_price,
                    OperatorID = s.OperatorID,
                    Order_qty = s.Order_qty,
                });
                batchEventArg.BatchNoList.Add((int)s.Batch_no);
            }
            EventAggregator.GetEvent<PubSubEvent<SelectDirectReturnCommandSumEventArg>>().Publish(selectEventArg);
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Publish(batchEventArg);
        }
    }
}

/*
 * Shows the operator's own orders whose Oper_Kind is "23" and Direction is 4, cancels the ones the
 * user selects, and can re-price live ones automatically on a timer. The grid list is rebuilt from
 * the data center's cached orders on load, refresh or filter change, and is patched in place when
 * orders are pushed. A cancel runs through a confirm dialog and a result dialog; the result
 * dialog's OnSendOrderInfo event sends the requests, and replies are passed back to that dialog
 * while it is open. The constructor loads the saved checkbox state, Init subscribes to data-center
 * events and arms the timer, SetRadGridView must supply the grid before column, export or
 * aggregate work, and UnInit detaches everything and saves the checkboxes.
 */
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.PathUtil;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;


namespace WELVAVEX.Client.Bond.ViewModel
{
    public class ReverseForOneDayOrderVM : LDWindowViewModel
    {
        #region 构造函数
        /// <summary>
        /// isDetail is only stored in isSelectDetail. Field initializers run before this body, so
        /// LoadFromServer already sees configtype, and its result replaces the default template.
        /// IntSetConfig copies the saved checkbox state into the filter properties before any order
        /// is loaded.
        /// </summary>
        public ReverseForOneDayOrderVM(bool isDetail = false)
        {
            isSelectDetail = isDetail;
            st = SetupTemplateHelper.LoadFromServer(configtype);
            
            IntSetConfig();
            EventAggregator.GetEvent<PubSubEvent<Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
        }
        bool isSelectDetail;
        private bool _isTradExeCheck;
        /// <summary>
        /// 执行中
        /// </summary>
        public bool IsTradExeCheck
        {
            get
            {
                return _isTradExeCheck;
            }
            set
            {
                SetProperty(ref _isTradExeCheck, value);
            }
        }

        #endregion

        #region 属性和字段

        /// <summary>
        /// Holds the checkbox state loaded from the server; ForceToSave writes the current filter
        /// flags back into it.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.St三板增发订单页面;

        private List<OrderInfo> HintInfoList = new List<OrderInfo>();


        /// <summary>
        /// 委托数据源
        /// </summary>
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        private BondStockOrderCancelResultViewModel _dlgOrderCancelResultViewModel;
        /// <summary>
        /// Reused by every cancel attempt and cleared at its start; it holds copies of data-center
        /// orders that passed the status check.
        /// </summary>
        private List<OrderInfoRsp> orderCancelInfoReps;


        /// <summary>
        /// GetOrderInfos replaces the whole collection rather than editing it, so the setter's
        /// change notice is what rebinds the grid after a full reload.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }

        private ObservableCollection<OrderInfo> _selectedorderInfos;
        /// <summary>
        /// 选中的行
        /// </summary>
        public ObservableCollection<OrderInfo> SelectedOrderInfos
        {
            get
            {
                // Created on first read and never replaced, since there is no setter; the view is
                // expected to fill it with the grid's selected rows.
                if (_selectedorderInfos == null)
                {
                    _selectedorderInfos = new ObservableCollection<OrderInfo>();
                }
                return _selectedorderInfos;
            }
        }

        #region 过滤选项
        /// <summary>
        /// Changing any filter flag does not re-filter by itself; the new value takes effect the
        /// next time GetOrderInfos runs, for example through OrderSelectCmd.
        /// </summary>
        private bool _isTradCancelCheck;
        /// <summary>
        /// 已撤
        /// </summary>
        public bool IsTradCancelCheck
        {
            get
            {
                return _isTradCancelCheck;
            }
            set
            {
                SetProperty(ref _isTradCancelCheck, value);
            }
        }

        private bool _isTradDoneCheck;
        /// <summary>
        /// 已成
        /// </summary>
        public bool IsTradDoneCheck
        {
            get
            {
                return _isTradDoneCheck;
            }
            set
            {
                SetProperty(ref _isTradDoneCheck, value);
            }
        }

        /// <summary>
        /// Defaults to true and is saved and reloaded through st.IsAnomaly, but FilterOrderInfo
        /// does not read it.
        /// </summary>
        private bool _isTradExceptionCheck = true;
        /// <summary>
        /// 异常
        /// </summary>
        public bool IsTradExceptionCheck
        {
            get
            {
                return _isTradExceptionCheck;
            }
            set
            {
                SetProperty(ref _isTradExceptionCheck, value);
            }
        }

        /// <summary>
        /// Ticks once a second after Init sets the interval; every tick runs the automatic
        /// re-pricing pass in autotime_Tick.
        /// </summary>
        private DispatcherTimer autotime = new DispatcherTimer();
        private bool _IsAutoRetryDoOrder;
        /// <summary>
        /// 是否勾选自动打开
        /// </summary>
        public bool IsAutoRetryDoOrder
        {
            get { return _IsAutoRetryDoOrder; }
            set
            {
                // The equality guard keeps a repeated assignment from rewriting the config or
                // restarting the timer. A real change is saved to the 双向追单 config section at once
                // and starts or stops the timer.
                if (value != _IsAutoRetryDoOrder)
                {
                    SetProperty(ref _IsAutoRetryDoOrder, value);
                    ConfigCenter.Instance.SetConfigBool(ConfigType.双向追单, "isauto", _IsAutoRetryDoOrder);
                    ConfigCenter.Instance.SaveConfig(ConfigType.双向追单);
                    AutoDoOrderSet(new IsAutoDoOrderArgs { IsAuto = _IsAutoRetryDoOrder });
                }
            }
        }
        #endregion


        #region 命令
        /// <summary>
        /// 改变订单查询对象命令
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                // Re-runs the filter over the data center's cached orders, which is how checkbox
                // changes reach the grid.
                if (_orderSelectCmd==null)
                {
                    _orderSelectCmd = new DelegateCommand(GetOrderInfos);
                }
                return _orderSelectCmd;
            }
        }

        /// <summary>
        /// 自定义列命令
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

        /// <summary>
        /// 导出为EXCEL命令
        /// </summary>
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

        /// <summary>
        /// 取消订单
        /// </summary>
        public ICommand CancelSelectOrderCommand
        {
            get
            {
                if (cancelOrderCommand == null)
                {
                    cancelOrderCommand = new DelegateCommand(DoCancelSelectedOrderInfo);
                }
                return cancelOrderCommand;
            }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCmd
        {
            get
            {
                if (_refreshCmd == null)
                {
                    _refreshCmd = new DelegateCommand(RefreshInfo);
                }
                return _refreshCmd;
            }
        }

        /// <summary>
        /// 双击订单命令
        /// </summary>
        public ICommand DoubleClickPositionCmd
        {
            get
            {
                if (_doubleClickPositionCmd == null)
                {
                    // The command parameter is accepted but not used; double-click acts on the
                    // current selection.
                    _doubleClickPositionCmd = new DelegateCommand<object>(DBClickOrderInfo);
                }
                return _doubleClickPositionCmd;
            }
        }

        #endregion

        #endregion

        #region 方法

        #region UI操作
        /// <summary>
        /// 设置委托表
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            // The grid reference is needed later by DoCustomColumn, ExportData and
            // UpdateCalculateAggregates, so this must be called before any of them.
            this.gridView = grid;
            GridFieldManager.InitGridField("ReverseForOneDayOrderView", gridView);
        }

        /// <summary>
        /// 自定义列
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("ReverseForOneDayOrderView", this.gridView, null);
            ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        /// 导出%Excle
        /// </summary>
        private void ExportData()
        {
            new GridViewExportHelper().Export(gridView, this);
        }

        #endregion

        #region 数据处理

        #endregion

        /// <summary>
        /// 取消选中订单
        /// </summary>
        private void DoCancelSelectedOrderInfo()
        {
            // An empty selection stops here with an alert and sends nothing.
            if (SelectedOrderInfos.Count == 0)
            {
                Alert("请选择记录！");
                return;
            }

            // The list is created once and reused, so Clear drops the previous attempt's entries.
            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
            orderCancelInfoReps.Clear();
            foreach (var orderInfo in SelectedOrderInfos)
            {
                // A selected row is matched to data-center records by OrderId together with
                // Exchange_no, and each match is added.
                foreach (var orderInfoRep in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(p => p.OrderId == orderInfo.OrderId && p.Exchange_no == orderInfo.Exchange_no))
                {
                    // Each match is wrapped in a new OrderInfoRsp, so setting OrderMsg here and
                    // below changes that wrapper and not the data-center record.
                    var info2 = new OrderInfoRsp(orderInfoRep);
                    info2.OrderMsg = "撤单发送中";
                    var orderInfoRsp = info2;

                    // Only statuses "1", "2", "3" and "5" may be cancelled. For example, three
                    // selected rows where one has status "6" give two entries; the "6" row gets a
                    // message on its wrapper and is skipped.
                    if (orderInfoRsp.OrderStatus != "1"
                        && orderInfoRsp.OrderStatus != "2"
                        && orderInfoRsp.OrderStatus != "3"
                        && orderInfoRsp.OrderStatus != "5")
                    {
                        orderInfoRsp.OrderMsg = "订单状态为 " + DataDictionaryCenter.Instance.GetNameByFieldValue("order_status", orderInfoRsp.OrderStatus) + "不能撤单！";
                        continue;
                    }
                    orderCancelInfoReps.Add(orderInfoRsp);
                }
            }

            // Reached when every match was refused or no selected row matched anything in the data
            // center.
            if (orderCancelInfoReps.Count == 0)
            {
                Alert("所选订单状态均不符合撤单要求！");
                return;
            }

            //是否显示订单撤单确认窗口
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                // The confirm dialog is shown unless is_befor_cancel_confirm is set to false; any
                // result other than true abandons the cancel.
                var dlgOrderCancelConfirmViewModel = new BondStockOrderCancelConfirmViewModel();
                dlgOrderCancelConfirmViewModel.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count);
                var r = ShowDialog<BondStockOrderCancelConfirmView>(dlgOrderCancelConfirmViewModel);
                if (r != true) return;
            }

            // The field is non-null only while the result dialog is open, and
            // Instance_OnCancelReceviedCallBack uses that to decide whether a reply still has a
            // dialog to go to.
            _dlgOrderCancelResultViewModel = new BondStockOrderCancelResultViewModel();
            _dlgOrderCancelResultViewModel.OnSendOrderInfo += OnSendCancelInfo;
            // The list was already limited to these four statuses, so this filter passes every
            // collected entry to the dialog.
            _dlgOrderCancelResultViewModel.ShowOrderInfoRsps(orderCancelInfoReps.FindAll(p => p.OrderStatus == "1"
                         || p.OrderStatus == "2" || p.OrderStatus == "3"
                         || p.OrderStatus == "5"), 0, 0);
            ShowDialog<BondStockOrderCancelResultView>(_dlgOrderCancelResultViewModel);
            // The handler is detached and the field cleared once the modal dialog closes, so
            // replies that arrive later are dropped instead of reaching a closed dialog.
            _dlgOrderCancelResultViewModel.OnSendOrderInfo -= OnSendCancelInfo;
            _dlgOrderCancelResultViewModel = null;
            // Reloads the grid from the cache and asks the data center to query orders again.
            RefreshInfo();

        }

        /// <summary>
        /// 撤单发送回调方法
        /// </summary>
        /// <param name="orderInfos"></param>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            // Sends one asynchronous cancel request per order the dialog passes in, each with a
            // 5000 timeout argument and the same reply handler.
            foreach (OrderInfoRsp info in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_12DTO dto = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
                // This request takes its menu number from function_code, while the other requests
                // in this class use func_code.
                dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
                dto.OperatorID = info.OperatorID;
                dto.order_date = info.Order_Date;
                dto.order_id = info.OrderId;
                // StrTag carries the order id with the request.
                dto.StrTag = info.OrderId.ToString();

                string reqid;
                // Does not wait for the reply; the answer arrives in
                // Instance_OnCancelReceviedCallBack.
                op.TradeLogic.AsyncSend(dto, out reqid,
                   new Action<ReqBaseDTO, LDFastMessageAdapter>(Instance_OnCancelReceviedCallBack), 5000);

            }
        }

        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaching from the request first keeps a second callback on the same request from
            // being handled again.
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;

            if (_dlgOrderCancelResultViewModel != null)
            {
                _dlgOrderCancelResultViewModel.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RefreshInfo()
        {
            // The grid is redrawn from what is cached now, before the new query is started.
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // InitParams may already start the timer through the IsAutoRetryDoOrder setter, before
            // the Tick handler and one-second interval below are set, which is why the Start
            // further down checks IsEnabled first.
            InitParams();
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
            autotime.Tick += autotime_Tick;
            autotime.Interval = new TimeSpan(0, 0, 1);
            // The timer is started only when the saved isauto setting is true and it is not
            // already running.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.双向追单, "isauto", false) && autotime.IsEnabled == false)
            {
                autotime.Start();
            }
        }

        /// <summary>
        /// 根据服务器加载初始参数
        /// </summary>
        private void InitParams()
        {
            // Takes the saved isauto value; with the default false the setter's guard makes this a
            // no-op, while true starts the timer.
            IsAutoRetryDoOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.双向追单, "isauto", false);
            GetServerTime();
        }

        /// <summary>
        /// Client clock minus server clock in seconds of the day. It stays 0 until the server time
        /// reply arrives, and is set to 10 when that request fails.
        /// </summary>
        private int timegap;

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        private void GetServerTime()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_17_8DTO reqSerTime = new ReqFuncpubL_17_8DTO(op.CommonDTO);
            reqSerTime.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqSerTime.CommonDTO.func_code);
            string reqid;
            op.TradeLogic.AsyncSend(reqSerTime, out reqid, new Action<ReqBaseDTO, LDFastMessageAdapter>(ReqSerTime_OnReceviedCallBack), 5000);
        }

        private void ReqSerTime_OnReceviedCallBack(ReqBaseDTO reqSerTime, LDFastMessageAdapter unpacker)
        {
            // Handles the reply to GetServerTime's asynchronous request; detaching first stops a
            // repeated callback from being handled twice.
            reqSerTime.OnReceviedCallBack -= ReqSerTime_OnReceviedCallBack;
            if (reqSerTime.IsSuccess)
            {
                if (reqSerTime.IsSuccess)
                {
                    var qrySerTimeList = BaseClient.GetFuncpubL_17_8Models(reqSerTime, unpacker);
                    // A negative or missing mach_time leaves timegap unchanged.
                    if (qrySerTimeList != null && qrySerTimeList.Count > 0 && qrySerTimeList[0].mach_time >= 0)
                    {
                        int sertime = 0;
                        int sertimehour = 0;
                        int sertimemin = 0;
                        int sertimesec = 0;
                        // mach_time is read as HHMMSS after padding to six digits. For example,
                        // 93005 becomes "093005", which is 9 h 30 min 5 s, or 34205 seconds.
                        Int32.TryParse(qrySerTimeList[0].mach_time.ToString().PadLeft(6, '0').Substring(0, 2), out sertimehour);
                        Int32.TryParse(qrySerTimeList[0].mach_time.ToString().PadLeft(6, '0').Substring(2, 2), out sertimemin);
                        Int32.TryParse(qrySerTimeList[0].mach_time.ToString().PadLeft(6, '0').Substring(4, 2), out sertimesec);
                        DateTime time = DateTime.Now;

                        int clienttime = time.Hour * 3600 + time.Minute * 60 + time.Second;

                        sertime = sertimehour * 3600 + sertimemin * 60 + sertimesec;
                        // With the server at 34205 seconds and the client at 9:30:08, which is
                        // 34208 seconds, the gap is 3; autotime_Tick subtracts it to measure order
                        // age in server time.
                        timegap = clienttime - sertime;
                    }
                }
            }
            else
            {
                // On a failed request, 10 seconds is used as the offset.
                timegap = 10;
            }

        }

        /// <summary>
        /// Called when IsAutoRetryDoOrder changes; it only starts or stops the timer and leaves
        /// order state alone.
        /// </summary>
        private void AutoDoOrderSet(IsAutoDoOrderArgs args)
        {

            if (args.IsAuto) autotime.Start();
            else autotime.Stop();
        }

        /// <summary>
        /// Bounds in seconds for the random wait before an order is re-priced, reloaded from config
        /// on every tick.
        /// </summary>
        private int autotimesecondmax = 10;
        private int autotimesecondmin = 10;

        /// <summary>
        /// 自动追单触发事件
        /// </summary>
        private void autotime_Tick(object sender, EventArgs e)
        {
            // All settings are read again on each tick, so config edits take effect within a
            // second without restarting the timer.
            myDispatachInvoke(() =>
            {
                autotimesecondmax = ConfigCenter.Instance.GetConfigInt(ConfigType.双向追单, "autodo_time_max", 10);
                autotimesecondmin = ConfigCenter.Instance.GetConfigInt(ConfigType.双向追单, "autodo_time_min", 10);
                strnewprice = ConfigCenter.Instance.GetConfigStr(ConfigType.双向追单, "sell_price_type");
                // A blank price type falls back to "11", which GetNewPrice resolves to BuyPrice1.
                strnewprice = strnewprice.Trim().Length > 0 ? strnewprice : "11";
                // New prices must be above this value, default 2, or no modify request is sent.
                limitprice = ConfigCenter.Instance.GetConfigDouble(ConfigType.双向追单, "change_price_uint", 2);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only orders with status "1", "2" or "5" are re-priced; status "3", which the
                    // cancel path accepts, is not.
                    var results = OrderInfos.Where(p => p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "5");
                    DateTime time = DateTime.Now;

                    int clienttime = time.Hour * 3600 + time.Minute * 60 + time.Second;
                    // A new generator is seeded from the clock on each tick and shared by all
                    // orders in that pass.
                    Random rd = new Random((int)DateTime.Now.Ticks);

                    foreach (var m in results)
                    {
                        double newprice = 0;

                        // Random.Next excludes the upper bound and returns the minimum when both
                        // are equal, so the default 10/10 always gives 10; a maximum below the
                        // minimum makes Next throw.
                        int newtimeout = rd.Next(autotimesecondmin, autotimesecondmax);
                        // Orders without a quotation are skipped on this tick and tried again on
                        // the next one.
                        if (GetNewPrice(m, ref newprice) == false)
                        {
                            continue;
                        }
                        int sertime = 0;
                        int sertimehour = 0;
                        int sertimemin = 0;
                        int sertimesec = 0;

                        // InsertTime is read as HHMMSS in the same way as the server time, then
                        // turned into seconds of the day.
                        Int32.TryParse(m.InsertTime.PadLeft(6, '0').Substring(0, 2), out sertimehour);
                        Int32.TryParse(m.InsertTime.PadLeft(6, '0').Substring(2, 2), out sertimemin);
                        Int32.TryParse(m.InsertTime.PadLeft(6, '0').Substring(4, 2), out sertimesec);

                        sertime = sertimehour * 3600 + sertimemin * 60 + sertimesec;

                        // Order age is client seconds minus insert seconds minus timegap. For
                        // example, an insert at 34200, a client time of 34215 and a gap of 3 give
                        // 12, which meets a wait of 10, so a price of 2.5 above a limit of 2 is
                        // sent.
                        if (IsAutoRetryDoOrder && (clienttime - sertime - timegap >= newtimeout) && newprice > limitprice)
                        {
                            int mydiff = clienttime - sertime - timegap;
                            LogHelper.Logger.Debug("一天期逆回购自动追单--时间差:" + mydiff + "||间隔时间:" + newtimeout);
                            Operator op = OperatorManager.Instance.GetOperatorInfo();
                            ReqFunctdsecuL_4_14DTO dto = new ReqFunctdsecuL_4_14DTO(op.CommonDTO);

                            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
                            dto.order_id = m.OrderId;
                            dto.OperatorID = m.OperatorID;
                            dto.order_date = m.Order_Date;
                            dto.modi_order_price = newprice;
                            // The modify request keeps the order's original quantity and changes
                            // only the price.
                            dto.modi_order_qty = (double)m.VolumeTotalOriginal;
                            dto.StrTag = m.OrderId.ToString() + "-" + m.OperatorID;

                            string reqid;
                            op.TradeLogic.AsyncSend(
                                dto, out reqid,
                                new Action<ReqBaseDTO, LDFastMessageAdapter>(addOrder_OnReceviedCallBack),
                                5000);
                        }
                    }

                }));
            });
        }
        /// <summary>
        /// Price-source code read from config on each tick; GetNewPrice switches on it.
        /// </summary>
        private string strnewprice = "0";
        //止损限制价
        private double limitprice = 2;

        /// <summary>
        /// Reads the latest quotation for the order and picks one price by strnewprice, then
        /// divides it by PriceUnit. For example, with code "11", a BuyPrice1 of 2500 and a
        /// PriceUnit of 1000, value becomes 2.5. It returns false only when no quotation exists.
        /// </summary>
        private bool GetNewPrice(OrderInfo info, ref double value)
        {
            bool result = true;
            StockLevelRealTimeData tagStockInfo = new StockLevelRealTimeData();
            QuotationData QuoteData = QuotationDataCenter.Instance.GetLastQuotation(info.StockCodeNo, info.Exchange_no, info.StockCode);
            if (QuoteData == null) return false;
            else tagStockInfo = QuoteData.stockData;
            if (tagStockInfo != null)
            {
                // bs is always false, so codes "11"–"15" take BuyPrice1–5 and codes "21"–"25" take
                // SellPrice1–5.
                bool bs = false;
                switch (strnewprice)
                {
                    case "0":
                        value = tagStockInfo.NewPrice;
                        break;
                    case "1":
                        value = tagStockInfo.AvgPrice;
                        break;
                    case "11":
                        value = bs ? tagStockInfo.SellPrice1 : tagStockInfo.BuyPrice1;
                        break;
                    case "12":
                        value = bs ? tagStockInfo.SellPrice2 : tagStockInfo.BuyPrice2;
                        break;
                    case "13":
                        value = bs ? tagStockInfo.SellPrice3 : tagStockInfo.BuyPrice3;
                        break;
                    case "14":
                        value = bs ? tagStockInfo.SellPrice4 : tagStockInfo.BuyPrice4;
                        break;
                    case "15":
                        value = bs ? tagStockInfo.SellPrice5 : tagStockInfo.BuyPrice5;
                        break;
                    case "21":
                        value = bs ? tagStockInfo.BuyPrice1 : tagStockInfo.SellPrice1;
                        break;
                    case "22":
                        value = bs ? tagStockInfo.BuyPrice2 : tagStockInfo.SellPrice2;
                        break;
                    case "23":
                        value = bs ? tagStockInfo.BuyPrice3 : tagStockInfo.SellPrice3;
                        break;
                    case "24":
                        value = bs ? tagStockInfo.BuyPrice4 : tagStockInfo.SellPrice4;
                        break;
                    case "25":
                        value = bs ? tagStockInfo.BuyPrice5 : tagStockInfo.SellPrice5;
                        break;
                    // An unknown code leaves value as the caller passed it, which is 0 from
                    // autotime_Tick, so the price check there rejects it.
                    default:

                        break;
                }
                // Applied to every chosen price, which puts the result in the same units that are
                // compared with limitprice and sent as modi_order_price.
                value = value / tagStockInfo.PriceUnit;

            }
            // Stays true even when the quotation has no stockData; value is then unchanged and
            // left to the caller's price check.
            return result;
        }

        /// <summary>
        /// Modify replies are accepted and ignored, so a rejected re-price leaves no trace in this
        /// view.
        /// </summary>
        private void addOrder_OnReceviedCallBack(ReqBaseDTO arg1, LDsdkDefineEx.LDFastMessageAdapter arg2)
        {

        }

        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            // A single pushed order goes through the same merge as a batch.
            myDispatachInvoke(() => UpdateOldOrderInfo(obj));
        }

        /// <summary>
        /// 委托刷新通知
        /// </summary>
        private void Instance_OnOrderInfosLoad()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// 委托主推通知
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var orderInfo in obj)
                {
                    UpdateOldOrderInfo(orderInfo);
                }
            });
        }

        /// <summary>
        /// Merges one pushed order into the grid list. Orders that are not Oper_Kind "23" with
        /// Direction 4 are ignored, just as GetOrderInfos excludes them.
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            try
            {
                if (obj.Oper_Kind != "23" || obj.Direction != 4) return;

                // Rows are matched on OrderId together with Exchange_no, the same key the cancel
                // path uses.
                var oldOrderInOrderInfo = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId && p.Exchange_no == obj.Exchange_no);

                if (oldOrderInOrderInfo != null)
                {
                    if (FilterOrderInfo(obj))
                    {
                        // For a known order that still passes the filter, the strike price is
                        // recomputed on the pushed object and grid aggregates are refreshed; the
                        // listed row is not replaced.
                        obj.ComputeStrikePrice();
                        UpdateCalculateAggregates(gridView);
                    }
                    else
                    {
                        // A known order that no longer passes the filter, for example one that
                        // became cancelled while IsTradCancelCheck is off, is removed; the bound
                        // collection is changed on the UI thread.
                        Dispatcher.Invoke(() =>
                        {
                            OrderInfos.Remove(oldOrderInOrderInfo);
                        });
                    }
                }
                else
                {
                    if (FilterOrderInfo(obj))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            obj.ComputeStrikePrice();
                            // New orders that pass the filter go to index 0, so the latest appear
                            // at the top.
                            OrderInfos.Insert(0, obj);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one bad push does not stop the rest of a
                // batch.
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 刷新订单
        /// </summary>
        private void GetOrderInfos()
        {
            // Builds a new list from the cache each time; a null cache gives an empty grid.
            var orderModels = new List<OrderInfo>();
            var ordersFromDataCenter = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
            if (ordersFromDataCenter != null)
            {
                // Orders are limited to Oper_Kind "23" and Direction 4 here, and FilterOrderInfo
                // then applies the operator and status rules.
                foreach (var orderInfo in ordersFromDataCenter.Where(p=>p.Oper_Kind == "23" && p.Direction==4 ))
                {
                    if (FilterOrderInfo(orderInfo))
                    {
                        orderModels.Add(orderInfo);
                    }
                }
            }
            myDispatachInvoke(() =>
            {
                orderModels.ForEach(o => o.ComputeStrikePrice());
                // Strike prices are computed before the new collection is assigned, so the grid
                // never binds rows that lack them.
                OrderInfos = new ObservableCollection<OrderInfo>(orderModels);
            });
        }
        /// <summary>
        /// 是否符合过滤条件
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            // Repeats the Oper_Kind test so pushed orders are checked the same way as loaded ones.
            if (orderInfo.Oper_Kind != "23")
            {
                return false;
            }
            // Statuses "4" and "7" are shown only when IsTradCancelCheck is on.
            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4"
                    || orderInfo.OrderStatus == "7"
                    )
                    return false;
            }
           
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            // Orders placed by another operator are always hidden.
            if (orderInfo.Operator_no != operatorInfo.CommonDTO.operator_no)
                return false;
            // Status "6" is shown only when IsTradDoneCheck is on.
            if (!IsTradDoneCheck && orderInfo.OrderStatus == "6")
                return false;
            return true;
        }
        #endregion

        #region 命令自定义
        private ICommand _orderSelectCmd;
        private RadGridView gridView;


        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private ICommand cancelOrderCommand;
        private ICommand _refreshCmd;
        private ICommand _doubleClickPositionCmd;

        #endregion

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(Commom.EventArgs.StopWorkEventArg obj)
        {
            // The event argument is not read, which is why UnInit can pass null. All three
            // checkbox flags are copied into st and saved under configtype.
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;
            st.IsAnomaly = IsTradExceptionCheck;

            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }


        public override void UnInit()
        {
           
            EventAggregator.GetEvent<PubSubEvent<Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
            autotime.Stop();
            autotime.Tick -= autotime_Tick;

            // Runs after the event, data-center and timer detaches, so the filter state is saved
            // once more on close, in addition to the StopWorkEventArg save.
            ForceToSave(null);
            base.UnInit();
        }

        /// <summary>
        /// 双击订单
        /// </summary>
        /// <param name="obj"></param>
        private void DBClickOrderInfo(object obj)
        {
            // Double-clicking runs the same cancel flow as the cancel command, on the current
            // selection.
            DoCancelSelectedOrderInfo();
        }


        private void IntSetConfig()
        {
            // The type test is false when LoadFromServer returned null, which leaves the defaults
            // in place: exception checked, cancelled and done unchecked.
            if (st is SetupTemplateModel == true)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
                IsTradExceptionCheck = st.IsAnomaly;
            }

        }
    }
}

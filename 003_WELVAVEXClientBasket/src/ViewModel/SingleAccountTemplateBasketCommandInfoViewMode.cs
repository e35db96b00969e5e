/*
 * Drives a basket order screen for one account: it receives the chosen basket and account over the
 * event aggregator, loads the basket's securities from the trade server, merges in current
 * positions and live quotes, computes per-security order quantities, and sends them as one batch
 * request. GetBasketComposStockInfos either reloads the basket through GetComposInfos, whose
 * callback fills BasketComposModelInfos and SelectedItems and then subscribes quotes, or just
 * reruns Func_Compute. OnQuotationRecevied fills in the prices and the suspension and limit flags
 * that KickUpDown and Func_Compute later read, so the quantities depend on quotes having arrived.
 * CommandOK may confirm through a dialog before DoOrders packs SelectedItems into semicolon-joined
 * strings, and the reply handler can reset the volume and reload the basket. Server callbacks hand
 * UI-bound state to the Dispatcher, and IsBusy is set before sending and cleared on send failure
 * or in the reply handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Basket.EventArgs;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using System.Data;
using Microsoft.Win32;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;


namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// 篮子下指令
    /// </summary>
    public class SingleAccountTemplateBasketCommandInfoViewMode : LDWindowViewModel, IQuotaCallBack
    {
        #region 构造函数
        /// <summary>
        /// Wires the view model to three events published elsewhere: a new basket or account
        /// selection, an OK request and a compute request. Each event is handled by one of the
        /// private methods below, so the constructor must run before any of them can react.
        /// </summary>
        public SingleAccountTemplateBasketCommandInfoViewMode(bool isDetail = false)
        {
            // Created eagerly so that bindings and the lazy getter both see the same instance from
            // the start.
            basketComposModelInfos = new System.Collections.ObjectModel.ObservableCollection<BasketComposModel>();
            // The payload is the whole command view model, so later steps read account, basket,
            // volume and quantity type through BasketCommand rather than from copies.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SingleAccountTemplateBasketCommandViewModel>>().Subscribe(GetBasketComposStockInfos);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SingleAccountTemplateBasketCommandOKViewModelArgs>>().Subscribe(CommandOK);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SingleAccountTemplateBasketCommandComputeViewModelArgs>>().Subscribe(CommandCompute);
        }
        /// <summary>
        /// The event payload is ignored; every compute request reruns the full trial calculation on
        /// the current rows.
        /// </summary>
        void CommandCompute(SingleAccountTemplateBasketCommandComputeViewModelArgs obj)
        {
            Func_Compute();
        }

        #region 委托下单
        /// <summary>
        /// Validates the selection, then either shows a confirmation dialog or sends straight away,
        /// depending on configuration.
        /// </summary>
        void CommandOK(SingleAccountTemplateBasketCommandOKViewModelArgs obj)
        {
            // Nothing is sent when no row is selected or when the selected quantities add up to
            // zero or less, for example after a compute that produced no lots.
            if (SelectedItems == null || SelectedItems.Count == 0 || this.SelectedItems.Sum(o => o.order_qty) <= 0)
            {
                Alert("没有要下达的指令!"); return;
            }
            // A missing or zero "after_confirm" setting means the dialog is shown; any other value
            // sends without asking.
            bool IsAfterConfirm = ConfigCenter.Instance.GetConfigInt(ConfigType._Inte_BasetOperating, "after_confirm", 0) == 0 ? true : false;
            if (IsAfterConfirm)
            {
                //弹出确认框
                SingleAccountTemplateBasketCommandAffirmDlgViewModel vm = new SingleAccountTemplateBasketCommandAffirmDlgViewModel();
                // The dialog only lists rows that actually carry a positive quantity, while
                // DoOrders below still iterates every selected row.
                vm.SelectedItems = new System.Collections.ObjectModel.ObservableCollection<BasketComposModel>(this.SelectedItems.Where(o => o.order_qty > 0));
                vm.Available = BasketCommand.AccountInfo.Available;
                vm.CommandAmount = BasketCommand.CommandAmount;
                // DoOrders runs only when the dialog returns true; a false or null result, such as
                // closing the window, drops the request.
                bool? dlgResult = this.ShowDialog<SingleAccountTemplateBasketCommandAffirmDlgView>(vm);
                if (dlgResult != null && dlgResult == true)
                {
                    DoOrders();
                }
            }
            else
            {
                //直接下单
                DoOrders();
            }
        }
        /// <summary>
        /// 下单操作
        /// </summary>
        private void DoOrders()
        {
            // Marks the screen busy until the reply handler or a failed send clears it again.
            IsBusy = true; 
            // The six builders are recreated on each call so that lists from a previous batch
            // never leak into this one.
            exch_no_str = new StringBuilder("");
            stock_code_str = new StringBuilder("");
            comm_dir_str = new StringBuilder("");
            limit_price_str = new StringBuilder("");
            comm_qty_str = new StringBuilder("");
            comm_amt_str = new StringBuilder("");

            // Each value is followed by a semicolon, so two rows give strings like "A;B;", with
            // one position per row in every list.
            string temp = "{0};";
            
            // All six lists are appended in the same loop, which keeps the n-th entry of each list
            // pointing at the same security.
            foreach (BasketComposModel singleComposInfo in SelectedItems)
            {
                exch_no_str.AppendFormat(temp, singleComposInfo.Exchange_no);
                stock_code_str.AppendFormat(temp, singleComposInfo.StockCode);
                comm_dir_str.AppendFormat(temp, singleComposInfo.order_dir);
                // Limit price is sent as 0 for every row, in line with price_kind 0 below.
                limit_price_str.AppendFormat(temp, 0);
                comm_qty_str.AppendFormat(temp, singleComposInfo.order_qty);
                comm_amt_str.AppendFormat(temp, singleComposInfo.order_value);
            }

            // The batch number stays 0 when no operator info is available.
            int commBatchNo = 0;
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (op != null)
            {
                commBatchNo = op.GetMaxCommandBatchNo();
            }
            int price_kind = 0;//0固定市价 1对手价 2最优价 3盘口价
            int ctrl_type = 0;//0 非控制交易 1 追踪止损 2 止损下单 3尾市下单 4集合竞价下单
           
            string comm_remark = BasketCommand.BasketInfo.BasketName;//操作备注
            int comm_begin_date = 0;

            // The end date is an eight-digit yyyyMMdd integer: on a PB system it is the operator's
            // initialisation date, otherwise the date part of CommandEndDate.
            int comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Int32.Parse(this.BasketCommand.CommandEndDate.ToString("yyyyMMdd"));


            int comm_begin_time = 0;//开始时间
            // The end time is CommandEndDate as HHmmss, so 14:30:00 becomes the integer 143000.
            int comm_end_time = Int32.Parse(this.BasketCommand.CommandEndDate.ToString("HHmmss"));

            ulong basket_id = BasketCommand.BasketInfo.BasketId;
            int external_no = 0;
            string comm_oper_way = "12";

            Operator model = OperatorManager.Instance.GetOperatorInfo();
            // Account keys come from BasketCommand.AccountInfo, while company and common header
            // fields come from the logged-in operator.
            ReqFunctdsecuL_3_6DTO req = new ReqFunctdsecuL_3_6DTO(model.CommonDTO)
            {
                co_no = model.CommonDTO.opor_co_no,
                pd_no = BasketCommand.AccountInfo.Product_No,
                exch_group_no = BasketCommand.AccountInfo.Exch_group_No,
                asset_acco_no = BasketCommand.AccountInfo.AssetAccoNo,
                exch_no_str = exch_no_str.ToString(),
                stock_code_str = stock_code_str.ToString(),
                comm_batch_no = commBatchNo,
                comm_executor = BasketCommand.OperatorInfo.OperatorNo,
                comm_dir_str = comm_dir_str.ToString(),
                price_kind = price_kind,
                ctrl_type = ctrl_type,
                limit_price_str = limit_price_str.ToString(),
                comm_qty_str = comm_qty_str.ToString(),
                comm_amt_str = comm_amt_str.ToString(),
                comm_remark = comm_remark,
                comm_begin_date = comm_begin_date,
                comm_end_date = comm_end_date,
                comm_begin_time = comm_begin_time,
                comm_end_time = comm_end_time,
                basket_id = basket_id,
                external_no = (ulong)external_no,
                comm_oper_way = comm_oper_way
            };
            string outmsg;
            // Sends asynchronously with a 5000 timeout and Instance_OnReceviedCallBack as the
            // reply handler; if the send itself fails, no reply will arrive, so busy is cleared
            // here instead.
            if (!model.TradeLogic.AsyncSend(req, out outmsg, Instance_OnReceviedCallBack, 5000))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsBusy = false;
                }));
            }
        }

        /// <summary>
        /// Handles the batch order reply. It unhooks itself first, then reports success or failure
        /// and clears busy on the Dispatcher.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaching keeps this handler from firing again if the same request object raises its
            // callback later.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            string msg = string.Empty;
            if (req.IsSuccess)
            {
                ///获取请求返回的结果
                TrdSecuAppr.GetFunctdsecuL_3_6Models(req, unpacker);
                // Invoke blocks the callback thread until the success alert has been shown.
                Dispatcher.Invoke(() =>
                {
                    Alert("下单成功!");
                });

                // With "after_clear" unset or 0, the volume is reset and the basket is reloaded,
                // so quantities are recalculated from fresh server data.
                if (ConfigCenter.Instance.GetConfigInt(ConfigType._Inte_BasetOperating, "after_clear", 0) == 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BasketCommand.Volume = 0;

                    }));
                    // Called from the callback thread; GetComposInfos queues its own UI work on
                    // the Dispatcher.
                    GetComposInfos();
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsBusy = false;
                }));
            }
            else
            {
                // Failures go to the message log as well as the alert, so they can be traced after
                // the alert is closed.
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Alert("下单失败!\n错误信息:" + req.ErrorInfo);
                    IsBusy = false;
                }));
            }
        }
        #endregion

        #region 服务器数据

        /// <summary>
        /// 交易市场
        /// </summary>
        private StringBuilder exch_no_str;
        /// <summary>
        /// 代码
        /// </summary>
        private StringBuilder stock_code_str;
        /// <summary>
        /// 方向
        /// </summary>
        private StringBuilder comm_dir_str;
        /// <summary>
        /// 限价
        /// </summary>
        private StringBuilder limit_price_str;
        /// <summary>
        /// 委托数量
        /// </summary>
        private StringBuilder comm_qty_str;
        /// <summary>
        /// 委托金额
        /// </summary>
        private StringBuilder comm_amt_str;
        #endregion


        string _ExchGroupName;
        /// <summary>
        /// Copied onto every row built in the basket callback, so it should be set before
        /// GetComposInfos runs.
        /// </summary>
        public string ExchGroupName
        {
            get { return _ExchGroupName; }
            set { SetProperty(ref _ExchGroupName, value, "ExchGroupName"); }
        }
        /// <summary>
        /// 订阅变化
        /// </summary>
        /// <param name="obj"></param>
        void GetBasketComposStockInfos(SingleAccountTemplateBasketCommandViewModel obj)
        {
            // Stores the incoming command first; everything below and the later compute and order
            // steps read through it.
            BasketCommand = obj;
            this.ExchGroupName = BasketCommand.AccountInfo.ExchGroupName;
            // A blank basket name means nothing is loaded and nothing is recomputed.
            if (!string.IsNullOrWhiteSpace(BasketCommand.BasketInfo.BasketName))
            {
                ///不加下述条件，当改变交易组时，无法查询
                if (BasketCommand.BasketInfo.BasketName != basket_NAME
                    || BasketCommand.AccountInfo.Exch_group_No != Exch_group_No
                    || BasketCommand.AccountInfo.AssetAccoNo != AssetAccoNo
                    || BasketCommand.AccountInfo.Product_No != Product_No
                    )
                {
                    // The cached name and account keys record what the current rows were loaded
                    // for; they are only updated on the reload path, so the next event compares
                    // against the last loaded state.
                    basket_NAME = BasketCommand.BasketInfo.BasketName;
                    this.Exch_group_No = BasketCommand.AccountInfo.Exch_group_No;
                    this.AssetAccoNo = BasketCommand.AccountInfo.AssetAccoNo;
                    this.Product_No = BasketCommand.AccountInfo.Product_No;
                    GetComposInfos();
                }
                else
                {
                    // Same basket and account: the rows already on screen are reused and only the
                    // quantities are recalculated, for example after a volume change.
                    Func_Compute();
                }
            }

        }
        /// <summary>
        /// (一个)产品篮子(一个一个是因为我们要查询相应的持仓)
        /// </summary>
        public SingleAccountTemplateBasketCommandViewModel BasketCommand
        {
            // Setting it raises change notification through SetProperty; nothing else is triggered
            // by the setter.
            get { return basketCommand; }
            set { SetProperty(ref basketCommand, value, "BasketCommand"); }
        }

        /// <summary>
        /// 交易组id
        /// </summary>
        private int Exch_group_No;
        /// <summary>
        /// 资产账号
        /// </summary>
        private int AssetAccoNo;
        /// <summary>
        /// 产品代码
        /// </summary>
        private int Product_No;
        /// <summary>
        /// Backing field of BasketCommand; Func_Compute and the basket callback read it directly as
        /// well.
        /// </summary>
        private SingleAccountTemplateBasketCommandViewModel basketCommand;

        /// <summary>
        /// 指令信息
        /// </summary>
        public ObservableCollection<BasketComposModel> BasketComposModelInfos
        {
            // Lazily recreates the collection if it is null, so callers never see null even after
            // a null assignment.
            get
            {
                if (basketComposModelInfos == null)
                {
                    basketComposModelInfos = new ObservableCollection<BasketComposModel>();
                }
                return basketComposModelInfos;
            }
            set { SetProperty(ref basketComposModelInfos, value, "BasketComposModelInfos");}
        }
        /// <summary>
        /// 行情相关
        /// </summary>
        public BasketComposModel BasketComposModelInfo
        {
            // Represents the row focused in the grid; its quotes drive RealTimeData.
            get { return basketComposModelInfo; }
            set
            {
                // Reassigning the same row does nothing, which avoids a second quote subscription
                // for it.
                if (value != basketComposModelInfo)
                {
                    SetProperty(ref basketComposModelInfo, value, "BasketComposModelInfo");
                    if (value != null)
                    {
                        // Subscribes quotes for the newly focused row, with this object as the
                        // callback target; a null selection only clears the property.
                        QuotationDataCenter.Instance.ResetSubQuotation(value.StockCodeNo, value.Exchange_no, value.StockCode, this);
                    }
                }
            }
        }


        /// <summary>
        /// 当前选择的指令信息
        /// </summary>
        public ObservableCollection<BasketComposModel> SelectedItems
        {
            // Same lazy, never-null pattern as BasketComposModelInfos; the two collections share
            // row objects, so edits to a row show up in both.
            get
            {
                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<BasketComposModel>();
                }
                return selectedItems;
            }
            set { this.SetProperty(ref selectedItems, value, "SelectedItems"); }
        }

        /// <summary>
        /// Sum over all rows of position quantity times the price chosen in Func_Compute.
        /// </summary>
        public decimal PositionValue
        {
            get { return positionValue; }
            set { SetProperty(ref positionValue, value, "PositionValue"); }
        }
        /// <summary>
        /// Sum over all rows of the position value after the computed orders.
        /// </summary>
        public decimal PositionValue_after_changed
        {
            get { return positionvalue_after_changed; }
            set { SetProperty(ref positionvalue_after_changed, value, "PositionValue_after_changed"); }
        }
        /// <summary>
        /// 跳下选项
        /// </summary>
        public bool KickUpDownStatus
        {
            // Defaults to true through kickStopStatus, meaning suspended and limit-up or
            // limit-down rows are excluded from the selection.
            get { return kickStopStatus; }
            set
            {
                if (kickStopStatus != value)
                {
                    SetProperty(ref kickStopStatus, value, "KickUpDownStatus");
                    // When the option is switched off, rows at limit up or limit down (status "3"
                    // or "4") are added back to the selection unless they are suspended or already
                    // selected.
                    if (value == false) //自动将涨跌停的证券加入列表
                    {
                        foreach (var item in BasketComposModelInfos)
                        {
                            if (item.LimitUpDownStatus == "3" || item.LimitUpDownStatus == "4") //涨停和跌停
                            {
                                // StockCodeNo is used as the identity, so a security already in
                                // SelectedItems is not added twice.
                                if (item.StopStatus != "2" && SelectedItems.FirstOrDefault(o => o.StockCodeNo == item.StockCodeNo) == null) //停牌的剔除,没有被选择上的
                                {
                                    item.IsSelected = true;
                                    SelectedItems.Add(item);
                                }
                            }
                        }
                    }
                    // Runs after the additions above, so switching off still removes suspended
                    // rows.
                    KickUpDown(value);
                }
            }
        }
        /// <summary>
        /// 跳上跳下面处理
        /// </summary>
        /// <param name="kick">是否跳上跳下</param>
        private void KickUpDown(bool kick)
        {
            // Works on a snapshot because OptOutSelectedItems removes from SelectedItems, and
            // removing from the collection while enumerating it would throw.
            List<BasketComposModel> buff = this.SelectedItems.ToList<BasketComposModel>();

            // kick true drops suspended rows (StopStatus "2") and limit-up or limit-down rows;
            // kick false drops only the suspended ones.
            if (kick) //剔除涨停跌停和停牌
            {
                foreach (BasketComposModel bcmi in buff)
                {
                    if (bcmi.StopStatus == "2" || bcmi.LimitUpDownStatus == "3" || bcmi.LimitUpDownStatus == "4")
                    {
                        OptOutSelectedItems(bcmi);
                    }
                }
            }
            else//如果不剔除，那么就把停牌的剔除了
            {
                foreach (BasketComposModel bcmi in buff)
                {
                    if (bcmi.StopStatus == "2")
                    {
                        OptOutSelectedItems(bcmi);
                    }
                }
            }
        }
        /// <summary>
        /// 剔除
        /// </summary>
        /// <param name="item"></param>
        private void OptOutSelectedItems(BasketComposModel item)
        {
            // Resets the order fields so a deselected row shows no pending order and its
            // after-change values equal its current position.
            item.IsSelected = false;
            item.order_qty = 0;
            item.order_value = 0;
            item.order_dir = 0;
            // Setting the after-change values back to the current ones keeps the after-change
            // totals in Func_Compute from counting this row's old order.
            item.posi_market_value_after_changed = item.posi_market_value;
            item.posi_qty_after_changed = item.posi_qty;
            this.SelectedItems.Remove(item);
        }


        #region 获取指令篮子的证券

        /// <summary>
        /// 查询指令篮子中的证券信息
        /// </summary>
        public void GetComposInfos()
        {
            // The clear is queued on the Dispatcher before the guard below, so an invalid command
            // still leaves the grid empty.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                BasketComposModelInfos.Clear();
                SelectedItems.Clear();
            }));
            // A missing command, an asset account of 0 or a basket id of 0 ends the query before
            // any request is sent.
            if (this.BasketCommand == null || BasketCommand.AccountInfo.AssetAccoNo == 0 || BasketCommand.BasketInfo.BasketId == 0)
            {
                return;
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            /// 发送请求
            ReqFunctdsecuL_1_24DTO req = new ReqFunctdsecuL_1_24DTO(op.CommonDTO);
            // The menu number is looked up from the request's own function code before sending.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            /// 获取页面查询条件 无
            req.basket_id = BasketCommand.BasketInfo.BasketId;
            req.row_count = -1; /// 查询返回的行数, 当前未使用
            string msg = string.Empty;
            // If the send fails no callback will come, so busy is cleared here.
            if (!op.TradeLogic.AsyncSend(req, out msg, req_OnGetBasketComposStockReceviedCallBack, 5000))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsBusy = false;
                }));
            }
        }
        /// <summary>
        /// 获取组合篮子中股票信息
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        void req_OnGetBasketComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Unhooks first so the handler runs once per request.
            req.OnReceviedCallBack -= req_OnGetBasketComposStockReceviedCallBack;

            if (req.IsSuccess)
            {
                /// 获取请求返回的结果
                List<FunctdsecuL_1_24Model> uiList = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                // The position snapshot is read once and matched per row below.
                List<StockPositionInfoModel> stockPositionInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
                /// UI显示
                foreach (FunctdsecuL_1_24Model tmp in uiList)
                {
                    BasketComposModel basketCommandInfo = new BasketComposModel();
                    basketCommandInfo.ExchGroupName = this.ExchGroupName;
                    #region 填充证券市场信息
                    // Rows with a stock code number of 0 skip the lookup and keep default market
                    // fields, but still get composition data and are still added.
                    if (tmp.stock_code_no != 0)
                    {
                        StockCodeInfo info = DataToNoMap.Instance.GetStockCodeByNo(tmp.stock_code_no);
                        /// 期权配对, 期权及期权标的显示过滤
                        if (info.StockType == (int)EnumTradeStockType.STOCK_TYPE_507 ||
                            info.StockType == (int)EnumTradeStockType.STOCK_TYPE_502 ||
                             info.StockType == (int)EnumTradeStockType.STOCK_TYPE_501) { continue; }

                        basketCommandInfo.Exchange_no = info.Exchange_no;
                        basketCommandInfo.Exchange_name = info.Exchange_name;
                        basketCommandInfo.StockCode = info.StockCode;
                        basketCommandInfo.StockName = info.StockName;
                        basketCommandInfo.StockCodeNo = info.StockCodeNo;
                        basketCommandInfo.StopStatus = info.StopStatus;
                        basketCommandInfo.StockType = info.StockType;

                        // A position only matches when the security and all three account keys
                        // (exchange group, asset account, product) match the current command.
                        StockPositionInfoModel posiInfo = stockPositionInfos.FirstOrDefault(p => p.StockCodeNo == basketCommandInfo.StockCodeNo&&
                            p.Exch_group_No == BasketCommand.AccountInfo.Exch_group_No &&
                            p.AssetAccoNo == BasketCommand.AccountInfo.AssetAccoNo &&
                            p.Product_No == BasketCommand.AccountInfo.Product_No );
                        if (posiInfo != null)
                        {
                            basketCommandInfo.posi_qty = (long)posiInfo.Current_qty;
                            basketCommandInfo.trade_avail_qty = (long)posiInfo.Order_available_qty;
                            basketCommandInfo.posi_market_value = (decimal)posiInfo.Holding_amt;
                            basketCommandInfo.per_secu_posi_ratio = (decimal)posiInfo.Hold_nav_ratio;
                        }
                        // A zero price makes GetHangQing treat the row as having no quote yet and
                        // subscribe it.
                        basketCommandInfo.last_price = 0;
                    }
                    #endregion

                    basketCommandInfo.compos_qty = (decimal)tmp.compos_qty;
                    basketCommandInfo.compos_ratio = (decimal)tmp.compos_ratio;
                    // Every row starts with the command-level direction; Func_Compute may later
                    // change it to 0, or to 1 or 2 when the direction is 3.
                    basketCommandInfo.order_dir = basketCommand.Order_Dir;
                    basketCommandInfo.order_qty = 0;
                    basketCommandInfo.posi_qty_after_changed = 0;
                    basketCommandInfo.changed_per_secu_posi_ratio = 0;
                    basketCommandInfo.posi_market_value_after_changed = 0;

                    // With the kick option on, rows marked suspended in the static code info start
                    // unselected; otherwise every row starts selected.
                    if (KickUpDownStatus)
                    {
                        //如果停牌类型不等于2(停牌)
                        if (basketCommandInfo.StopStatus != "2")
                        {
                            basketCommandInfo.IsSelected = true;
                        }
                        else
                        {
                            basketCommandInfo.IsSelected = false;
                        }
                    }
                    else
                    {
                        basketCommandInfo.IsSelected = true;
                    }

                    // Each row is added on the Dispatcher; a selected row goes into both
                    // collections as the same object.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BasketComposModelInfos.Add(basketCommandInfo);
                        if (basketCommandInfo.IsSelected)
                        {
                            SelectedItems.Add(basketCommandInfo);
                        }
                    }));
                }
                // Queued on the Dispatcher after the adds, so it walks BasketComposModelInfos on
                // the UI thread once all queued adds have run.
                Dispatcher.BeginInvoke(new Action(GetHangQing));
            }
            else
            {
                // Failure shows the server error text and code; the collections stay as cleared by
                // GetComposInfos.
                Dispatcher.Invoke(() =>
                {
                    this.Alert(req.ErrorInfo + "\n\r 错误代码:" + req.ErrorCode);
                });
            }
        }
        /// <summary>
        /// 重新请行情
        /// </summary>
        ICommand _reHQ;
        /// <summary>
        /// Exposes GetHangQing as a bindable command so the user can request quotes again for rows
        /// still missing prices.
        /// </summary>
        public ICommand reHQ
        {
            get
            {
                if (_reHQ == null)
                {
                    // Created once on first access and reused afterwards.
                    _reHQ = new Microsoft.Practices.Prism.Commands.DelegateCommand(GetHangQing);
                }
                return _reHQ;
            }
        }
        /// <summary>
        /// 获取现价行情
        /// </summary>
        private void GetHangQing()
        {
            // Only rows whose last price or previous close is below 0.00001 are subscribed, so
            // rows that already have prices do not subscribe again.
            foreach (BasketComposModel item in this.BasketComposModelInfos)
            {
                if ((double)item.last_price < 0.00001 || (double)item.pre_close_price < 0.00001)
                { 
                    QuotationDataCenter.Instance.ResetSubQuotation(item.StockCodeNo, item.Exchange_no, item.StockCode, this);
                }
            }
        }
        /// <summary>
        /// 委托篮子行情
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Quotes are matched to a row by exchange number and code; if no row matches, only the
            // focused-row check below runs.
            BasketComposModel item = BasketComposModelInfos.Where(p => p.Exchange_no == obj.ExchangeNo &&
                p.StockCode == obj.Code).FirstOrDefault();

            /// 更新价格
            if (item != null)
            {
                // Prices and status are only filled while last_price is still zero, so the first
                // quote for a row fixes them and later quotes leave them unchanged.
                if ((double)item.last_price < 0.00001)
                {
                    // Raw prices are scaled by PriceUnit; NewPrice 12340 with PriceUnit 1000 gives
                    // 12.34.
                    item.last_price = ((decimal)obj.stockData.NewPrice / obj.stockData.PriceUnit);
                    // StopFlag 1 marks the row suspended ("2"), which KickUpDown later removes
                    // from the selection.
                    if (obj.stockData.StopFlag == 1)
                    {
                        item.StopStatus = "2";
                    }
                    else
                    {
                        item.StopStatus = "1";
                        //如果现价小于等于跌停价 并且，买一量为0 则是跌停
                        if (obj.stockData.NewPrice <= obj.stockData.DownPrice && obj.stockData.BuyCount1 == 0 && obj.stockData.NewPrice != 0)
                        {
                            // Limit down ("4") needs a nonzero price at or below DownPrice with an
                            // empty first bid.
                            item.LimitUpDownStatus = "4";
                        }
                        else if (obj.stockData.NewPrice >= obj.stockData.UpPrice && obj.stockData.SellCount1 == 0)
                        {
                            // Limit up ("3") needs a price at or above UpPrice with an empty first
                            // ask; every other case is "1".
                            item.LimitUpDownStatus = "3";
                        }
                        else
                        {
                            item.LimitUpDownStatus = "1";
                        }
                    }
                }
                // The previous close is filled independently of last_price, so a later quote can
                // still supply it.
                if ((double)item.pre_close_price < 0.00001)
                {
                    item.pre_close_price = ((decimal)obj.stockData.PrevClose / obj.stockData.PriceUnit);
                }
            }

            // A quote for the focused row also rebuilds RealTimeData, which republishes this view
            // model.
            if (BasketComposModelInfo != null)
            {
                if (obj.ExchangeNo == BasketComposModelInfo.Exchange_no && obj.Code == BasketComposModelInfo.StockCode)
                {
                    // Built from this row's code number and name together with the quote's stock
                    // data.
                    RealTimeData = new StockRealTime(this.BasketComposModelInfo.StockCodeNo, this.BasketComposModelInfo.StockName, obj.stockData, null, 0, null);
                }
            }
        }
        #endregion



        #region 通过指令篮子计算

        /// <summary>
        /// 最终确认时的试算
        /// </summary>
        private void Func_Compute()
        {
            // Prunes the selection by the kick option before computing, so excluded rows get no
            // quantity.
            KickUpDown(KickUpDownStatus);
            // show_type unset or 0 gives a factor of 1, anything else gives -1; the factor
            // multiplies sell-side order values.
            int prize = ConfigCenter.Instance.GetConfigInt(ConfigType._Inte_BasetOperating, "show_type", 0) == 0 ? 1 : -1;
            // buy_price_type 0 prices rows at the previous close; any other value uses the last
            // price.
            int buypriceType = ConfigCenter.Instance.GetConfigInt(ConfigType._Inte_BasetOperating, "buy_price_type", 0);
            /// 循环清0
            foreach (BasketComposModel item in BasketComposModelInfos)
            {
                // Rows are matched through BasketComposModelComparer; unmatched rows get direction
                // 0 and are treated as not selected.
                if (SelectedItems.Contains<BasketComposModel>(item, new BasketComposModelComparer()))
                {
                    item.IsSelected = true;
                    item.order_dir = basketCommand.Order_Dir;
                }
                else
                {
                    item.IsSelected = false;
                    item.order_dir = 0;
                }
                // The chosen price feeds every value computed below, including the totals at the
                // end of the method.
                if(buypriceType == 0) // 0 昨收价 1 现价
                    item.price = item.pre_close_price;
                else
                    item.price = item.last_price;

                // Current position value is recomputed at the chosen price so it is consistent
                // with the after-change values.
                item.posi_market_value = (decimal)(item.posi_qty) * item.price;
                item.order_qty = 0;
                item.posi_qty_after_changed = (decimal)item.posi_qty;
                // order_qty was just set to 0, so this sets the after-change value equal to the
                // current value until a branch below changes it.
                item.posi_market_value_after_changed = item.posi_market_value + (item.order_qty * item.price * prize);
            }
            // Sum of composition ratios over the selection; ratios are shares of this sum, so with
            // ratios 0.3 and 0.2 each row gets 60% and 40%.
            decimal SplitValue = SelectedItems.Sum(p=>p.compos_ratio);
           
            /// 循环计算
            if (BasketCommand.QtyTypeInfo.Qty_type == 1) //按固定份数
            {
                // Fixed-share mode: quantity equals composition quantity times Volume, for example
                // 200 times 3 gives 600.
                foreach (BasketComposModel item in this.SelectedItems)
                {
                    if (item.order_dir == 1)
                    {
                        item.order_qty = item.compos_qty * (decimal)BasketCommand.Volume.Value;
                        item.order_value = item.order_qty * item.price;
                        item.posi_qty_after_changed = (decimal)item.posi_qty + item.order_qty;
                    }
                    else if (item.order_dir == 2)
                    {
                        item.order_qty = item.compos_qty * (decimal)BasketCommand.Volume.Value;
                        // A sell is capped at the tradable quantity, so with 500 available a
                        // computed 600 becomes 500.
                        if ((decimal)(item.trade_avail_qty) - item.order_qty <= 0)
                        {
                            item.order_qty = (decimal)item.trade_avail_qty;
                        }
                        // The value is multiplied by the show_type factor, so its sign depends on
                        // that setting.
                        item.order_value = item.order_qty * item.price * prize; //现阶段保证这样的处理,卖出时，金额为负
                        item.posi_qty_after_changed = item.posi_qty - item.order_qty;
                    }
                    // Shared by both directions; a row with another direction keeps the
                    // after-change quantity set in the reset loop.
                    item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;

                    item.changed_per_secu_posi_ratio = 0;

                }
            }
            else
            {
                // Target amount for the whole selection, distributed by composition ratio below.
                decimal actuallyvalue = 0;
                // Modes 2 and 3 share the allocation loop and only differ in how the target amount
                // is derived.
                if (BasketCommand.QtyTypeInfo.Qty_type == 2 || BasketCommand.QtyTypeInfo.Qty_type == 3) //按比例，按金额
                {
                    if (BasketCommand.QtyTypeInfo.Qty_type == 2) //按净值比例
                    {
                        // Ratio of NAV: Volume 10 with NAV 1,000,000 gives 100,000; a null Volume
                        // makes .Value throw.
                        actuallyvalue = (decimal)(BasketCommand.Volume * BasketCommand.AccountInfo.NAV / 100).Value;
                    }
                    else
                    {
                        // Amount mode takes Volume directly as the target amount.
                        actuallyvalue = (decimal)(BasketCommand.Volume.Value);
                    }
                    // These running totals let each buy row share out only what earlier rows left
                    // over, so rounding on one row is absorbed by the rows after it.
                    decimal accumulatedOrderValue = 0;//已经委托的金额
                    decimal accumulatedComposRation = 0;//已经委托的比例
                    int selectedItemsCount = 0;
                    // Rows are processed in SelectedItems order, so that order decides which row
                    // absorbs leftovers and the final trim.
                    foreach (BasketComposModel item in this.SelectedItems)
                    {
                        //最后还是不可以让最初有计算数据产生，只能复制。
                        if (item.price == 0 && item.pre_close_price != 0)
                        {
                            // A row without its chosen price falls back to the previous close when
                            // one exists.
                            item.price = item.pre_close_price;
                        }
                        else if (item.price == 0 && item.pre_close_price == 0) 
                        {
                            // code counts hits of a row with no price at all: the first hit shows
                            // an alert and stops; the next resets code to 0 and stops without an
                            // alert, so alerts alternate across calls.
                            code++;
                            if (code == 1)
                            {
                                Alert(item.StockCode + item.StockName + "买卖价格不能为零!\n请刷新行情!");
                                return;
                            }else
                            {
                                code = 0; return;
                            }
                        }
                        // Buys take their ratio share of what remains of the target, rounded to
                        // lots of 100.
                        if (item.order_dir == 1)
                        {
                            selectedItemsCount++;
                            // With 100,000 targeted, 50,594 already used and ratios 1.0 in total
                            // with 0.5 used, this row splits 49,406 over 0.5.
                            decimal tempActuallyvalue = actuallyvalue - accumulatedOrderValue;
                            decimal tempSplitValue = SplitValue - accumulatedComposRation;
                            if ((item.price != 0) && (tempSplitValue != 0))
                            {
                                // Math.Round on decimal rounds halves to even: 50,000 at 12.34 is
                                // 40.52 lots, giving 4100 shares, and an exact 40.5 lots would
                                // give 40.
                                item.order_qty = Math.Round(tempActuallyvalue * item.compos_ratio / tempSplitValue / item.price / 100) * 100;

                            }
                            item.order_value = item.order_qty * item.price;
                            item.posi_qty_after_changed = (decimal)item.posi_qty + item.order_qty;
                            item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                            accumulatedOrderValue += item.order_value;
                            accumulatedComposRation += item.compos_ratio;
                            // selectedItemsCount only counts direction 1 and 3 rows, so this trim
                            // only fires when the last such row is also the last selected row.
                            if (selectedItemsCount == SelectedItems.Count && accumulatedOrderValue > actuallyvalue)
                            {
                                // Removes one lot when the total overshoots: 2500 shares at 20
                                // raising the total to 100,594 against 100,000 becomes 2400
                                // shares.
                                item.order_qty = item.order_qty - 100;
                                item.order_value = item.order_qty * item.price;
                                item.posi_qty_after_changed = (decimal)item.posi_qty + item.order_qty;
                                item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                            }
                        }
                        else if (item.order_dir == 2)
                        {
                            // Sells use the full target and ratio sum without running totals, and
                            // their values do not enter accumulatedOrderValue.
                            if ((item.price != 0) && (SplitValue != 0))
                            {
                                // The same lot rounding as buys: 30,000 at 15 gives 20 lots, or
                                // 2000 shares.
                                item.order_qty = Math.Round(actuallyvalue * item.compos_ratio / SplitValue / item.price / 100) * 100;
                            }
                            // Capped at the tradable quantity, as in fixed-share mode.
                            if ((decimal)(item.trade_avail_qty) - item.order_qty < 0)
                            {
                                item.order_qty = (decimal)item.trade_avail_qty;
                            }
                            item.order_value = item.order_qty * item.price * prize;
                            item.posi_qty_after_changed = (decimal)item.posi_qty - item.order_qty;
                            item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                        }
                        else if (item.order_dir == 3) //买或卖
                        {
                            // Direction 3 first computes a target holding for the row, then trades
                            // the difference from the current position.
                            selectedItemsCount++;
                            decimal tempActuallyvalue = actuallyvalue - accumulatedOrderValue;
                            decimal tempSplitValue = SplitValue - accumulatedComposRation;
                            if ((item.price != 0) && (tempSplitValue != 0))
                            {

                                // This quantity is a target holding, not an order; the branches
                                // below turn it into a buy or a sell.
                                item.order_qty = Math.Round(tempActuallyvalue * item.compos_ratio / tempSplitValue / item.price / 100) * 100;

                            }
                            //如果持仓数量小于委托数量
                            if ((decimal)item.posi_qty < item.order_qty)
                            {

                                // Holding 1000 against a target of 1500 becomes a buy of 500.
                                item.order_dir = 1;
                                item.order_qty = item.order_qty - (decimal)item.posi_qty;
                                item.order_value = item.order_qty * item.price ;
                                item.posi_qty_after_changed = (decimal)item.posi_qty + item.order_qty;
                                item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                            }
                            else if ((decimal)item.posi_qty > item.order_qty)
                            {
                                // Holding 2000 against a target of 1500 becomes a sell of 500,
                                // capped by the tradable quantity.
                                item.order_dir = 2;
                                item.order_qty = (decimal)item.posi_qty - item.order_qty;
                                // Tradable quantity can be lower than the position, so the sell
                                // may leave the row above its target.
                                if (item.order_qty > (decimal)item.trade_avail_qty)
                                {
                                    item.order_qty = (decimal)item.trade_avail_qty;
                                }
                                item.order_value = item.order_qty * item.price * prize;
                                item.posi_qty_after_changed = (decimal)item.posi_qty - item.order_qty;
                                item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                            }
                            else
                            {
                                // Position already at target: no order, and the direction stays 1.
                                item.order_dir = 1;
                                item.order_qty = 0;
                                item.order_value = 0;
                                item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                            }
                            // This branch accumulates the post-trade holding value, not the order
                            // value as buys do.
                            accumulatedOrderValue += item.posi_market_value_after_changed;
                            accumulatedComposRation += item.compos_ratio;
                            // The last-row trim goes against the direction: one lot less on a buy,
                            // or one lot more on a sell, capped by the tradable quantity.
                            if (selectedItemsCount == SelectedItems.Count && accumulatedOrderValue > actuallyvalue)//最后一个且超出时调整
                            {
                                if (item.order_dir == 1)
                                {
                                    item.order_dir = 1;
                                    item.order_qty = item.order_qty - 100;
                                    item.order_value = item.order_qty * item.price;
                                    item.posi_qty_after_changed = (decimal)item.posi_qty + item.order_qty;
                                    item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                                }
                                else
                                {
                                    item.order_dir = 2;
                                    item.order_qty = item.order_qty + 100;
                                    if (item.order_qty > (decimal)item.trade_avail_qty)
                                    {
                                        item.order_qty = (decimal)item.trade_avail_qty;
                                    }
                                    item.order_value = item.order_qty * item.price * prize;
                                    item.posi_qty_after_changed = (decimal)item.posi_qty - item.order_qty;
                                    item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                                }
                            }
                        }
                    } 
                }
                else if (BasketCommand.QtyTypeInfo.Qty_type == 4) //按金额比例
                {
                    // Mode 4 only handles rows whose direction equals the command direction; with
                    // command direction 3 it computes nothing.
                    if (basketCommand.Order_Dir == 1) //买入
                    {
                        // Buys use a percentage of available funds: 200,000 with Volume 50 gives
                        // 100,000.
                        actuallyvalue = (decimal)(BasketCommand.AccountInfo.Available * (double)BasketCommand.Volume / 100);
                        foreach (BasketComposModel item in this.SelectedItems)
                        {
                            if (item.order_dir == 1) //买入
                            {
                                if (item.price == 0 && item.pre_close_price != 0)
                                {
                                    item.price = item.pre_close_price;
                                }

                                // Stops the whole computation at the first buy row still without a
                                // price, leaving later rows unset.
                                if (item.price == 0)
                                {
                                    Alert(item.StockCode + item.StockName + "买卖价格不能为零!"); return;
                                }

                                if ((item.price != 0) && (SplitValue != 0))
                                {

                                    // Unlike modes 2 and 3, every buy row here uses the full
                                    // amount and the total ratio, with no running totals and no
                                    // final trim.
                                    item.order_qty = Math.Round(actuallyvalue * item.compos_ratio / SplitValue / item.price / 100) * 100;

                                }
                                item.posi_qty_after_changed = (decimal)item.posi_qty + item.order_qty;
                                item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                                item.order_value = item.order_qty * item.price;

                            }
                        }
                    }
                    else if (basketCommand.Order_Dir == 2) //卖出
                    {
                        foreach (BasketComposModel item in this.SelectedItems)
                        {
                            if (item.order_dir == 2) //卖出
                            {
                                // Sells take Volume percent of the tradable quantity in lots:
                                // 12,345 at 30% is 37.03 lots, giving 3700.
                                item.order_qty = (Math.Round((decimal)item.trade_avail_qty * (decimal)BasketCommand.Volume.Value / 100 / 100) * 100);

                                // Guards against a Volume above 100 selling more than is tradable.
                                if (item.order_qty > (decimal)item.trade_avail_qty)
                                {
                                    item.order_qty = (decimal)item.trade_avail_qty;
                                }
                                item.posi_qty_after_changed = (decimal)item.posi_qty - item.order_qty;
                                item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                                item.order_value = item.order_qty * item.price * prize;
                            }
                        }
                    }

                }
            }

            // Totals are taken over all rows, including unselected ones, whose after-change value
            // equals their current value.
            PositionValue = 0;
            PositionValue_after_changed = 0;
            foreach (BasketComposModel item in BasketComposModelInfos)
            {
                // Current total uses quantity times the chosen price, which matches
                // posi_market_value as set in the reset loop.
                PositionValue += (decimal)item.posi_qty * item.price;
                PositionValue_after_changed += item.posi_market_value_after_changed;
            }

            foreach (BasketComposModel item in BasketComposModelInfos)// 所有证券
            {
                // Weight of each row in the total before and after the orders, with a zero total
                // giving a weight of 0 instead of dividing by zero; 30,000 out of 120,000 gives
                // 0.25.
                if (PositionValue != 0)
                {
                    item.per_secu_posi_ratio = item.posi_market_value / PositionValue;
                }
                else
                {
                    item.per_secu_posi_ratio = 0;
                }
                if (PositionValue_after_changed != 0)
                {
                    item.changed_per_secu_posi_ratio = item.posi_market_value_after_changed / PositionValue_after_changed;
                }
                else
                {
                    item.changed_per_secu_posi_ratio = 0;
                }
            }

            // Adding and removing a blank row raises two collection change notifications, so bound
            // views re-read rows whose properties were edited in place.
            BasketComposModel empty = new BasketComposModel();
            /// 计算后刷新视图
            this.BasketComposModelInfos.Add(empty);
            this.BasketComposModelInfos.Remove(empty);
            // The command amount is the sum of selected order values, including any sign the
            // show_type factor gave to sells, and it feeds the confirmation dialog.
            BasketCommand.CommandAmount = (double)SelectedItems.Sum(model => model.order_value);

        }

        #endregion

        #region 行情相关

        /// <summary>
        /// Snapshot of the focused row's quote, set from OnQuotationRecevied.
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                SetProperty(ref _realTimeData, value, "RealTimeData");

                // Each assignment publishes this view model, even when the value is the same, so
                // subscribers can read the new snapshot.
                EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SingleAccountTemplateBasketCommandInfoViewMode>>().Publish(this);
            }
        }
        #endregion

        #region 私有变量
        /// <summary>
        /// Starts empty, so the first non-blank basket name always differs and triggers a load.
        /// </summary>
        string basket_NAME = "";
        List<BasketComposModel> basketComposList = new List<BasketComposModel>();
        List<BasketComposModel> selectedBasketComposList = new List<BasketComposModel>();
        /// <summary>
        /// Backing field of KickUpDownStatus; its starting value true turns exclusion on.
        /// </summary>
        bool kickStopStatus = true;
        List<ComposStockModel> serverBasketComposStockInfos = new List<ComposStockModel>();
        /// <summary>
        /// Backing fields for the bound properties above; the collections are shared with the view
        /// through those properties.
        /// </summary>
        private ObservableCollection<BasketComposModel> basketComposModelInfos;
        private BasketComposModel basketComposModelInfo;
        private ObservableCollection<BasketComposModel> selectedItems;
        private decimal positionValue;
        private decimal positionvalue_after_changed;

        #endregion
        /// <summary>
        /// 简要行情中需要的快照
        /// </summary>
        private StockRealTime _realTimeData;
        /// <summary>
        /// 买卖价格为零错误码
        /// </summary>
        private int code;


        #endregion

    }
}

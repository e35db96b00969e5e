/*
 * Turns the multi-account futures order form into broker orders and sends them. DoOK checks the
 * input, prices the order with a tick shift, and splits each selected account's quantity into
 * pieces no larger than the contract maximum. It can show a confirmation dialog, then shuffles the
 * pieces and hands them to SendOrderInfo, directly or through a feedback dialog. A background task
 * sends each piece synchronously. Instance_OnReceviedCallBack counts successes and failures in
 * shared counters, and DoAfterOrder resets the form once every piece is counted. The rest covers
 * grid commands, profit updates from positions, teardown and the account group list.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Events;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System.Windows.Input;
using System.Windows;
using WELVAVEX.Client.Commom.Interface;
using System.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs.Arguments;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Model;
using Telerik.Windows.Controls;
using Telerik.Windows;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.Util.Converters;
using TradeCode = WELVAVEX.Client.DataCenter.TradeCode;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Builds every order piece from the form state, confirms with the user as configured, and
        /// sends the pieces; any failed check or cancelled prompt returns before anything is sent.
        /// </summary>
        private void DoOK(object obj)
        {
            //必填项判断
            if (ValidateControl())
            {
                // ValidateControl returning true means a required field is missing, so the order
                // stops here.
                return;
            }
            #region 下单数量验证
            // At least one ticked account must carry a positive quantity; otherwise the user is
            // alerted and nothing is built.
            if (Accounts.Where(p => p.IsSelect && p.OrderQty > 0).Count() <= 0)
            {
                Alert("下单数量为0！");
                return;
            }
            #endregion
            bool isselectOpen = false;
            if (IsSelectBuyOpen || IsSelectSellOpen)
            {
                isselectOpen = true;
            }
            long totalOrderQty = 0;
            // orderConfirmInfos is shared with the confirmation dialog and the shuffle below, so
            // it must be emptied before this run's pieces are added.
            orderConfirmInfos.Clear();
            #region 定义下单信息
            int sendId = 0;
            int batchno = 0;
            var oper = OperatorManager.Instance.GetOperatorInfo();
            if (oper != null)
            {
                // All pieces from this click share one batch number, and a zero batch number from
                // the operator is treated as a failed request. If no operator info is returned,
                // the batch number stays 0 and the order goes on.
                batchno = oper.GetOrderBatchNo();
                if (batchno == 0)
                {
                    Alert("调用获取批号接口失败");
                    return;
                }
            }
            double totalAmt = 0;
            var tempBatchNo = batchno;

            // The base price is shifted by ShiftValue ticks, upward for the three buy choices and
            // downward otherwise. For example, Price 3500, ShiftValue 2 and StepPrice 0.5 give
            // 3501 for a buy and 3499 for a sell. The cast to long drops any fractional part of
            // ShiftValue.
            double amt = (double)Price;

            if (IsSelectBuyClose || IsSelectBuyOpen || IsSelectBuyCloseToday)
            {
                amt = amt + (long)ShiftValue * SelectedContractCode.StepPrice;
            }
            else
            {
                amt = amt - (long)ShiftValue * SelectedContractCode.StepPrice;
            }

            bool IsConfirmed = false;
            // Only ticked accounts with a nonzero quantity get pieces; sendId keeps counting
            // across accounts, so every piece in this run gets a distinct id.
            foreach (var item in Accounts.Where(p => p.IsSelect&&Math.Abs(p.OrderQty.Value)>0))
            {
                if (item.IsSelect)
                {
                    int orderdir = 0;
                    int contrcdir = 0;
                    double itemAmt = amt;
                    if (IsSelectLongAimRatio || IsSelectShortAimRatio)
                    {
                        var tuple = CalcDir(item.order_dir);
                        orderdir = tuple.Item1;
                        contrcdir = tuple.Item2;
                        if (item.order_dir == "110" || item.order_dir == "120")
                        {
                            itemAmt = (double)Price + (long)ShiftValue * SelectedContractCode.StepPrice;
                        }
                        else
                        {
                            itemAmt = (double)Price - (long)ShiftValue * SelectedContractCode.StepPrice;
                        }
                    }
                    else
                    {
                        // In every other mode all accounts share the direction fields chosen on
                        // the form.
                        orderdir = this.orderdir;
                        contrcdir = this.contrcdir;
                    }

                    // For contracts flagged for close-today warnings, the code looks up this
                    // account's position in the contract on the same exchange and hedge type. The
                    // side it looks for is short when closing by selling and long otherwise.
                    if (SelectedContractCode.IsTipsCloseToday)
                    {
                        var posi = ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)PosiDC.Ins.FutuPosi).AllData().Where(p => p.codeNo == SelectedContractCode.CodeNo &&
                               p.Account.ExchGroup.No == item.AccountInfo.Exch_group_No &&
                               p.Account.Product.No == item.AccountInfo.Product_No &&
                               p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo &&
                               p.ExchNo == SelectedContractCode.ExchangeNo && //市场一致
                               ((IsSelectSellClose || IsSelectSellCloseToday) ? (short)LngShortType.SHORT : (short)LngShortType.LONG) == p.LngshtType &&
                              SelectInvestmentType.Qty_type == p.HedgeType).FirstOrDefault();
                        // The warning only applies when a position is found and the form-level
                        // open/close flag is not 1. It fires when the expression below, which
                        // starts from StrikeReleasQty and subtracts the today and earlier captured
                        // quantities, is still positive.
                        if (posi != null && this.contrcdir != 1)
                        {
                            if (posi.StrikeReleasQty - posi.TodayStrikeCaptQty - posi.TodayTradeCaptQty - posi.StrikeCaptQty - posi.TradeCaptQty > 0)
                            {
                                // The user is asked only once per click. An explicit No abandons
                                // the whole order, even for accounts already processed. A null
                                // result counts as continuing, and later matching accounts are
                                // only logged.
                                if (!IsConfirmed)
                                {
                                    var result = Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？", CreateMessageBoxEventArg.DefaultButtonFocus.Cancel);
                                    if (result != null && result == false)
                                    {
                                        LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + item.AccountInfo.ToString() + "_" + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);
                                        return;
                                    }
                                    else
                                    {
                                        IsConfirmed = true;
                                    }
                                }
                                else
                                {
                                    LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + item.AccountInfo.ToString() + "_" + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);
                                }

                            }
                        }
                    }

                    var currworkFlow = DataToNoMap.Instance.GetProductWorkFlowByNo(item.AccountInfo.Product_No);

                    tempBatchNo = batchno;

                    // The account quantity is split into pieces no larger than the contract's
                    // MaxQty, and each pass of the loop below emits one piece.
                    var maxQty = (int)SelectedContractCode.MaxQty;
                    var acctotal = item.OrderQty.Value;

                    do
                    {
                        // Str_Temp carries this id and later lets a send reply be matched back to
                        // its row.
                        sendId++;
                        OrderInfoRsp order = new OrderInfoRsp();

                        order.SendID = sendId;
                        order.Product_No = item.AccountInfo.Product_No;
                        order.Exch_group_No = item.AccountInfo.Exch_group_No;
                        order.Asset_account_No = item.AccountInfo.AssetAccoNo;

                        order.Exchange_no = SelectedContractCode.ExchangeNo;

                        // The shareholder account is the account's trade code for the contract's
                        // exchange; if there is none, StockAccount stays unset.
                        TradeCode tradeCode = item.AccountInfo.TradeCodes.FirstOrDefault(p => p.Exchange_no == SelectedContractCode.ExchangeNo);

                        if (tradeCode != null)
                        {
                            order.StockAccount =tradeCode.StockAccount;
                        }

                        order.ContrcDir = contrcdir;
                        order.Precision = SelectedContractCode.Precision;
                        order.HedgeType = SelectInvestmentType.Qty_type;
                        order.StockCode = SelectedContractCode.Code;

                        order.Direction = orderdir;
                        order.Batch_no = tempBatchNo;
                        if (acctotal == 0)
                        {
                            order.VolumeTotalOriginal = 0;
                        }
                        else
                        {
                            // The remainder goes out first, then full lots. With quantity 25 and
                            // MaxQty 10 this gives pieces of 5, 10 and 10: 25 leaves 20, then 10,
                            // then 0. With 7 it gives one piece of 7, because 0 fails the loop
                            // test.
                            order.VolumeTotalOriginal = acctotal % maxQty == 0 ? maxQty : acctotal % maxQty;
                        }
                        order.LimitPrice = itemAmt;
                        // The amount is price × quantity × contract unit × the account's margin
                        // ratio. For example, 3501 × 5 × 10 × 0.1 = 17505. The totals below feed
                        // the confirmation dialog.
                        order.Execution_amt = order.LimitPrice * order.VolumeTotalOriginal * SelectedContractCode.MinUnit*item.MarginRatio;

                        order.Product_Name = item.AccountInfo.Product_Name;
                        order.Exch_Group_Name = item.AccountInfo.ExchGroupName;

                        order.StockName = SelectedContractCode.Name;
                        order.OperatorID = item.AccountInfo.OperatorID;
                        order.OrderMsg = "下单中。。。";
                        order.Str_Temp = sendId.ToString();

                        totalOrderQty += order.VolumeTotalOriginal;
                        totalAmt += order.Execution_amt;

                        orderConfirmInfos.Add(order);

                        string msgTemplete = string.Format("13期货多账户订单,账户:{0},净值:{1},持仓数量:{2},市场编号:{3},股东账户:{4},开平方向:{5},精度:{6},套保标志:{7},证券代码:{8},方向:{9},订单批号:{10},数量:{11},订单价格:{12},订单金额:{13}。",
                                       item.AccountInfo.ToString(), item.AccountInfo.NAV, item.StockPositionInfo == null ? 0 : item.StockPositionInfo.OrderAvailableQty,
                        order.Exchange_no, order.StockAccount, order.ContrcDir, order.Precision, order.HedgeType, order.StockCode, order.Direction,
                        order.Batch_no, order.VolumeTotalOriginal, order.LimitPrice, order.Execution_amt);

                        LogHelper.Logger.Debug(msgTemplete);

                        acctotal -= order.VolumeTotalOriginal;
                    }
                    while (acctotal >= maxQty);
                }
            }
            #endregion

            #region 是否确认下单界面
            // Reached only if every selected account was skipped while building pieces; the alert
            // runs through the dispatcher.
            if (orderConfirmInfos.Count == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    Alert("没有可下单的账户！");
                });

                return;
            }

            // The "befor_confirm" setting defaults to true. The dialog shows the summed quantity
            // and amount of all pieces, and anything other than an explicit OK stops here.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                OrderConfirmViewModel orderConfirmInfoViewModel = new OrderConfirmViewModel(false);
                orderConfirmInfoViewModel.CodeContent = "合约代码";
                orderConfirmInfoViewModel.CodeNameContent = "合约名称";
                orderConfirmInfoViewModel.IsFutuShow = System.Windows.Visibility.Visible;
                orderConfirmInfoViewModel.IsStock = false;
                orderConfirmInfoViewModel.IsNeedShow = "2";
                orderConfirmInfoViewModel.HedgeType = SelectInvestmentType.Qty_type;
                // The dialog shows the form-level shifted price, even when aim-ratio accounts were
                // priced individually.
                orderConfirmInfoViewModel.OrderPrice = amt.ToString();
                orderConfirmInfoViewModel.StockCode = SelectedContractCode.Code;
                orderConfirmInfoViewModel.StockName = SelectedContractCode.Name;
                orderConfirmInfoViewModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.ExchangeNo.ToString());
                orderConfirmInfoViewModel.OrderQty = totalOrderQty;
                orderConfirmInfoViewModel.OrderAmt = totalAmt;
                orderConfirmInfoViewModel.CallType = ConfigType.RHFutu;

                orderConfirmInfoViewModel.ShowOrderInfoRsps(orderConfirmInfos, 0, 0);
                var result = ShowDialog<OrderConfirmView>(orderConfirmInfoViewModel, null);

                if (result == null || result == false)
                {
                    return;
                }
            }
            #endregion
            // The pieces are shuffled by inserting each one at a random index from 0 to the
            // current count, so the send order differs from the build order. The random generator
            // is seeded from the clock ticks.
            Random rd = new Random((Int32)DateTime.Now.Ticks);

            sendOrderInfos.Clear();
            //打乱顺序
            foreach (OrderInfoRsp order in orderConfirmInfos)
            {
                sendOrderInfos.Insert(rd.Next(sendOrderInfos.Count + 1), order);
            }

            // These counters are shared with the send thread and DoAfterOrder; they must be zeroed
            // before any piece is sent.
            TotalSendCount = 0;
            FailCount = 0;
            SuceessCount = 0;

            // With "after_confirm" (default true), the feedback dialog drives sending through
            // OnSendOrderInfo and receives each reply. The handler is detached once the modal
            // dialog closes. Otherwise the pieces are sent at once with no hint view model.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                NewStockOrderHintViewModel hintViewModel = new NewStockOrderHintViewModel(false);
                hintViewModel.IsStock = false;
                hintViewModel.OnSendOrderInfo += SendOrderInfo;
                hintViewModel.TitilText = "订单下达反馈";
                hintViewModel.ShowOrderInfoRsps(sendOrderInfos, SuceessCount, FailCount, hintViewModel);
                ShowDialog<NewStockOrderHintView>(hintViewModel, null);
                hintViewModel.OnSendOrderInfo -= SendOrderInfo;
                hintViewModel = null;
            }
            else
            {
                SendOrderInfo(sendOrderInfos);
            }

            // Optional clean-up after sending. Clearing the code is off by default, clearing the
            // price is off by default, and clearing the volume is on by default.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
            {
                CodeText = "";
                RealTimeData = null;
                SelectedContractCode = null;
            }
            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
            {
                Price = 0;
            }

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
            {
                Volume = 0;
            }

           Dispatcher.Invoke(() => { ControlFocusEvent(StockCodeBox); });
        }

        /// <summary>
        /// The list is copied first, so the background task walks a snapshot that the next DoOK
        /// clearing sendOrderInfos cannot change. The call returns before any order is sent.
        /// </summary>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            var threadCopyList = new List<OrderInfoRsp>();
            threadCopyList.AddRange(sendOrderInfos);

            Task.Run(()=>Do_thread_method(threadCopyList, HintViewModel));
        }
        /// <summary>
        /// Runs on a worker thread and sends the pieces one at a time, each with a synchronous
        /// call. TotalSendCount is raised before each send, so DoAfterOrder can tell when every
        /// reply has been counted.
        /// </summary>
        private void Do_thread_method(object obj, object HintViewModel)
        {
            var sendInfos = (List<OrderInfoRsp>)obj;
            if (sendInfos == null)
            {
                return;
            }

            foreach (var orderInfoRsp in sendInfos)
            {
                if (orderInfoRsp == null)
                    continue;
                TotalSendCount++;

                var oper = OperatorManager.Instance.GetOperatorInfo();
                // Each request is built from the operator's common fields, with the menu number
                // looked up from the request's function code.
                ReqFunctdfutuL_4_11DTO req = new ReqFunctdfutuL_4_11DTO(oper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "35";
                req.exch_group_no = orderInfoRsp.Exch_group_No;
                req.asset_acco_no = orderInfoRsp.Asset_account_No;
                req.exch_no = orderInfoRsp.Exchange_no;
                req.contrc_code = orderInfoRsp.StockCode;
                req.order_dir = orderInfoRsp.Direction;
                req.order_qty = orderInfoRsp.VolumeTotalOriginal;

                var pre = orderInfoRsp.Precision;
                // The price is rounded to the contract precision with Math.Round's default
                // midpoint-to-even rule. For example, 3501.05 at precision 1 can become 3501.0 or
                // 3501.1, depending on how the double is stored.
                req.order_price = Math.Round(orderInfoRsp.LimitPrice, pre);

                req.order_batch_no = orderInfoRsp.Batch_no;
                req.contrc_dir = orderInfoRsp.ContrcDir;
                req.hedge_type = orderInfoRsp.HedgeType;
                // For the two pair quantity types, the form's current hedge type replaces the one
                // stored on the piece.
                if (SelectInvestmentType.Qty_type == (short)QtyType.PAirQty || SelectInvestmentType.Qty_type == (short)QtyType.NPairQty)
                {
                    req.hedge_type = SelectInvestmentType.Qty_type;
                }

                //标记同一组下单的数量
                req.StrTag = orderInfoRsp.Str_Temp;
                req.HintViewModel = HintViewModel;
                string sErrInfo = "";
                LDFastMessageAdapter rsldFstAdapter = new LDFastMessageAdapter();

                // The thread blocks until this send returns, with a timeout argument of 5000. On
                // success the reply rows are parsed and the message buffer is freed. On failure
                // the result list stays empty and sErrInfo carries the reason.
                bool success = oper.TradeLogic.SyncSend(req, out sErrInfo, out rsldFstAdapter, 5000);

                List<FunctdfutuL_4_11Model> resultinfos = new List<FunctdfutuL_4_11Model>();

                if (success)
                {
                    resultinfos= TrdFutuTrd.GetFunctdfutuL_4_11Models(req, rsldFstAdapter);

                    rsldFstAdapter.FreeMsg();
                }

                Instance_OnReceviedCallBack(req, resultinfos, sErrInfo, success);
            }

            // Runs after the last piece; it only acts if the counters add up to the number sent.
            DoAfterOrder();

            return;
        }
        /// <summary>
        /// 接收下单数据返回的方法
        /// </summary>
        /// <param name="req">下单请求</param>
        /// <param name="resultinfo">返回的订单数据</param>
        /// <param name="errormsg">错误信息</param>
        /// <param name="result">操作是否成功</param>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, List<FunctdfutuL_4_11Model> resultinfo, string errormsg, bool result)
        {
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))//显示的情况下面
            {
                // When the dialog path is configured, results are forwarded only if a
                // NewStockOrderHintViewModel came with the request; otherwise only the counters
                // change.
                var hintView = req.HintViewModel as NewStockOrderHintViewModel;
                if (hintView != null)
                {
                    hintView.Instance_OnFutuReceviedCallBack(req, resultinfo, errormsg, result);
                }
            }
            else//不显示的情况下面
            {
                // The row is found by the sendId string copied into StrTag. It is updated
                // asynchronously on the UI thread, and only failures are also added to the message
                // log.
                Dispatcher.BeginInvoke(() =>
                {
                    var orderInfoRsp = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                    if (orderInfoRsp != null)
                    {
                        orderInfoRsp.ReturnFlag = req.IsSuccess && result;
                        orderInfoRsp.OrderMsg = req.ErrorMessage;
                        if (req.IsSuccess && result)
                        {
                            orderInfoRsp.OrderMsg = "订单下达成功";
                        }
                        else
                        {
                            orderInfoRsp.OrderMsg = errormsg;

                            MessageLogCenter.Instance.AddErrorMessage(errormsg);
                        }
                    }
                });
            }
            // A piece counts as successful only if both the request's own flag and the send result
            // are true. These counters are changed from the worker thread.
            if (req.IsSuccess && result)
            {
                SuceessCount++;
            }
            else
            {
                FailCount++;
            }
        }


        /// <summary>
        /// Once every sent piece has a result, the quantities of all accounts are reset on the UI
        /// thread. Quantities are recalculated if continuous auto-calculation is on, and the
        /// futures summary order data is refreshed.
        /// </summary>
        private void DoAfterOrder()
        {
            if (FailCount + SuceessCount == TotalSendCount)
            {
                
                Dispatcher.BeginInvoke(() => {
                    foreach (var account in Accounts)
                    {
                        account.OrderQty = 0;
                    }
                    if (st.ContiAutoCalc)
                    {
                        DoCalcQty(true);
                    }

                    SumOrderDC.Futu.Refresh();
                });
            }
        }

        #region 自定义列相关属性和方法
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(() => DoCustomColumn());
                }
                return customColumnsCommand;
            }
        }


        private void DoCustomColumn()
        {
            // Opens the column settings dialog for this grid under the key
            // FutuMultiOrderInputViewAcc.
            var viewModel = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("FutuMultiOrderInputViewAcc", gridView);
            ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(viewModel, null);
        }
        #endregion


        #region 表格导出相关命令和方法

        /// <summary>
        /// The command is created on first access and then reused; it exports the account grid.
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(() => ExportData());
                }
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            var exportHelper = new GridViewExportHelper();
            exportHelper.Export(this.gridView, this);
        }
        #endregion

        public void QueryAccountAndPositionInfo()
        {
            // Only refreshes the futures capital data; account rows pick up the change through the
            // data-change subscriptions released in UnInit.
            CapitalDC.Futu.Refresh();
        }

        /// <summary>
        /// Applies profit figures pushed by the position helper on this plugin's work dispatcher.
        /// Each figure is matched to an account row by asset account, exchange group and product,
        /// and figures with no matching row are ignored.
        /// </summary>
        private void FutuPositionHelper_PositionProfitUpdate(List<PositionAmtHelper> obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (PositionAmtHelper positionAmtHelper in obj)
                {
                    var account = Accounts.FirstOrDefault(
                       o =>
                           o.AccountInfo.AssetAccoNo == positionAmtHelper.AssetAccoNo
                           && o.AccountInfo.Exch_group_No == positionAmtHelper.Exch_group_No
                           && o.AccountInfo.Product_No == positionAmtHelper.Product_No);
                    if (account != null)
                    {
                        account.AccountInfo.PositionProfit = positionAmtHelper.PositionProfit;
                        account.AccountInfo.CloseProfit = positionAmtHelper.ClosePandl;
                        account.AccountInfo.OldCloseProfit = positionAmtHelper.OldClosePandl;
                        account.AccountInfo.FloatProfit = positionAmtHelper.FloatProfit;
                        account.FutuPositionInfo.PositionProfitByDate = positionAmtHelper.PositionProfit;
                        // Runs after all four profit fields are set, so the recomputed amounts use
                        // the new values.
                        account.AccountInfo.CalcFutuAmt();
                    }
                }
            });
        }

        /// <summary>
        /// Stops the amount timer and removes every quote, event and data-change subscription. It
        /// then saves settings before the base class tears down.
        /// </summary>
        public override void UnInit()
        {
            StopCalcFutuAmtTimer();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Unsubscribe(SortAccounts);

            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Unsubscribe(UpDateAccountGroups);

            EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuPositionEventArgs>>().Unsubscribe(CalcByDoubleClickPosiInfo);

            DataChangedHelper.Unsubscribe<AccountGroupData>(AccountGroupToken);

            DataChangedHelper.Unsubscribe<CapitalData>(CapitalToken);
            DataChangedHelper.Unsubscribe<FutuPosiData>(PosiToken);

            DataChangedHelper.Unsubscribe<ExchGroupData>(ExchGroupToken);
            DataChangedHelper.Unsubscribe<ProductData>(ProductToken);

            PositionHelper.FutuPositionHelper.PositionProfitUpdate -= FutuPositionHelper_PositionProfitUpdate;

            SaveSetConfig(); base.UnInit();
        }
        #region 账户组相关
        /// <summary>
        /// Adds only the virtual "all accounts" group, with operator and group id 0.
        /// </summary>
        private void qryAccoutGroupInfos()
        {            
            //添加虚拟账户组
            AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname="全部账户" });
        }

        private void initPageInfo()
        {
            // Rebuilds the group list sorted by index and selects the first group if none is
            // selected yet.
            AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));

            if (AccountGroupInfo == null)
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
            }

        }

        /// <summary>
        /// Adds the virtual all-accounts group and selects the group whose name was saved in the
        /// settings. If that group no longer exists, it falls back to the first group.
        /// </summary>
        private void setDefaultAccoutGrouo()
        {            
            //添加虚拟账户组
            AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号",Productname="全部账户" });

            //设置默认账户组
            AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
            //避免配置的账户组丢失
            if (AccountGroupInfo == null)
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
            }
        }

        #endregion
    }
}

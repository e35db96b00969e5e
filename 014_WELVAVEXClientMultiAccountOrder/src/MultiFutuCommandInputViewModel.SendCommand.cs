/*
 * Builds futures instructions for many accounts at once and sends them, one request per account.
 * DoOK, bound through OKCommand, checks the input and reserves batch numbers, then turns each
 * selected account with a nonzero quantity into a StockCommandInfoRsp and may show a confirmation
 * dialog. It shuffles the list and passes it to SendCommandInfo, either directly or through a
 * feedback dialog. Instance_OnReceviedCallBack counts the answers in the counters TotalSendCount,
 * SuceessCount and FailCount, which it shares with the send loop, and refreshes the accounts once
 * every request is answered. GetAssetMarginRatioAimSync fills each account's MarginRatio, which
 * DoOK uses in each instruction amount, and both methods decode direction strings with the same
 * 2×3 table.
 */
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Util.Converters;
using DictSubEntryConverter = WELVAVEX.Client.DataCenter.DictSubEntryConverter;
namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {

        #region aaa 
        /// <summary>
        /// Queries the margin ratio with blocking requests and writes it into every account that
        /// shares an asset account and order_dir. Passing a nonzero orderdir sends it unchanged
        /// with contrc_dir 2; passing 0 decodes each group's direction string instead.
        /// </summary>
        void GetAssetMarginRatioAimSync(int orderdir = 0)
        {
            // Without a contract, an account list and an investment type there is nothing to
            // query, so nothing happens.
            if (SelectedContractCode != null && Accounts != null && SelectInvestmentType != null)
            {
                // Accounts are grouped so that only one request is sent per pair of asset account
                // and direction string, not one per account.
                foreach (var item in Accounts.GroupBy(p => new { p.AccountInfo.AssetAccoNo, dir = p.order_dir }))
                {
                    // Groups whose direction string is "1" get no query and keep their current
                    // MarginRatio.
                    string dir = item.FirstOrDefault().order_dir;
                    if (dir == "1")
                        continue;
                    // If orderdir is 0 and the string is not in the table, real_direct stays 0 and
                    // type stays 2, and the request is still sent with those values.
                    int type =  2,real_direct = orderdir;
                    if (orderdir == 0)
                    {
                        // The row index plus one becomes order_dir and the column index plus one
                        // becomes contrc_dir; for example "220" gives order_dir 2 and contrc_dir
                        // 2, and "130" gives order_dir 1 and contrc_dir 3.
                        string[,] map = new string[2, 3] { { "110", "120", "130" }, { "210", "220", "230" } };
                        for (int i = 0; i < 2; i++)
                        {
                            bool flag = false;
                            for (int j = 0; j < 3; j++)
                            {
                                if (map[i, j] == dir)
                                {
                                    real_direct = i + 1;
                                    type = j + 1;
                                    flag = true;
                                    break;
                                }
                            }
                            if (flag)
                            {
                                break;
                            }
                        }
                    }
                    // A new request object is built for each group, so no request state carries
                    // over between groups.
                    var optInfo = OperatorManager.Instance.GetOperatorInfo();
                    ReqBaseDTO reqStockInfo = new ReqFuncpubL_18_303DTO(optInfo.CommonDTO);
                    // The menu number is looked up from the function code that the DTO constructor
                    // set, so the DTO must be created before this line.
                    reqStockInfo.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqStockInfo.CommonDTO.function_code);
                    var marginReq = reqStockInfo as ReqFuncpubL_18_303DTO;
                    marginReq.asset_acco_no = item.FirstOrDefault().AccountInfo.AssetAccoNo;//资产账户
                    marginReq.contrc_code_no = SelectedContractCode.Contrc_code_no;
                    marginReq.exch_no = SelectedContractCode.Exchange_no;
                    marginReq.contrc_type = SelectedContractCode.Contrc_type;
                    marginReq.contrc_dir = type;
                    marginReq.order_dir = real_direct;
                    marginReq.hedge_type = SelectInvestmentType.Qty_type;
                    // The direction string is stored as the request tag, so the request keeps a
                    // record of which group it came from.
                    reqStockInfo.StrTag = dir;
                    string errInfo = string.Empty;
                    LDsdkDefineEx.LDFastMessageAdapter unpacker = null;
                    // Blocks for up to 5000 ms. If the send fails, the error is logged and only
                    // this group is skipped; the other groups are still queried.
                    if (!optInfo.TradeLogic.SyncSend(reqStockInfo, ref errInfo, ref unpacker, 5000))
                    {
                        WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(errInfo, 0, 0,null,null);
                        continue;
                    }

                    if (reqStockInfo.IsSuccess)
                    {
                        // Only the first returned row is used. An empty result leaves these
                        // accounts' MarginRatio unchanged.
                        var ratios = FeeFutuClient.GetFuncpubL_18_303Models(reqStockInfo, unpacker);
                        if (ratios.Count > 0)
                        {
                            var ratio = ratios.FirstOrDefault();
                            // This filter uses the same two keys as the grouping, so it reaches
                            // exactly the accounts of the current group.
                            var list = Accounts.Where(
                            o =>
                            o.AccountInfo.AssetAccoNo == marginReq.asset_acco_no &&
                            o.order_dir == dir);
                            if (list != null)
                            {
                                foreach (var item2 in list)
                                {
                                    item2.MarginRatio = ratio.margin_ratio;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failure reported by the server only logs a message; the affected
                        // accounts keep their previous ratio.
                        WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + reqStockInfo.ErrorInfo, 0, 0, null, null);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 额外设置
        /// </summary>
        private void DoSetParam()
        {
            // After the settings dialog is accepted, the four settings are read back from
            // ConfigCenter into st, so the dialog is expected to have saved them there.
            FutuMultCommandParamDlgViewModel paramVM = new FutuMultCommandParamDlgViewModel();
            var result = ShowDialog<FutuMultCommandParamDlgView>(paramVM);
            if (result == true)
            {
                // The defaults (price types 0, IsAllSelected true, ContiIsAutoCalc false) apply
                // when a key is absent. InitBtnContent runs afterwards so the buttons show the new
                // price types.
                st.BuyPriceType = ConfigCenter.Instance.GetConfigInt(configtype, "buy_price_type", 0);
                st.SellPriceType = ConfigCenter.Instance.GetConfigInt(configtype, "sell_price_type", 0);
                st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
                st.ContiAutoCalc = ConfigCenter.Instance.GetConfigBool(configtype, "ContiIsAutoCalc", false);
                InitBtnContent();
            }
        }


        /// <summary>
        /// 验空控件
        /// </summary>
        /// <returns></returns>
        public bool ValidateControl()
        {

            // Returns true when the input is NOT usable, after alerting the user. Callers stop
            // when it returns true. The contract is checked before the account group, so only one
            // alert is shown.
            if (SelectedContractCode == null)
            {
                Alert("请先选择一个代码！");
                return true;
            }
            if (AccountGroupInfo == null)
            {
                Alert("请先选择账户组！");
                return true;
            }
            return false;
        }
        /// <summary>
        /// 核对方向
        /// </summary>
        Tuple<int, int> CalcDir(string dir)
        {
            int contrcdir = 0;
            int orderdir = 0;
            // Same decoding as in GetAssetMarginRatioAimSync: Item1 is the row index plus one and
            // Item2 the column index plus one. For example "210" gives (2, 1). A string not found
            // in the table gives (0, 0).
            string[,] map = new string[2, 3] { { "110", "120", "130" }, { "210", "220", "230" } };
            for (int i = 0; i < 2; i++)
            {
                bool flag = false;
                for (int j = 0; j < 3; j++)
                {
                    if (map[i, j] == dir)
                    {
                        contrcdir = i + 1;
                        orderdir = j + 1;
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    break;
                }
            }
            return new Tuple<int, int>(contrcdir, orderdir);
        }

        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }
        /// <summary>
        /// The sequence is: optional risk pre-calculation, validation, trader check, quantity
        /// check, batch numbers, building one instruction per account, optional confirmation,
        /// shuffling, sending, then clearing the input fields. Any alert or cancelled dialog
        /// returns before anything is sent.
        /// </summary>
        private void DoOK(object obj)
        {
            // When pre-calculation is configured and this call did not come from it, DoRiskCalc
            // replaces the whole send; fromrisk is set back to false only after confirmation,
            // further down.
            if (!fromrisk && ConfigCenter.Instance.GetConfigBool(ConfigType.FutuMultOrder, "befor_order_dorisk", false))
            {
                //先试算指令
                DoRiskCalc();
                return;
            }


            if (ValidateControl())
            {

                return;
            }
            // Without a chosen trader, a non-PB system always stops here. A PB system stops only
            // if some selected account with a nonzero quantity belongs to a product whose
            // workflow_type is not 4.
            if (ConfigDataCenter.IsCommandNeedTrader && OperatorInfo == null)
            {
                if (!ConfigDataCenter.IsPBSystem)
                {
                    Alert("请选择交易员！");
                    return;
                }
                foreach (var item in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0))
                {
                    if (item.IsSelect)
                    {
                        if (DataToNoMap.Instance.GetProductWorkFlowByNo(item.AccountInfo.Product_No).workflow_type != 4)
                        {
                            Alert("请选择交易员！");
                            return;
                        }

                    }
                }
            }

            // Only strictly positive quantities count here, while the build loop below takes any
            // account whose absolute quantity is nonzero.
            if (Accounts.Where(p => p.IsSelect && p.OrderQty > 0).Count() <= 0)
            {
                Alert("指令下单数量为0！");
                return;
            }
            bool TipsCloseToday = IsSelectBuyOpen || IsSelectSellOpen;

            long CommandQty = 0;

            double OrderAmt = 0;
            orderConfirmInfos.Clear();
            int CommandID = 0;
            int Batch_No = 0;
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            // A batch number of 0 means the lookup failed. If there is no operator info at all,
            // Batch_No stays 0 and no alert is raised.
            if (operatorInfo != null)
            {
                Batch_No = operatorInfo.GetMaxCommandBatchNo();
                if (Batch_No == 0)
                {
                    Alert("调用获取批号接口失败");
                    return;
                }
            }
            int urgeBatchNo = Batch_No;
            int CreditBatchNo = Batch_No;
            int serverBatchNo = Batch_No;

            // When the setting is on and any selected account has Exter_Comm_Flag 2, separate
            // batch numbers are reserved. Those accounts then share urgeBatchNo instead of
            // Batch_No.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_exter__comm_batch_order", false))
            {
                if (Accounts.Where(p => p.IsSelect && p.AccountInfo.Exter_Comm_Flag == 2).Any())
                {
                    urgeBatchNo = operatorInfo.GetMaxCommandBatchNo();
                    CreditBatchNo = operatorInfo.GetMaxCommandBatchNo();
                    if (urgeBatchNo == 0 || CreditBatchNo == 0)
                    {
                        Alert("调用获取批号接口失败");
                        return;
                    }
                }

            }
            int usebatchNo = Batch_No;
            bool isSendWarn = false;

            // Builds one StockCommandInfoRsp per selected account with a nonzero quantity, in
            // account order; the results collect in orderConfirmInfos, which was cleared earlier.
            foreach (var accountModel in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0))

            {
                if (accountModel.IsSelect)
                {
                    int contrc_dir = 0;
                    int hedege_type = 0;

                    // With a target-ratio mode selected, each account's own direction string
                    // decides its directions. Otherwise every account uses the view model's
                    // orderdir and contrcdir fields.
                    if (IsSelectLongAimRatio || IsSelectShortAimRatio)
                    {
                        var a = CalcDir(accountModel.order_dir);
                        contrc_dir = a.Item1;
                        hedege_type = a.Item2;

                    }
                    else
                    {
                        // orderdir becomes the command direction and contrcdir becomes ContrcDir,
                        // which matches how CalcDir's Item1 and Item2 are used above.
                        contrc_dir = orderdir;
                        hedege_type = contrcdir;
                    }
                    // The position is looked up on side 1 when a sell-close option is selected,
                    // otherwise on side 2, using the chosen hedge type.
                    if (SelectedContractCode.IsTipsCloseToday)
                    {
                        PositionInfoModel todayPositionInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(accountModel.AccountInfo.AssetAccoNo, accountModel.AccountInfo.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, (IsSelectSellClose || IsSelectSellCloseToday) ? 1 : 2, SelectInvestmentType.Qty_type);
                        // Positions that are still free are the released quantity minus the
                        // current and previous execution and order captures. A warning applies
                        // only when that result is positive and contrcdir is not 1.
                        if (todayPositionInfo != null && this.contrcdir != 1 && todayPositionInfo.Execution_release_qty - todayPositionInfo.Cur_execution_capture_qty - todayPositionInfo.Cur_order_capture_qty - todayPositionInfo.Pre_execution_capture_qty - todayPositionInfo.Pre_order_capture_qty > 0)
                        {
                            if (!isSendWarn)
                            {
                                // The user is asked only once per click. Declining cancels the
                                // whole send, even for accounts that were already built; later
                                // accounts that hit the same condition are only logged.
                                bool? result = Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？");
                                if (result == false)
                                {
                                    LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + accountModel.AccountInfo + "_" + SelectedContractCode.Contract_code + "_" + SelectedContractCode.Exchange_no);
                                    return;
                                }
                                isSendWarn = true;
                            }
                            else
                            {
                                LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + accountModel.AccountInfo + "_" + SelectedContractCode.Contract_code + "_" + SelectedContractCode.Exchange_no);
                            }
                        }
                    }

                    var ProductInfo = DataToNoMap.Instance.GetProductWorkFlowByNo(accountModel.AccountInfo.Product_No);
                    // The batch number is reset for each account so that an override chosen for
                    // one account does not carry over to the next.
                    usebatchNo = Batch_No;
                    if (accountModel.AccountInfo.Exter_Comm_Flag == 2)
                    {
                        usebatchNo = urgeBatchNo;
                    }

                    // On a PB system, every account whose product has workflow_type 4 reserves its
                    // own batch number.
                    if (ConfigDataCenter.IsPBSystem && ProductInfo != null
                       && ProductInfo.workflow_type == 4)
                    {
                        usebatchNo = operatorInfo.GetMaxCommandBatchNo();
                        if (usebatchNo == 0)
                        {
                            Alert("调用获取批号接口失败");
                            return;
                        }
                    }


                    // CommandID starts at 1 for each click and numbers the instructions. Its
                    // string form in Str_Temp is how replies are matched back to their entries
                    // later.
                    CommandID++;
                    StockCommandInfoRsp model = new StockCommandInfoRsp() { SendID = CommandID };
                    model.Product_No = accountModel.AccountInfo.Product_No;
                    model.Exch_group_No = accountModel.AccountInfo.Exch_group_No;
                    model.AssetAccoNo = accountModel.AccountInfo.AssetAccoNo;
                    model.Exchange_no = SelectedContractCode.Exchange_no;
                    model.StockCode = SelectedContractCode.Contract_code;
                    model.Command_dir = contrc_dir;
                    model.Precision = SelectedContractCode.Precision;
                    model.Batch_no = usebatchNo;
                    model.Command_qty = Math.Abs(accountModel.OrderQty.Value);
                    model.Limit_price = Price.Value;

                    model.LimitActualPrice = accountModel.AccountInfo.LimitActualPrice;
                    // Amount is MarginRatio × price × quantity × contract unit. If the limit price
                    // is 0, the actual limit price is used instead. For example 0.1 × 4000 × 3 ×
                    // 10 gives 12000.
                    model.Command_amt = accountModel.MarginRatio * (model.Limit_price == 0 ? model.LimitActualPrice : model.Limit_price) * model.Command_qty * SelectedContractCode.Contract_unit;
                    model.ContrcDir = hedege_type;
                    model.HedgeType = SelectInvestmentType.Qty_type;
                    model.Product_Name = accountModel.AccountInfo.Product_Name;
                    model.Exch_group_name = accountModel.AccountInfo.ExchGroupName;
                    model.StockName = SelectedContractCode.Contract_name;

                    // The executor is 0 when no trader is required, or on a PB system when the
                    // product is unknown or has workflow_type 4. In every other case the chosen
                    // trader's OperatorNo is used.
                    model.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? (ConfigDataCenter.IsPBSystem && (ProductInfo == null || ProductInfo.workflow_type == 4) ? 0 : OperatorInfo.OperatorNo) : 0;
                    var begindate = "0";
                    var begintime = "0";
                    // The begin date and begin time are always sent as 0.
                    model.Command_begin_date = int.Parse(begindate);
                    model.Command_begin_time = int.Parse(begintime);
                    begindate = CommandEndDate.ToString("yyyyMMdd");
                    begintime = CommandEndDate.ToString("HHmmss");
                    // CommandEndDate gives the end time in HHmmss form, so 14:30:05 becomes
                    // 143005. On a PB system the end date is the operator's InitDate instead of
                    // CommandEndDate's date.
                    model.Command_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(begindate);
                    model.Command_end_time = int.Parse(begintime);

                    model.OperatorID = accountModel.AccountInfo.OperatorID;
                    model.OrderMsg = "指令正在发送中。。。";
                    model.Str_Temp = CommandID.ToString();
                    CommandQty += (long)model.Command_qty;
                    OrderAmt += model.Command_amt;
                    orderConfirmInfos.Add(model);
                    // Any exception while formatting or writing the log is swallowed, so a logging
                    // problem cannot stop the send.
                    try
                    {
                        string log = string.Format(
                            "13期货多账户指令,账户:{0},净值:{1},持仓数量:{2},市场编号:{3},股东账户:{4},开平方向:{5},精度:{6},套保标志:{7},证券代码:{8},方向:{9},指令批号:{10},数量:{11},指令价格:{12},指令实际限价:{13},指令金额:{14},指令执行人:{15},指令开始日期:{16},指令开始时间:{17},指令结束日期:{18},指令结束时间:{19}。",
                            accountModel.AccountInfo, accountModel.AccountInfo.NAV,
                            accountModel.StockPositionInfo == null ? 0 : accountModel.StockPositionInfo.OrderAvailableQty, model.Exchange_no, model.StockAccount,
                            model.ContrcDir, model.Precision, model.HedgeType, model.StockCode, model.Command_dir,
                            model.Batch_no, model.Command_qty,
                            model.Limit_price, model.LimitActualPrice, model.Command_amt, model.Command_executor, model.Command_begin_date, model.Command_begin_time,
                            model.Command_end_date,

                            model.Command_end_time);
                        LogHelper.Logger.Debug(log);
                    }
                    catch
                    {

                    }

                }
            }
            // This is reached only when the build loop produced nothing.
            if (orderConfirmInfos.Count == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    Alert("没有可下单的账户！");
                    return;
                });
                return;
            }


            // The confirmation dialog shows the total quantity and amount from the loop. It is
            // skipped when the call came from the risk pre-calculation, and closing it with
            // anything other than OK cancels the send.
            if (!fromrisk && ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                CommandConfirmViewModel confirmViewModel = new CommandConfirmViewModel();
                confirmViewModel.CodeContem = "合约代码";
                confirmViewModel.CodeNameContem = "合约名称";
                confirmViewModel.OrderPrice = Price.ToString();

                confirmViewModel.StockCode = SelectedContractCode.Contract_code;
                confirmViewModel.StockName = SelectedContractCode.Contract_name;
                confirmViewModel.HedgeType = SelectInvestmentType.Qty_type;
                confirmViewModel.IsFutuShow = Visibility.Visible;

                confirmViewModel.OrderQty = CommandQty.ToString();
                confirmViewModel.CommandExecutorName = OperatorInfo == null ? "" : OperatorInfo.Operator_name;
                confirmViewModel.OrderAmt = OrderAmt.ToString("N2");

                // On a PB system the eight-digit InitDate is formatted with "0000/00/00", which
                // puts slashes between its year, month and day digits, and the time of day comes
                // from CommandEndDate.
                confirmViewModel.CommandTime = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate.ToString("0000/00/00") + " " + CommandEndDate.ToString("HH:mm:ss") : CommandEndDate.ToString();
                confirmViewModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.Exchange_no.ToString());

                confirmViewModel.ShowCommandInfoRsps(orderConfirmInfos);

                confirmViewModel.configtype = configtype;
                var result = ShowDialog<CommandConfirmView>(confirmViewModel);

                if (result != true)
                {
                    return;
                }
            }

            // Cleared here so that the next click runs the risk pre-calculation again if it is
            // configured.
            fromrisk = false;
            Random rnd = new Random((int)DateTime.Now.Ticks);

            sendOrderInfos.Clear();
            foreach (var orderInfo in orderConfirmInfos)
            {
                // Inserting each entry at a random position from 0 to Count shuffles the list, so
                // accounts are sent in random order.
                sendOrderInfos.Insert(rnd.Next(sendOrderInfos.Count + 1), orderInfo);
            }
            // The counters are reset before sending because the callback compares them to decide
            // when the batch is finished.
            TotalSendCount = 0;
            FailCount = 0;
            SuceessCount = 0;
            // With feedback enabled, the hint dialog starts the send through its OnSendCommandInfo
            // event, and the handler is removed once the dialog closes. Otherwise sending starts
            // directly.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {

                var viewModel = new NewStockOrderHintViewModel(false);
                viewModel.OnSendCommandInfo += SendCommandInfo;
                viewModel.TitilText = "指令下达反馈";
                viewModel.IsStock = false;
                viewModel.ShowCommandInfoRsps(sendOrderInfos, SuceessCount, FailCount, viewModel);
                this.ShowDialog<CommandHintView>(viewModel);
                viewModel.OnSendCommandInfo -= SendCommandInfo;
                viewModel = null;
            }
            else
            {
                SendCommandInfo(sendOrderInfos);
            }
            // Each input field is cleared only if its setting is on; the quantity is cleared by
            // default.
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
            // Focus goes back to the code box on the UI thread so that the next order can be typed
            // at once.
            Dispatcher.Invoke(() =>
            {
                ControlFocusEvent(StockCodeBox);
            });
        }
        /// <summary>
        /// Sends one asynchronous request per entry, in list order. HintViewModel travels with each
        /// request so that the callback can forward the reply to the feedback dialog.
        /// </summary>
        private void SendCommandInfo(List<WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            string errInfo = null;
            foreach (var accountData in sendOrderInfos)
            {

                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqBaseDTO req = new ReqFunctdfutuL_3_1DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);

                var reqStockFuturesInfo = req as ReqFunctdfutuL_3_1DTO;

                reqStockFuturesInfo.comm_oper_way = "25";
                reqStockFuturesInfo.co_no = req.CommonDTO.opor_co_no;
                reqStockFuturesInfo.pd_no = accountData.Product_No;
                reqStockFuturesInfo.exch_group_no = accountData.Exch_group_No;
                reqStockFuturesInfo.asset_acco_no = accountData.AssetAccoNo;
                reqStockFuturesInfo.exch_no = SelectedContractCode.Exchange_no;
                reqStockFuturesInfo.contrc_code = SelectedContractCode.Contract_code;
                reqStockFuturesInfo.comm_dir = accountData.Command_dir;
                reqStockFuturesInfo.comm_qty = accountData.Command_qty;
                var precision = accountData.Precision;
                // Both prices are rounded to the contract's precision; with precision 1, 3985.27
                // becomes 3985.3.
                reqStockFuturesInfo.comm_limit_price = Math.Round(accountData.Limit_price, precision);
                reqStockFuturesInfo.limit_actual_price = Math.Round(accountData.LimitActualPrice, precision);
                reqStockFuturesInfo.comm_executor = accountData.Command_executor;

                reqStockFuturesInfo.contrc_dir = accountData.ContrcDir;//accountData.ContrcDir==1?开仓:平仓
                reqStockFuturesInfo.hedge_type = accountData.HedgeType;//1 投机 2 套保 

                reqStockFuturesInfo.comm_begin_date = accountData.Command_begin_date; //指令生效日期
                reqStockFuturesInfo.comm_begin_time = accountData.Command_begin_time;//指令生效时间
                reqStockFuturesInfo.comm_end_date = accountData.Command_end_date;   //指令结束日期
                reqStockFuturesInfo.comm_end_time = accountData.Command_end_time;//指令结束时间
                reqStockFuturesInfo.comm_batch_no = (int)accountData.Batch_no;//指令批号

                req.HintViewModel = HintViewModel;
                // The account group name is packed as JSON into the remark, so AccountGroupInfo
                // must not be null. ValidateControl has already checked this.
                reqStockFuturesInfo.remark_info = JSONHelper.CommandAccountGroupParamToJSON(AccountGroupInfo.AccountGroupName);

                // The tag carries the entry's Str_Temp, so a reply can be matched back to its
                // entry.
                req.StrTag = accountData.Str_Temp;
                // TotalSendCount counts every request. A request that was rejected gets no
                // callback, so it is marked and counted as a failure here.
                if (operatorInfo.TradeLogic.AsyncSend(req, ref errInfo, Instance_OnReceviedCallBack, 5000))
                {
                    TotalSendCount++;

                }
                else
                {
                    accountData.ReturnFlag = false;
                    accountData.OrderMsg = errInfo;
                    MessageLogCenter.Instance.AddErrorMessage(errInfo, 0, 0);
                    TotalSendCount++;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// Runs once for each reply. It either forwards the reply to the feedback dialog or updates
        /// the matching entry, then counts the result.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {

            // Removes this handler from the request's event, so a request that raises it again is
            // not counted twice.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            // The setting is read again here, at reply time, so it decides where each reply goes.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                var hintView = req.HintViewModel as NewStockOrderHintViewModel;
                if (hintView != null)
                {
                    hintView.Instance_OnReceviedCommandCallBack(req, unpacker);
                }

            }
            else
            {
                // Replies are matched by tag. If no entry matches, that entry is not updated, but
                // the reply is still counted below.
                var ReturnedItem = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (ReturnedItem != null)
                {
                    ReturnedItem.ReturnFlag = req.IsSuccess;
                    ReturnedItem.OrderMsg = req.ErrorMessage;
                    if ((req.IsSuccess))
                    {
                        var result = TrdFutuAppr.GetFunctdfutuL_3_1Models(req, unpacker);

                        // The command id is taken from the first returned row.
                        ReturnedItem.Command_id = result[0].comm_id;

                        ReturnedItem.OrderMsg = "指令下达成功";

                    }
                    else
                    {
                        //错误信息

                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0);
                    }
                }
            }
            // Every reply is counted whichever branch handled it, so the counters stay consistent
            // with TotalSendCount.
            if (req.IsSuccess)
            {
                SuceessCount++;
            }
            else
            {
                FailCount++;
            }
            // The success and failure counters are compared with TotalSendCount, which grows for
            // every request in the send loop. If a callback arrives before the send loop has
            // finished counting, the totals can match early, and the reset and refresh below can
            // run more than once.
            if (FailCount + SuceessCount == TotalSendCount)
            {
                //刷新数量
                foreach (var item in Accounts)
                {
                    // Each quantity is reset through the dispatcher because this callback may not
                    // run on the UI thread.
                    Dispatcher.Invoke(() =>
                    {
                        item.OrderQty = 0;
                    });

                }
                // With automatic recalculation on, the query flags and counters are reset first
                // and then quantities are calculated again.
                if (st.ContiAutoCalc)
                {
                    AutoCalcAfterSendInit();
                    DoCalcQty(true);
                }
                //查询指令汇总
                TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryStockCommandSumInfo();
            }



        }
        /// <summary>
        /// Clears the three request flags and the two counters so that DoCalcQty starts from a
        /// clean state after a send.
        /// </summary>
        private void AutoCalcAfterSendInit()
        {
            REQ_CHASH_FIRST = false;
            REQ_CHASH_SECOND = false;
            REQ_POSITION = false;

            CalcAccountCount = 0;
            QuerySendCount = 0;


        }
    }

}

/*
 * Adds command operations to a grid view model: supplementary orders, cancel, modify, pause,
 * pause-and-cancel, and start for selected command rows. Rows come in three shapes: detail
 * commands (StockCommandInfo), summary rows (StockCommandSumInfo) and product switch records
 * (ProductSwitchCommandInfo). Most entry points follow the same path. They check for an empty
 * selection, filter rows by status values and by operator ownership, and tag the kept rows with a
 * pending message. They then hand the list to a private Do* helper, which shows a modal confirm
 * dialog and, only after confirmation, a hint dialog before clearing the grid selection. When the
 * first selected row has oper way "89", the selection takes a separate route through
 * DealIncomeCommand and DoIncomeCommandModify. Order, command, product switch, account and quote
 * data are read from shared data-center singletons, and the current operator is read from
 * OperatorManager.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.NewDialogViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Declares no fields of its own; all state comes from the base grid view model and the
    /// data-center singletons it queries. TInfo is a bind model over TDC, which must raise
    /// data-change notifications.
    /// </summary>
    public class BaseCommandViewModel<TInfo, TDC> : BaseGridViewModelEx<TInfo, TDC>
        where TInfo : DataCenter.BaseSelectBindModel<TDC>
            where TDC : DataCenter.Data.INotifyDataChanged
    {
        /// <summary>
        /// Passes the init parameter straight to the base class; no extra setup is done here.
        /// </summary>
        public BaseCommandViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        /// <summary>
        /// Builds one supplementary order per selected detail command that still has quantity left
        /// to place. It shows those orders in a confirm dialog, then shows the orders read back
        /// from that dialog in a hint dialog.
        /// </summary>
        public void AdditionalOrder(IEnumerable<StockCommandInfo> stockCommandInfos)
        {
            if (stockCommandInfos == null || stockCommandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }

            // The count check above guarantees a first element. Only that first row is inspected,
            // so a mixed selection goes down one path as a whole: if the first row is "89", every
            // row goes to DealIncomeCommand.
            if (stockCommandInfos.FirstOrDefault().Command_oper_way == "89")
            {
                DealIncomeCommand(stockCommandInfos);
                return;
            }

            List<OrderInfo> newOrderInfos = new List<OrderInfo>();
            int errorCount = 0;
            foreach (var command in stockCommandInfos)
            {
                // Rows failing the ownership check are counted so the right alert can be chosen
                // when nothing is left to send.
                if (!CanOperation(command))
                {
                    //不是本机构的
                    errorCount++;
                    continue;
                }
                // Gathers every securities order already placed against this command id.
                IList<DataCenter.Data.OrderData> orders = OrderDC.Secu.FindAll(o => o.CommandId == command.Command_id);
                // Orders whose status is "1", "2", "3" or "5" contribute their full OrderQty;
                // every other order contributes only its ExecutionQty. Example: command qty 1000,
                // order A status "2" OrderQty 600, order B status "6" OrderQty 400 ExecutionQty
                // 150, giving 600 + 150 = 750 and calQty 250.
                var totalOrderQty = orders.Sum(o => o.Status == "1"
                || o.Status == "2" || o.Status == "3" || o.Status == "5" ? o.OrderQty : o.ExecutionQty);
                double calQty = command.CommandQty - totalOrderQty;
                var detailInfoString = orders.Select(o => $"id:{o.OrderId}, Status:{o.Status}, OrderQty:{o.OrderQty}, ExecutionQty:{o.ExecutionQty}, ");
                // Logged before the quantity check, so commands that end up skipped still leave a
                // record of their order breakdown.
                LogHelper.Logger.Info($"文件单指令明细指令补单: 指令编号:{command.Command_id}, 计算需要下单数量:{calQty}, 订单明细:{string.Join(Environment.NewLine, detailInfoString)}");
                // calQty goes negative when counted orders exceed the command quantity. Such rows
                // are not added to errorCount, which steers the later alert choice.
                if (calQty <= 0)
                {//指令已执行完成，或者已下单数量已达到指令数量，直接略过这个指令
                    continue;
                }

                // Uses the remaining quantity for the order volume, truncated to a whole number
                // inside GenerationOrder.
                OrderInfo orderInfo = GenerationOrder(command, calQty);
                // Replaces the default message set by GenerationOrder, so the confirm grid shows
                // the supplementary-order text.
                orderInfo.OrderMsg = "补单发送中";
                orderInfo.Acco_concat_info = command.AccoConcatInfo;
                newOrderInfos.Add(orderInfo);
            }
            // Picks the alert by comparing skip reasons. Example: 3 rows with 3 ownership failures
            // give the other-operator message. 3 rows with 1 ownership failure and 2 fully placed
            // give the generic message.
            if (newOrderInfos.Count == 0)
            {
                // Count() enumerates the input again, so a lazily built sequence is evaluated a
                // second time here.
                if (stockCommandInfos.Count() == errorCount)
                {
                    // Dispatcher.Invoke runs the alert on the UI thread and waits for it before
                    // the method returns.
                    Dispatcher.Invoke(new Action(() => { Alert("非本操作员下达订单，无法进行操作！"); }));
                    return;
                }
                else
                {
                    Dispatcher.Invoke(new Action(() => { Alert("所选记录均不符合操作要求！"); }));
                    return;
                }
            }

            // Passes the candidate list and its size to the confirm dialog, which produces the
            // final orders.
            LDStockAdditionalConfirmViewModel viewModel = new LDStockAdditionalConfirmViewModel(false);
            viewModel.Title = "指令补单";
            viewModel.OrderIdFieldName = "指令序号";
            viewModel.ShowOrderInfoRsps(newOrderInfos, newOrderInfos.Count());
            bool? ret = ShowDialog<StockAdditionalConfirmView>(viewModel, null);
            // UnInit runs before the result is checked, so it happens whether the user confirmed
            // or not.
            viewModel.UnInit();
            // A null (closed) or false result both count as declining, and nothing is sent.
            if (!(ret.HasValue && ret.Value))
            {
                return;
            }

            // The hint dialog receives the orders as returned by the confirm view model, not the
            // original candidate list.
            List<OrderInfo> confirmedOrderInfos = viewModel.GetNewOrderInfo();
            LDStockAdditionalHintViewModel hintViewModel = new LDStockAdditionalHintViewModel();
            hintViewModel.ShowOrderInfoRsps(confirmedOrderInfos, 0, 0, false, false);
            ShowDialog<StockAdditionalHintView>(hintViewModel, null);
            // Unlike the Do* helpers, this path does not call UnSelected, so the grid selection is
            // kept.
            hintViewModel = null;
        }

        /// <summary>
        /// Only handles selections whose first summary row has Command_Oper_Way "89". For any other
        /// value the method returns without action or alert.
        /// </summary>
        public void AdditionalOrder(IEnumerable<StockCommandSumInfo> stockCommandInfos)
        {
            if (stockCommandInfos == null || stockCommandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }

            if (stockCommandInfos.FirstOrDefault().Command_Oper_Way == "89")
            {
                List<StockCommandInfo> incomeCommandModels = new List<StockCommandInfo>();

                // Expands the selected summary rows into their detail commands: every securities
                // CommandData whose executor and batch number match at least one selected row. The
                // selection is scanned again for each stored command.
                IList<DataCenter.Data.CommandData> incomeCommands = CommandDC.Secu.FindAll(o => stockCommandInfos.FirstOrDefault(p =>
                    p.Command_executor == o.CommExecutor && p.Batch_no == o.BatchNo) != null);
                foreach (var incomeCommand in incomeCommands)
                {
                    // Each stored command is wrapped as a StockCommandInfo so it can go through
                    // the same filter as detail-grid selections.
                    StockCommandInfo incomeCommandModel = new StockCommandInfo(incomeCommand);
                    incomeCommandModels.Add(incomeCommandModel);
                }
                DealIncomeCommand(incomeCommandModels);
            }
        }


        /// <summary>
        /// Filters "89" detail commands down to those still needing a send. It skips rows with
        /// NeedSend 0, rows with a status other than "5", "6" or "10", rows failing CanOperation,
        /// and rows with no remaining quantity. Survivors go to DoIncomeCommandModify as a 下达
        /// operation, with the input count as total and the survivor count as counts.
        /// </summary>
        private void DealIncomeCommand(IEnumerable<StockCommandInfo> stockCommandInfos)
        {
            List<StockCommandInfo> newOrderInfos = new List<StockCommandInfo>();
            int errorCount = 0;
            foreach (var command in stockCommandInfos)
            {
                if (command.NeedSend == 0)
                {//需要看当前的没下的单，来决定是否方式下达，和发送判断
                    continue;
                }
                if (command.Command_status != "5" && command.Command_status != "6" && command.Command_status != "10")
                {//仅部分成功和全部暴单的可以下达补单
                    continue;
                }
                // Ownership is checked after the NeedSend and status filters, so errorCount only
                // counts rows that passed both. The other-operator alert below therefore fires
                // only when every input row passed them and then failed ownership.
                if (!CanOperation(command))
                {
                    //不是本机构的
                    errorCount++;
                    continue;
                }
                // Uses the same remaining-quantity rule as AdditionalOrder. Example: command qty
                // 500 with one status "3" order of OrderQty 500 gives calQty 0, and the row is
                // skipped.
                IList<DataCenter.Data.OrderData> orders = OrderDC.Secu.FindAll(o => o.CommandId == command.Command_id);
                var totalOrderQty = orders.Sum(o => o.Status == "1"
                || o.Status == "2" || o.Status == "3" || o.Status == "5" ? o.OrderQty : o.ExecutionQty);
                double calQty = command.CommandQty - totalOrderQty;
                var detailInfoString = orders.Select(o => $"id:{o.OrderId}, Status:{o.Status}, OrderQty:{o.OrderQty}, ExecutionQty:{o.ExecutionQty}, ");
                LogHelper.Logger.Info($"文件单指令明细指令补单: 指令编号:{command.Command_id}, 计算需要下单数量:{calQty}, 订单明细:{string.Join(Environment.NewLine, detailInfoString)}");
                if (calQty <= 0)
                {//指令已执行完成，或者已下单数量已达到指令数量，直接略过这个指令
                    continue;
                }
                // The input object itself is added, not a new wrapper as in the cancel and modify
                // paths.
                newOrderInfos.Add(command);
            }
            if (newOrderInfos.Count == 0)
            {
                if (stockCommandInfos.Count() == errorCount)
                {
                    Dispatcher.Invoke(new Action(() => { Alert("非本操作员下达指令，无法进行操作！"); }));
                    return;
                }
                else
                {
                    Dispatcher.Invoke(new Action(() => { Alert("所选记录均不符合操作要求！"); }));
                    return;
                }
            }
            //显示面板
            DoIncomeCommandModify(newOrderInfos, stockCommandInfos.Count(), newOrderInfos.Count(), CommandOperate.下达);
        }

        /// <summary>
        /// Returns true when the command's operator is the logged-in operator. When the operator
        /// differs but is in the allowed list, it logs a warning and returns the CanOrderOrther
        /// setting. When the operator differs and is not in the list, it returns false. Example:
        /// logged in as 1001, list {1002, 1003}: a 1002 command defers to config, a 1005 command
        /// returns false.
        /// </summary>
        public bool CanOperation(StockCommandInfo stockCommandInfos)
        {
            // The allowed operator list is fetched again on every call; nothing is cached here.
            int[] operator_nos = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (stockCommandInfos.Command_operator != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                operator_nos.Contains(stockCommandInfos.Command_operator))
            {
                LogHelper.Logger.Warn($"正在操作非本机构的订单，订单批号为：{stockCommandInfos.Batch_no}，" +
                    $"本机构操作员为：{OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no}，" +
                    $"订单的操作员编号为：{stockCommandInfos.Command_operator}");
                return ConfigCenter.Instance.CanOrderOrther;
            }
            else if (stockCommandInfos.Command_operator != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                !operator_nos.Contains(stockCommandInfos.Command_operator))
                return false;
            return true;
        }
        /// <summary>
        /// Maps one command row into an OrderInfo for a supplementary order. Both SendID and
        /// OrderId carry the command id, and the command's batch number is kept both as text in
        /// Str_Temp and as Command_Batch_no. Any exception is logged as a warning and null is
        /// returned.
        /// </summary>
        public OrderInfo GenerationOrder(StockCommandInfo info, double calQty)
        {
            try
            {
                // A fresh order batch number is requested from CommomDC for each generated order.
                int batchno = CommomDC.Ins.GetBizBatchNo(DataCenter.DC.BizNoType.order);
                // The stored command is looked up only to reach its code info for the lot and tick
                // values below.
                var commandInfo = CommandDC.Secu.FastFindFirst(info.Command_id);
                OrderInfo orderInfo = new OrderInfo
                {
                    SendID = (int)info.Command_id,
                    OrderId = info.Command_id,
                    Product_No = info.Product_No,
                    Exch_group_No = info.Exch_group_No,
                    Asset_account_No = info.AssetAccoNo,
                    Exchange_no = info.Exchange_no,
                    ComboCode = info.ComboCode,
                    StockCode = info.StockCode,
                    StockCodeNo = info.StockCodeNo,
                    StockName = info.StockName,
                    StockType = info.StockType,
                    Direction = info.Command_dir,
                    Precision = info.Precision,
                    Batch_no = batchno,
                    VolumeTraded = info.Execution_qty,
                    VolumeTotalOriginal = (long)calQty,
                    PriceType = 1,
                    LimitPrice = info.Limit_price,
                    Product_Name = info.ProductName,
                    Exch_Group_Name = info.ExchGroupName,
                    Asset_Account_Name = info.AssetAccoName,
                    OrderMsg = "下单中。。。",
                    Str_Temp = info.Batch_no.ToString(),
                    Order_oper_way = "88", //文件单操作
                    Acco_concat_info = info.AccoConcatInfo,
                    Command_id = info.Command_id,//指令编号
                    Command_no = info.Command_operator,//分配人工号
                    Command_Batch_no = (int)info.Batch_no,//指令批号
                    comm_operator = info.Command_operator,
                    Operator_no = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                };
                // If the stored command, its Code or its CodeInfo is missing, MinUnit and
                // Step_price keep their defaults.
                if (commandInfo?.Code?.CodeInfo != null)
                {
                    orderInfo.MinUnit = commandInfo.Code.CodeInfo.MinUnit;
                    orderInfo.MinUnit = commandInfo.Code.CodeInfo.MinUnit;
                    orderInfo.Step_price = (double)commandInfo.Code.CodeInfo.StepPrice;
                }
                // The proposed price is the last quote for the exchange and stock code.
                orderInfo.NewOrderPrice = QuotationDC.Instance.GetLastPrice(info.Exchange_no, info.StockCode, 5000);
                // The cast through long drops the fraction before converting back: calQty 250.7
                // gives 250.0 for both new-volume fields.
                orderInfo.NewOrderVolume = (double)(long)calQty;
                orderInfo.NewOrderVolumeForAdditional = (double)(long)calQty;
                return orderInfo;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Warn($"生成订单记录错误{ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Cancels the commands behind selected summary rows. "87" rows become product switch
        /// records. "89" rows and all other rows become detail commands in a cancellable state
        /// (status "1", "7", "2", "9", or "3" with execution status other than "3"). Up to two
        /// confirm flows then run, one per record kind.
        /// </summary>
        protected void Cancel(IEnumerable<StockCommandSumInfo> sumCommandInfos, bool isSecu = true)
        {
            if (sumCommandInfos == null || sumCommandInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }

            List<StockCommandInfo> infos = new List<StockCommandInfo>();
            List<ProductSwitchCommandInfo> productSwitchCommandInfos = new List<ProductSwitchCommandInfo>();
            bool isHasOtherOperCommand = false;  //存在他人指令
            foreach (var item in sumCommandInfos)
            {
                if (item.Command_Oper_Way == "87")//计算批次
                {
                    // Ownership compares the command operator as text with the operator account
                    // string; non-matching rows set the flag and are skipped.
                    if (item.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                    {
                        isHasOtherOperCommand = true;
                        continue;
                    }
                    else if (item.Command_status != "4" && item.Command_status != "6")
                    {
                        // Only runs when the summary status is neither "4" nor "6". It gathers
                        // every product switch record in the same batch.
                        var infoModels = ProductSwitchCommandDC.Secu.AllData().Where(p => p.BatchNo == item.Batch_no);
                        if (infoModels != null && infoModels.Count() > 0)
                        {
                            foreach (var currentInfo in infoModels)
                            {
                                // Records with switch status 4, 5 or 6 are not sent for
                                // cancellation.
                                if (currentInfo.SwitchCommStatus == 5 || currentInfo.SwitchCommStatus == 4 || currentInfo.SwitchCommStatus == 6)
                                {
                                    continue;
                                }
                                if (currentInfo.CommandQty == currentInfo.ExecutionQty)
                                {   //如果不需要发送，则直接成功，不需要放到后半部分
                                    continue;
                                }
                                // The message is set on the selected summary row itself, once for
                                // each record added.
                                item.CommandMsg = $"指令撤销发送中...";
                                productSwitchCommandInfos.Add(new ProductSwitchCommandInfo(currentInfo));
                            }
                        }
                    }
                }
                else if (item.Command_Oper_Way == "89")
                {
                    // This branch always reads the securities store, whatever isSecu is.
                    IList<DataCenter.Data.CommandData> incomeCommands = CommandDC.Secu.FindAll(p => p.BatchNo == item.Batch_no
                                                             && p.CommExecutor == item.Command_executor && (p.CommandStatus == "1" || p.CommandStatus == "7"
                                                            || p.CommandStatus == "2" || p.CommandStatus == "9" || (p.CommandStatus == "3" && p.ExecutionStatus != "3")));
                    foreach (var incomeCommand in incomeCommands)
                    {
                        StockCommandInfo incomeCommandModel = new StockCommandInfo(incomeCommand);
                        incomeCommandModel.CommandMsg = $"指令撤销发送中...";
                        infos.Add(incomeCommandModel);
                    }
                }
                else
                {
                    IEnumerable<DataCenter.Data.CommandData> commandInfos;
                    // For rows other than "87" and "89", isSecu selects the securities or futures
                    // command store.
                    if (isSecu)
                    {
                        commandInfos = CommandDC.Secu.FindAll(p => p.BatchNo == item.Batch_no
                                                             && p.CommExecutor == item.Command_executor && (p.CommandStatus == "1" || p.CommandStatus == "7"
                                                            || p.CommandStatus == "2" || p.CommandStatus == "9" || (p.CommandStatus == "3" && p.ExecutionStatus != "3")));
                    }
                    else
                    {
                        commandInfos = CommandDC.Futu.FindAll(p => p.BatchNo == item.Batch_no
                                                            && p.CommExecutor == item.Command_executor && (p.CommandStatus == "1" || p.CommandStatus == "7"
                                                           || p.CommandStatus == "2" || p.CommandStatus == "9" || (p.CommandStatus == "3" && p.ExecutionStatus != "3")));
                    }
                    foreach (var commandInfo in commandInfos)
                    {
                        infos.Add(new StockCommandInfo(commandInfo) { CommandMsg = $"指令撤销发送中..." });
                    }
                }
            }
            // With nothing collected, the alert names other-operator rows if any were filtered,
            // otherwise the generic unmet-condition message.
            if (infos.Count <= 0 && productSwitchCommandInfos.Count <= 0)
            {
                if(isHasOtherOperCommand)
                {
                    Alert("存在指令下达人非本操作员的产品调仓指令汇总！");
                }
                else
                {
                    Alert("所选记录不满足撤销条件");
                }
                return;
            }
            // When some rows were collected and others filtered by ownership, the user is told
            // before the confirm dialog opens.
            if (isHasOtherOperCommand)
            {
                Alert("存在指令下达人非本操作员的产品调仓指令汇总，已过滤！");
            }
            // Detail commands are confirmed first. Because ShowDialog returns the dialog result,
            // the product switch confirm appears only after the first flow returns.
            if (infos.Count > 0)
            {
                DoCommandOperate(infos, CommandOperate.撤销, isSecu);
            }
            if (productSwitchCommandInfos.Count > 0)
            {
                DoCommandOperate(productSwitchCommandInfos, CommandOperate.撤销);
            }
        }

        /// <summary>
        /// Cancels selected detail commands in a cancellable state (the same status rule as the
        /// summary path). Rows with oper way "87" are also filtered by the dispatching operator of
        /// their product switch record.
        /// </summary>
        protected void Cancel(IEnumerable<StockCommandInfo> commandInfos, bool isSecu = true)
        {
            if (commandInfos == null || commandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }
            List<StockCommandInfo> availableInfos = new List<StockCommandInfo>();
            bool isHasOtherOperCommand = false;  //存在他人指令
            foreach (var commandInfo in commandInfos)
            {
                if (commandInfo.Command_status == "1" || commandInfo.Command_status == "7" ||
                    commandInfo.Command_status == "2" || commandInfo.Command_status == "9" || (commandInfo.Command_status == "3" && commandInfo.Execution_status != "3"))
                {
                    if (commandInfo.Command_oper_way == "87")
                    {
                        // CommIdStr holds semicolon-separated command ids, and Split makes the
                        // match exact. Example: "101;102;105" matches id 102, but id 10 does not
                        // match "101".
                        var productSwitchInfo = ProductSwitchCommandDC.Secu.AllData().FirstOrDefault(
                                p => p.CommIdStr.Split(';').Contains(commandInfo.Command_id.ToString()));
                        // When no product switch record is found, the row is kept without an
                        // ownership check.
                        if (productSwitchInfo != null)
                        {
                            if (productSwitchInfo.DispOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                            {
                                isHasOtherOperCommand = true;
                                continue;
                            }
                        }
                    }
                    // A new StockCommandInfo built from the selected row carries the pending
                    // message into the confirm list.
                    StockCommandInfo info = new StockCommandInfo(commandInfo);
                    info.CommandMsg = "撤销发送中";
                    availableInfos.Add(info);
                }
            }
            if (availableInfos.Count == 0)
            {
                if (isHasOtherOperCommand)
                {
                    Alert("存在指令分发人非本操作员的产品调仓指令明细!");
                }
                else
                {
                    Alert("所选记录不满足撤销条件!");
                }
                return;
            }
            // Some rows were kept and others filtered, so the same warning shows before the
            // confirm dialog.
            if (isHasOtherOperCommand)
            {
                Alert("存在指令分发人非本操作员的产品调仓指令明细!");
            }
            DoCommandOperate(availableInfos, CommandOperate.撤销, isSecu);
        }

        /// <summary>
        /// Cancels product switch records directly. Checks run in order: operator mismatch
        /// (flagged), fully executed (Command_qty equals Execution_qty), then switch status 4 or 5.
        /// Any remaining record gets its message set in place and is kept.
        /// </summary>
        protected void Cancel(IEnumerable<ProductSwitchCommandInfo> productSwitchCommandInfos)
        {
            if (productSwitchCommandInfos == null || productSwitchCommandInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }
            List<ProductSwitchCommandInfo> infos = new List<ProductSwitchCommandInfo>();
            bool isHasOtherOperCommand = false;  //存在他人指令
            foreach (var item in productSwitchCommandInfos)
            {
                if (item.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    isHasOtherOperCommand = true;
                    continue;
                }
                else if (item.Command_qty == item.Execution_qty) //如果不需要发送，则直接成功，不需要放到后半部分
                {
                    continue;
                }
                else if (item.Switch_Comm_Status == 4 || item.Switch_Comm_Status == 5)
                {
                    continue;
                }
                else
                {
                    item.CommandMsg = $"指令撤销发送中...";
                    infos.Add(item);
                }
            }
            // Alert choice follows the same pattern as the summary overload: other-operator text
            // if any row was filtered for ownership, generic text otherwise.
            if (infos.Count <= 0)
            {
                if (isHasOtherOperCommand)
                {
                    Alert("存在指令下达人非本操作员的产品调仓指令");
                }
                else
                {
                    Alert("所选记录不满足撤销条件");
                }
                return;
            }
            if (isHasOtherOperCommand)
            {
                Alert("存在指令下达人非本操作员的产品调仓指令，已过滤！");
            }
            if (infos.Count > 0)
            {
                DoCommandOperate(infos, CommandOperate.撤销);
            }
        }

        /// <summary>
        /// 修改--修改数量或价格
        /// </summary>
        protected void Modify(IEnumerable<StockCommandInfo> commandInfos)
        {
            // Only the first row's oper way picks the modify rules for the whole selection.
            if (commandInfos == null || commandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }
            List<StockCommandInfo> availableInfos = new List<StockCommandInfo>();
            // "89" rows qualify with status "1", "2" or "9" and a nonzero NeedSend. Other rows
            // qualify with status "1" or "2", or "3" with execution status other than "3".
            bool isIncome = commandInfos.FirstOrDefault().Command_oper_way == "89";
            if (isIncome)
            {
                foreach (var commandInfo in commandInfos)
                {
                    if (commandInfo.Command_status == "1" || commandInfo.Command_status == "2" || commandInfo.Command_status == "9")
                    {
                        StockCommandInfo info = new StockCommandInfo(commandInfo);
                        //情况1：需要后续发送的
                        if (info.NeedSend != 0)
                        {
                            info.CommandMsg = "指令修改发送中";
                            availableInfos.Add(info);
                        }
                    }
                }
            }
            else
            {
                foreach (var commandInfo in commandInfos)
                {
                    if (commandInfo.Command_status == "1" || commandInfo.Command_status == "2" ||
                        (commandInfo.Command_status == "3" && commandInfo.Execution_status != "3"))
                    {
                        StockCommandInfo info = new StockCommandInfo(commandInfo);
                        info.CommandMsg = "指令修改发送中";
                        availableInfos.Add(info);
                    }
                }
            }
            if (availableInfos.Count == 0)
            {
                Alert("所选记录均不符合操作要求!");
                return;
            }
            // total is the selected row count and counts is the eligible count, both passed to the
            // confirm dialog.
            if (isIncome)
            {
                DoIncomeCommandModify(availableInfos, commandInfos.Count(), availableInfos.Count(), CommandOperate.修改);
            }
            else
            {
                DoCommandModify(availableInfos, commandInfos.Count(), availableInfos.Count());
            }
        }

        /// <summary>
        /// 修改--修改数量或价格
        /// </summary>
        protected void Modify(IEnumerable<StockCommandSumInfo> sumCommandInfos, bool isSecu = true)
        {
            // Modifies the commands behind selected summary rows, using the same eligibility rules
            // as the detail overload but applied to the stored CommandData fields.
            if (sumCommandInfos == null || sumCommandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }

            bool isIncome = sumCommandInfos.FirstOrDefault().Command_Oper_Way == "89";
            List<StockCommandInfo> availableInfos = new List<StockCommandInfo>();
            // Expands summary rows to stored commands by matching executor and batch number, first
            // in the securities store.
            IList<DataCenter.Data.CommandData> commandInfos = CommandDC.Secu.FindAll(o => sumCommandInfos.FirstOrDefault(p =>
                p.Command_executor == o.CommExecutor && p.Batch_no == o.BatchNo) != null);
            // For futures, the securities result is replaced by the same query against the futures
            // store.
            if (!isSecu)
            {
                commandInfos = CommandDC.Futu.FindAll(o => sumCommandInfos.FirstOrDefault(p =>
                p.Command_executor == o.CommExecutor && p.Batch_no == o.BatchNo) != null);
            }

            if (isIncome)
            {
                foreach (var commandInfo in commandInfos)
                {
                    if (commandInfo.CommandStatus == "1" || commandInfo.CommandStatus == "2" || commandInfo.CommandStatus == "9")
                    {
                        StockCommandInfo info = new StockCommandInfo(commandInfo);
                        //情况1：需要后续发送的
                        if (info.NeedSend != 0)
                        {
                            info.CommandMsg = "指令修改发送中";
                            availableInfos.Add(info);
                        }
                    }
                }
            }
            else
            {
                foreach (var commandInfo in commandInfos)
                {
                    if (commandInfo.CommandStatus == "1" || commandInfo.CommandStatus == "2" ||
                        (commandInfo.CommandStatus == "3" && commandInfo.ExecutionStatus != "3"))
                    {
                        StockCommandInfo info = new StockCommandInfo(commandInfo);
                        info.CommandMsg = "指令修改发送中";
                        availableInfos.Add(info);
                    }
                }
            }
            if (availableInfos.Count == 0)
            {
                Alert("所选记录均不符合操作要求!");
                return;
            }
            if (isIncome)
            {
                // Here total is the number of expanded commands, not the number of selected
                // summary rows. The "89" branch does not pass isSecu.
                DoIncomeCommandModify(availableInfos, commandInfos.Count(), availableInfos.Count(), CommandOperate.修改);
            }
            else
            {
                DoCommandModify(availableInfos, commandInfos.Count(), availableInfos.Count(), isSecu);
            }
        }

        #region 暂停
        /// <summary>
        /// 暂停--暂停
        /// </summary>
        protected void Stop(IEnumerable<StockCommandSumInfo> sumCommandInfos)
        {
            // A summary row qualifies with status "1" or "2", "3" with execution status other than
            // "3", or "5" with quantity still open. Example: qty 1000, executed 600, cancelled 300
            // gives 1000 > 900, so it qualifies; with 400 cancelled, 1000 > 1000 fails.
            if (sumCommandInfos == null || sumCommandInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }
            List<StockCommandSumInfo> infos = new List<StockCommandSumInfo>();
            foreach (var item in sumCommandInfos)
            {
                if (item.Command_status == "1" || item.Command_status == "2" ||
                    (item.Command_status == "3" && item.Execution_status != "3") ||
                    (item.Command_status == "5" && item.Command_qty > item.Execution_qty + item.Cancel_qty))
                {
                    // Messages are written onto the selected summary rows, which are then passed
                    // to the confirm dialog as they are.
                    item.CommandMsg = $"指令暂停发送中...";
                    infos.Add(item);
                }
            }
            if (infos.Count <= 0)
            {
                Alert("所选记录不满足暂停条件");
                return;
            }
            DoCommandOperate(infos, CommandOperate.暂停);
        }

        /// <summary>
        /// 暂停--暂停
        /// </summary>
        protected void Stop(IEnumerable<StockCommandInfo> commandInfos)
        {
            // Detail rows with status "7" are skipped first. The rest qualify with status "1" or
            // "2", or "3" with execution status other than "3".
            if (commandInfos == null || commandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }
            List<StockCommandInfo> infos = new List<StockCommandInfo>();
            foreach (var item in commandInfos)
            {
                if (item.Command_status == "7")
                {
                    continue;
                }
                if (item.Command_status == "1" || item.Command_status == "2" ||
                    (item.Command_status == "3" && item.Execution_status != "3"))
                {
                    StockCommandInfo info = new StockCommandInfo(item);
                    info.CommandMsg = $"暂停发送中";
                    infos.Add(info);
                }
            }
            if (infos.Count == 0)
            {
                Alert("可暂停指令数为0!");
                return;
            }
            DoCommandOperate(infos, CommandOperate.暂停);
        }
        #endregion
        #region 暂停并撤单

        /// <summary>
        /// 暂停并撤单--暂停并撤单
        /// </summary>
        protected void StopAndCancel(IEnumerable<StockCommandSumInfo> sumCommandInfos)
        {
            // Uses the same eligibility rule as the summary pause, differing only in message and
            // operation.
            if (sumCommandInfos == null || sumCommandInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }
            List<StockCommandSumInfo> infos = new List<StockCommandSumInfo>();
            foreach (var item in sumCommandInfos)
            {
                if (item.Command_status == "1" || item.Command_status == "2" ||
                    (item.Command_status == "3" && item.Execution_status != "3") ||
                    (item.Command_status == "5" && item.Command_qty > item.Execution_qty + item.Cancel_qty))
                {
                    item.CommandMsg = $"指令暂停并撤单发送中...";
                    infos.Add(item);
                }
            }
            if (infos.Count <= 0)
            {
                Alert("所选记录不满足暂停并撤单条件");
                return;
            }
            DoCommandOperate(infos, CommandOperate.暂停并撤单);
        }

        /// <summary>
        /// 暂停并撤单--暂停并撤单
        /// </summary>
        protected void StopAndCancel(IEnumerable<StockCommandInfo> commandInfos)
        {
            // Uses the same eligibility rule as the detail pause, differing only in message and
            // operation.
            if (commandInfos == null || commandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }
            List<StockCommandInfo> infos = new List<StockCommandInfo>();
            foreach (var item in commandInfos)
            {
                if (item.Command_status == "7")
                {
                    continue;
                }
                if (item.Command_status == "1" || item.Command_status == "2" ||
                    (item.Command_status == "3" && item.Execution_status != "3"))
                {
                    StockCommandInfo info = new StockCommandInfo(item);
                    info.CommandMsg = $"暂停并撤单发送中";
                    infos.Add(info);
                }
            }
            if (infos.Count == 0)
            {
                Alert("可暂停并撤单指令数为0!");
                return;
            }
            DoCommandOperate(infos, CommandOperate.暂停并撤单);
        }
        #endregion
        #region 启用/重启
        /// <summary>
        /// 启用--启用
        /// </summary>
        protected void Start(IEnumerable<StockCommandSumInfo> sumCommandInfos)
        {
            // Works by exclusion: it skips status "3" with execution status "3", status "4" or
            // "6", and status "5" with quantity fully covered. Any other status value, including
            // ones not listed here, is accepted. Example: qty 1000, executed 600, cancelled 400 is
            // skipped; cancelled 300 is accepted.
            if (sumCommandInfos == null || sumCommandInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }
            List<StockCommandSumInfo> infos = new List<StockCommandSumInfo>();
            foreach (var item in sumCommandInfos)
            {
                if (item.Command_status == "3" && item.Execution_status == "3")
                {
                    continue;
                }
                else if (item.Command_status == "4" || item.Command_status == "6")
                {
                    continue;
                }
                else if (item.Command_status == "5" && item.Command_qty == item.Cancel_qty + item.Execution_qty)
                {
                    continue;
                }
                else
                {
                    item.CommandMsg = $"指令启用发送中...";
                    infos.Add(item);
                }
            }
            if (infos.Count <= 0)
            {
                Alert("所选记录不满足启用条件");
                return;
            }
            DoCommandOperate(infos, CommandOperate.启用);
        }

        /// <summary>
        /// 启用--启用
        /// </summary>
        protected void Start(IEnumerable<StockCommandInfo> commandInfos)
        {
            // Only detail rows with status "7" qualify, which is exactly the status the detail
            // pause methods skip.
            if (commandInfos == null || commandInfos.Count() == 0)
            {
                Alert("请先选择指令");
                return;
            }
            List<StockCommandInfo> infos = new List<StockCommandInfo>();
            foreach (var item in commandInfos)
            {
                if (item.Command_status == "7")
                {
                    StockCommandInfo info = new StockCommandInfo(item);
                    info.CommandMsg = $"指令启用发送中";
                    infos.Add(info);
                }
            }
            if (infos.Count == 0)
            {
                Alert("可启用指令数为0!");
                return;
            }
            DoCommandOperate(infos, CommandOperate.启用);
        }
        #endregion
        #region 通用发送，负责弹窗
        /// <summary>
        /// Sets the securities or futures flags on both dialogs from isSecu. If the user declines,
        /// the method returns with the selection kept. On confirmation, the hint dialog receives
        /// the same list that was confirmed, and the grid selection is cleared afterwards.
        /// </summary>
        private void DoCommandOperate(List<StockCommandInfo> operateList, CommandOperate commandOperate, bool isSecu = true)
        {
            LDStockCommandConfirmViewModel<StockCommandInfo> viewModel = new LDStockCommandConfirmViewModel<StockCommandInfo>();
            viewModel.IsStock = isSecu;
            viewModel.IsFutu = !isSecu;
            viewModel.ShowConfirm(operateList, GetCommandOperateName(commandOperate));
            bool? ret = ShowDialog<LDStockCommandConfirmView>(viewModel, null);

            if (!(ret.HasValue && ret.Value))//如果确认框取消,直接返回.
            {
                return;
            }
            LDStockCommandHintViewModel<StockCommandInfo> hintViewModel = new LDStockCommandHintViewModel<StockCommandInfo>();
            hintViewModel.IsStock = isSecu;
            hintViewModel.IsFutu = !isSecu;
            hintViewModel.ShowHint(operateList, commandOperate, 0, 0);
            ShowDialog<LDStockCommandHintView>(hintViewModel, null);
            hintViewModel = null;
            UnSelected();
        }

        /// <summary>
        /// Product switch variant: no securities or futures flags are set, and the product switch
        /// confirm and hint views are used.
        /// </summary>
        private void DoCommandOperate(List<ProductSwitchCommandInfo> operateList, CommandOperate commandOperate)
        {
            LDProductSwitchCommandConfirmViewModel<ProductSwitchCommandInfo> viewModel = new LDProductSwitchCommandConfirmViewModel<ProductSwitchCommandInfo>();
            viewModel.ShowConfirm(operateList, GetCommandOperateName(commandOperate));
            bool? ret = ShowDialog<LDProductSwitchCommandConfirmView>(viewModel, null);

            if (!(ret.HasValue && ret.Value))//如果确认框取消,直接返回.
            {
                return;
            }
            LDStockCommandHintViewModel<ProductSwitchCommandInfo> hintViewModel = new LDStockCommandHintViewModel<ProductSwitchCommandInfo>();
            hintViewModel.ShowHint(operateList, commandOperate, 0, 0);
            ShowDialog<LDProductSwitchCommandHintView>(hintViewModel, null);
            hintViewModel = null;
            UnSelected();
        }

        /// <summary>
        /// After confirmation, the hint dialog receives the edited StockModifyCommandInfo list from
        /// GetNewCommandInfo rather than operateList, always as a 修改 operation.
        /// </summary>
        private void DoCommandModify(List<StockCommandInfo> operateList, int total, int counts, bool isSecu = true)
        {
            LDStockCommandModifyConfirmViewModel<StockCommandInfo> viewModel = new LDStockCommandModifyConfirmViewModel<StockCommandInfo>();
            viewModel.IsStock = isSecu;
            viewModel.IsFutu = !isSecu;
            viewModel.ShowCommandInfos(operateList, total, counts, true);
            bool? ret = ShowDialog<LDStockCommandModifyConfirmView>(viewModel, null);

            if (!(ret.HasValue && ret.Value))//如果确认框取消,直接返回.
                return;

            LDStockCommandHintViewModel<StockModifyCommandInfo> hintViewModel = new LDStockCommandHintViewModel<StockModifyCommandInfo>();
            hintViewModel.IsStock = isSecu;
            hintViewModel.IsFutu = !isSecu;
            hintViewModel.ShowHint(viewModel.GetNewCommandInfo(), CommandOperate.修改, 0, 0);
            ShowDialog<LDStockCommandHintView>(hintViewModel, null);
            hintViewModel = null;
            UnSelected();
        }
        /// <summary>
        /// The operation is passed through: 下达 from DealIncomeCommand and 修改 from Modify. No
        /// securities or futures flags are set.
        /// </summary>
        private void DoIncomeCommandModify(List<StockCommandInfo> operateList, int total, int counts, CommandOperate operate)
        {
            LDIncomeSwapCommandConfirmViewModel viewModel = new LDIncomeSwapCommandConfirmViewModel();
            viewModel.ShowCommandInfos(operateList, total, counts, operate, true);
            bool? ret = ShowDialog<LDIncomeSwapCommandConfirmView>(viewModel, null);

            if (!(ret.HasValue && ret.Value))//如果确认框取消,直接返回.
                return;

            LDStockCommandHintViewModel<StockModifyCommandInfo> hintViewModel = new LDStockCommandHintViewModel<StockModifyCommandInfo>();
            hintViewModel.ShowHint(viewModel.GetNewCommandInfo(), operate, 0, 0);
            ShowDialog<LDStockCommandHintView>(hintViewModel, null);
            hintViewModel = null;
            UnSelected();
        }

        /// <summary>
        /// 文件单操作执行
        /// </summary>
        private void DoCommandOperate(List<StockCommandSumInfo> infos, CommandOperate commandOperate)
        {
            // Summary-row variant, used by the pause, pause-and-cancel and start summary
            // overloads, with the summary confirm and hint views.
            LDStockCommandConfirmViewModel<StockCommandSumInfo> viewModel = new LDStockCommandConfirmViewModel<StockCommandSumInfo>();
            viewModel.ShowConfirm(infos, GetCommandOperateName(commandOperate));
            bool? ret = ShowDialog<LDStockCommandSumConfirmView>(viewModel, null);

            if (!(ret.HasValue && ret.Value))//如果确认框取消,直接返回.
                return;

            LDStockCommandHintViewModel<StockCommandSumInfo> hintViewModel = new LDStockCommandHintViewModel<StockCommandSumInfo>();
            hintViewModel.ShowHint(infos, commandOperate, 0, 0);
            ShowDialog<LDStockCommandSumHintView>(hintViewModel, null);
            hintViewModel = null;
            UnSelected();
        }

        /// <summary>
        /// Gives the label shown in confirm dialogs. 启用 is labelled "重启", and any value without a
        /// case yields an empty string.
        /// </summary>
        string GetCommandOperateName(CommandOperate commandOperate)
        {
            switch (commandOperate)
            {
                case CommandOperate.下达:
                    return "下达";
                case CommandOperate.撤销:
                    return "撤销";
                case CommandOperate.暂停:
                    return "暂停";
                case CommandOperate.暂停并撤单:
                    return "暂停并撤单";
                case CommandOperate.启用:
                    return "重启";
                case CommandOperate.修改:
                    return "修改";
                default:
                    return "";
            }
        }
        #endregion
    }
}

/*
 * Turns grid selections into order requests for the trading dialogs: cancel, modify, top-up,
 * reverse, copy, and order-to-instruction. A selection is either summary rows (StockOrderSumInfo,
 * one per batch) or single orders (OrderInfo). Each batch action follows the same path: it rejects
 * an empty selection, counts and skips rows that CanOperation refuses, and expands summary rows
 * into child OrderData by Batch_no and status. It then wraps each child in an OrderInfo carrying a
 * status message. Next comes a confirm dialog, and only a true result leads to a hint dialog that
 * receives the final list. When nothing survives the filters, OperateAlter uses the refused count
 * to choose the alert, and alerts raised after filtering go through Dispatcher.Invoke.
 */
using WELVAVEX.Client.Commom.BaseDataTypes;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.batchoperatororder;
using WELVAVEX.Client.TradingInfo.NewDialogViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Grid view model for order grids. TInfo rows wrap TDC items, but the summary-row actions read
    /// child orders from the shared DC order stores rather than from the grid rows.
    /// </summary>
    public class BaseOrderViewModelEx<TInfo, TDC> : BaseGridViewModelEx<TInfo, TDC>
            where TInfo : BaseSelectBindModel<TDC>
            where TDC : INotifyDataChanged
    {
        /// <summary>
        /// Adds no state of its own. The Dispatcher, EventAggregator, _clientType and ConfigType
        /// used below are inherited members.
        /// </summary>
        public BaseOrderViewModelEx(BaseGridViewModelInitParam param) : base(param)
        {            
        }

        #region Command

        /// <summary>
        /// Backing field for the copy command. It is built on first read and then reused for every
        /// later read.
        /// </summary>
        System.Windows.Input.ICommand _copyOrderSendCMD;

        public System.Windows.Input.ICommand CopyOrderSendCMD
        {
            get
            {
                if (this._copyOrderSendCMD == null)
                {
                    // The command is typed on StockOrderSumInfo, so the bound command parameter
                    // must be a summary row; each execution forwards it to DoCopyOrderSendCMD.
                    this._copyOrderSendCMD = new Microsoft.Practices.Prism.Commands.DelegateCommand<StockOrderSumInfo>(this.DoCopyOrderSendCMD);
                }
                return this._copyOrderSendCMD;
            }
        }


        /// <summary>
        /// Publishes the selected summary row as a copy-order event. Rows whose Exchange_no is one
        /// of the two outside exchange codes use the NewGetCopyHKOrderInfo args and their event
        /// type. Every other exchange uses the NewGetCopyOrderInfo args. A null row does nothing.
        /// </summary>
        void DoCopyOrderSendCMD(StockOrderSumInfo baseOrderInfo)
        {
            if (baseOrderInfo != null)
            {
                string msg = "";

                if (baseOrderInfo.Exchange_no == (int)enumExchange.OutsideGerneral || baseOrderInfo.Exchange_no == (int)enumExchange.OutsideFuture)
                {
                    // The builder signals failure by returning null and filling msg through ref;
                    // that text becomes the alert and nothing is published.
                    var args = baseOrderInfo.NewGetCopyHKOrderInfo(ref msg);
                    if (args == null)
                    {
                        Alert(msg);
                        return;
                    }
                    // The client type is written onto the args before publishing, so subscribers
                    // receive it together with the order data.
                    args.ClientType = this._clientType;
                    // Prism delivers this only to subscribers of this exact args type, which
                    // differs between the two branches.
                    EventAggregator.GetEvent<PubSubEvent<CopyStockSumHKOrderToDoHKOrderArgs>>().Publish(args);
                }
                else
                {
                    var args = baseOrderInfo.NewGetCopyOrderInfo(ref msg);
                    if (args == null)
                    {
                        Alert(msg);
                        return;
                    }
                    args.ClientType = this._clientType;
                    // Same publish step for non-outside exchanges, using the plain sum-order copy
                    // args type.
                    EventAggregator.GetEvent<PubSubEvent<CopySumOrderDoOrderEventArgs>>().Publish(args);
                }
            }
        }
        #endregion

        /// <summary>
        /// Decides whether the logged-in operator may act on a summary row. A row placed by the
        /// current operator returns true. A row placed by another operator on the allowed list is
        /// logged as a warning and returns CanOrderOrther from ConfigCenter. A row placed by
        /// another operator not on the list returns false. Example: logged in as 1001 with allowed
        /// list {1002}, a row by 1001 gives true, one by 1002 gives the config flag, and one by
        /// 1003 gives false.
        /// </summary>
        public bool CanOperation(StockOrderSumInfo orderInfo)
        {
            // The allowed list is fetched on every call, so a batch loop fetches it once per
            // selected row.
            var AllowOperOporNoList = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (orderInfo.Operator_no != DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && AllowOperOporNoList.Contains(orderInfo.Operator_no))
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Warn("正在操作非本机构的订单，订单批号为：" + orderInfo.Batch_no + "，本机构操作员为：" + DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no + "，订单的操作员编号为：" + orderInfo.Operator_no);
                // This is the only branch that depends on configuration; with CanOrderOrther off,
                // a user can act only on their own orders.
                return DataCenter.ConfigCenter.Instance.CanOrderOrther;
            }
            else if (orderInfo.Operator_no != DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && !AllowOperOporNoList.Contains(orderInfo.Operator_no))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same three-way rule as the summary-row overload, applied to one order. It is virtual, so
        /// a derived grid can change the rule used by CancelOrder, ModifyOrder and the OrderInfo
        /// overload of AdditionalOrder.
        /// </summary>
        public virtual bool CanOperation(OrderInfo orderInfo)
        {
            var AllowOperOporNoList = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (orderInfo.Operator_no != DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && AllowOperOporNoList.Contains(orderInfo.Operator_no))
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Warn("正在操作非本机构的订单，订单批号为：" + orderInfo.Batch_no + "，本机构操作员为：" + DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no + "，订单的操作员编号为：" + orderInfo.Operator_no);
                return DataCenter.ConfigCenter.Instance.CanOrderOrther;
            }
            else if (orderInfo.Operator_no != DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && !AllowOperOporNoList.Contains(orderInfo.Operator_no))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cancels the still-open child orders of the selected summary rows. isSecu picks the
        /// securities store (true) or the futures store (false). A child qualifies when its BatchNo
        /// matches the row and its status is New, Accepted, ParFilled, Suspended or Queued.
        /// Children in any other status are left out without a message.
        /// </summary>
        public void CancelSumOrder(IEnumerable<StockOrderSumInfo> sumOrderInfos, bool isSecu = true)
        {
            // Count() enumerates the selection, and the loop and OperateAlter enumerate it again,
            // so the caller should pass a collection that gives the same rows each time.
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            // cancelList collects the orders to send, otherCount counts rows refused by
            // permission, and isHengTouOrder records whether any child was held back by the broker
            // check.
            var cancelList = new List<OrderInfo>();
            int otherCount = 0;
            bool isHengTouOrder = false;

            foreach (var sumOrder in sumOrderInfos)
            {
                // A refused row is only counted, so one foreign row does not block the rest of the
                // selection.
                if (!CanOperation(sumOrder))
                {
                    otherCount++;
                    continue;
                }

                IEnumerable<OrderData> orderInfos;

                // The Where query is lazy; it runs against the store once, when the inner foreach
                // enumerates it.
                if (isSecu)
                    orderInfos = DC.OrderDC.Secu.AllData().Where(
                                                p => p.BatchNo == sumOrder.Batch_no &&
                                                (p.Status == enumOrderRemainStatus.New ||
                                                p.Status == enumOrderRemainStatus.Accepted ||
                                                p.Status == enumOrderRemainStatus.ParFilled ||
                                                p.Status == enumOrderRemainStatus.Suspended ||
                                                p.Status == enumOrderRemainStatus.Queued));
                else
                    orderInfos = DC.OrderDC.Futu.AllData().Where(
                                               p => p.BatchNo == sumOrder.Batch_no &&
                                               (p.Status == enumOrderRemainStatus.New ||
                                               p.Status == enumOrderRemainStatus.Accepted ||
                                               p.Status == enumOrderRemainStatus.ParFilled ||
                                               p.Status == enumOrderRemainStatus.Suspended ||
                                               p.Status == enumOrderRemainStatus.Queued));

                foreach (var info in orderInfos)
                {
                    // Each qualifying child becomes an OrderInfo whose OrderMsg shows the cancel
                    // as being sent.
                    var orderinfo = new OrderInfo(info) { OrderMsg = "撤单发送中" };

                    // A StrategyId of 0 skips the lookup. Otherwise the strategy is found, and if
                    // its StrategyExecBroker equals the checked broker string, the child is left
                    // out of cancelList.
                    if (info.StrategyId != 0)
                    {
                        StrategyData strategy = DC.StrategyDC.Ins.FastFindFirst(info.StrategyId);
                        if (strategy != null && strategy.StrategyExecBroker == "hengtouPB01")
                        {
                            orderinfo.OrderMsg = "恒投PB算法子单暂不能撤单！";
                            isHengTouOrder = true;
                            // continue moves to the next child of the same row. The flag leads to
                            // a single alert after the loop instead of one alert per held-back
                            // child.
                            continue;
                        }
                    }

                    cancelList.Add(orderinfo);
                }
            }

            // Nothing is left to cancel, so OperateAlter compares the selection size with
            // otherCount to choose between the permission alert and the generic alert.
            if (cancelList.Count == 0)
            {
                OperateAlter(sumOrderInfos, otherCount);
                return;
            }

            // The held-back alert is shown, but the method still goes on to cancel the children
            // that passed.
            if (isHengTouOrder)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("恒投PB算法子单暂不能撤单！");
                }));
            }

            #region 撤单前二次确认
            //是否启动撤单确认配置
            if (ConfigCenter.Instance.GetConfigBool(this.ConfigType, "is_befor_cancel_confirm", true))
            {
                // Reached only when the is_befor_cancel_confirm setting is on; true is passed as
                // the default when reading it. The confirm model gets the list and its count.
                LDStockCancelConfirmViewModel confirmModel = new LDStockCancelConfirmViewModel();
                confirmModel.ShowOrderInfoRsps(cancelList, cancelList.Count(), isSecu);
                var resp = this.ShowDialog<StockCancelConfirmView>(confirmModel);
                // ShowDialog gives false or null when the user does not confirm, and either one
                // abandons the whole cancel.
                if (resp != true)
                {
                    return;
                }
            }
            #endregion

            // The hint dialog receives the final list. IsStock tells it whether these are
            // securities or futures orders.
            var hintViewModel = new LDStockCancelHintViewModel();
            hintViewModel.IsStock = isSecu;
            hintViewModel.ShowOrderInfoRsps(cancelList);
            base.ShowDialog<StockCancelHintView>(hintViewModel);
            hintViewModel = null;            
            // The selection is cleared only on this path; every early return leaves the grid
            // selection as it was.
            this.UnSelected();
        }

        /// <summary>
        /// Cancels selected single orders, testing each row's own OrderStatus instead of re-reading
        /// the store. Rows outside the open statuses are dropped without being added to otherCount.
        /// If nothing remains, they therefore lead to the generic alert rather than the permission
        /// alert.
        /// </summary>
        public void CancelOrder(IEnumerable<OrderInfo> orderInfos, bool isSecu = true)
        {
            if (orderInfos == null || orderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            var cancelList = new List<OrderInfo>();
            int otherCount = 0;
            bool isHengTouOrder = false;

            foreach (OrderInfo o in orderInfos)
            {
                if (!CanOperation(o))
                {
                    otherCount++;
                    continue;
                }
                // Same five open statuses as CancelSumOrder: New, Accepted, ParFilled, Suspended
                // and Queued.
                if (o.OrderStatus == enumOrderRemainStatus.New ||
                    o.OrderStatus == enumOrderRemainStatus.Accepted ||
                    o.OrderStatus == enumOrderRemainStatus.ParFilled ||
                    o.OrderStatus == enumOrderRemainStatus.Suspended ||
                    o.OrderStatus == enumOrderRemainStatus.Queued)
                {
                    var orderinfo = new OrderInfo(o);
                    orderinfo.OrderMsg = "撤单发送中";

                    // Strategy children routed to the checked broker are skipped and flagged, as
                    // in CancelSumOrder.
                    if (o.Strategy_id != 0)
                    {
                        StrategyData strategy = DC.StrategyDC.Ins.FastFindFirst(o.Strategy_id);
                        if (strategy != null && strategy.StrategyExecBroker == "hengtouPB01")
                        {
                            orderinfo.OrderMsg = "恒投PB算法子单暂不能撤单！";
                            isHengTouOrder = true;
                            continue;
                        }
                    }

                    cancelList.Add(orderinfo);
                }
            }

            if (cancelList.Count == 0)
            {
                OperateAlter(orderInfos, otherCount);
                return;
            }

            if (isHengTouOrder)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("恒投PB算法子单暂不能撤单！");
                }));
            }

            #region 撤单前二次确认
            //是否启动撤单确认配置
            if (ConfigCenter.Instance.GetConfigBool(this.ConfigType, "is_befor_cancel_confirm", true))
            {
                // The confirm step and the hint step below match CancelSumOrder, including the
                // config switch and the selection reset at the end.
                LDStockCancelConfirmViewModel confirmModel = new LDStockCancelConfirmViewModel();
                confirmModel.ShowOrderInfoRsps(cancelList, cancelList.Count(), isSecu);
                var resp = this.ShowDialog<StockCancelConfirmView>(confirmModel);
                if (resp != true)
                {
                    return;
                }
            }
            #endregion

            var hintViewModel = new LDStockCancelHintViewModel();
            hintViewModel.IsStock = isSecu;
            hintViewModel.ShowOrderInfoRsps(cancelList);
            base.ShowDialog<StockCancelHintView>(hintViewModel);
            hintViewModel = null;            
            this.UnSelected();
        }

        /// <summary>
        /// Cancels one order. It first runs its own permission, status and broker checks and then a
        /// yes/no prompt. It then calls OrderInfo.DoCancel with ReceviedOrderCancel as the result
        /// callback. A non-empty tips replaces the default order summary in the prompt, and a null
        /// order returns silently.
        /// </summary>
        public void CancelSingleOrder(OrderInfo orderInfo, string tips = null)
        {
            if (orderInfo == null)
            {
                return;
            }
            var AllowOperOporNoList = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // This rule reads CanOrderOrther first, unlike CanOperation. With the flag on, the
            // order's operator must be on the allowed list, even when it is the current operator.
            // With the flag off, the order's operator must be the current operator. Example: flag
            // on, list {1002}, an order by 1001 is refused.
            if ((Client.DataCenter.ConfigCenter.Instance.CanOrderOrther && !AllowOperOporNoList.Contains(orderInfo.Operator_no)) ||
                (!Client.DataCenter.ConfigCenter.Instance.CanOrderOrther && orderInfo.Operator_no != DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("非本操作员下达订单，无法进行操作!");
                }));
                return;

            }
            // Any status outside the open set ends the method with an alert, before the strategy
            // lookup or the prompt.
            if (orderInfo.OrderStatus != enumOrderRemainStatus.New &&
                orderInfo.OrderStatus != enumOrderRemainStatus.Accepted &&
                orderInfo.OrderStatus != enumOrderRemainStatus.ParFilled &&
                orderInfo.OrderStatus != enumOrderRemainStatus.Suspended &&
                orderInfo.OrderStatus != enumOrderRemainStatus.ParFilled &&
                orderInfo.OrderStatus != enumOrderRemainStatus.Queued)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("所选记录不符合撤单要求！");
                }));
                return;
            }
            if (orderInfo.Strategy_id != 0)
            {
                StrategyData strategy = DC.StrategyDC.Ins.FastFindFirst(orderInfo.Strategy_id);
                if (strategy != null && strategy.StrategyExecBroker == "hengtouPB01")
                {
                    // Unlike the batch methods, the held-back message is written onto the caller's
                    // own order object.
                    orderInfo.OrderMsg = "恒投PB算法子单暂不能撤单！";
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Alert("恒投PB算法子单暂不能撤单！");
                    }));
                    return;
                }
            }
            string strMsg = string.Empty;
            if (!string.IsNullOrEmpty(tips))
            {
                strMsg = tips;
            }
            else
            {
                // Default prompt text: order id, stock code, the direction name looked up in the
                // data dictionary under order_dir by the direction's numeric value, and the
                // original volume. Each line ends with a tab and a newline.
                strMsg = "订单编号：" + orderInfo.OrderId + "\t\n";
                strMsg = strMsg + "证券代码：" + orderInfo.StockCode + "\t\n";
                strMsg = strMsg + "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", ((int)orderInfo.Direction).ToString()) + "\t\n";
                strMsg = strMsg + "订单数量：" + orderInfo.VolumeTotalOriginal + "\t\n";
            }
            var str = "您确认要撤销该笔订单吗?";
            // Any answer other than true from ConfirmObject leaves the order untouched.
            if (this.ConfirmObject(this.CreateStackPanel(str, strMsg), "提示") != true)
            {
                return;
            }
            WELVAVEX.Client.Commom.LogHelper.Logger.Info("撤销订单" + orderInfo.OrderId + " " + orderInfo.Batch_no);
            // The cancel is logged with order id and batch number before sending. The outcome
            // arrives later through ReceviedOrderCancel.
            orderInfo.DoCancel(this.ReceviedOrderCancel);
        }
        /// <summary>
        /// Completion callback handed to DoCancel. On success it shows the sent alert. On failure
        /// it shows obj's OrderMsg when obj is an OrderInfo, and a generic failure alert otherwise.
        /// Every alert runs through Dispatcher.Invoke, which executes it on the UI thread and waits
        /// for it to finish.
        /// </summary>
        public void ReceviedOrderCancel(bool IsSuccess, object obj)
        {
            if (IsSuccess)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("撤单请求发送成功！");
                }));
            }
            else
            {
                var order = obj as OrderInfo;
                if (order != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Alert(order.OrderMsg);
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Alert("撤销请求发送失败！");
                    }));
                }
            }
        }

        /// <summary>
        /// Prepares modified copies of the selected single orders under fresh batch numbers. It
        /// shows the modify confirm dialog and passes the edited orders to the modify hint dialog.
        /// </summary>
        public void ModifyOrder(IEnumerable<OrderInfo> orderInfos, bool isSecu = true)
        {
            if (orderInfos == null || orderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            var modifyList = new List<OrderInfo>();
            int otherCount = 0;

            // Orders are grouped by original Batch_no so that each group shares one fresh batch
            // number. For selected orders from batches 10, 10 and 12, two numbers are drawn, and
            // both batch-10 orders get the first.
            var batchNos = orderInfos.Select(o => o.Batch_no).Distinct().ToList();

            bool isHengTouOrder = false;

            foreach (var batchNo in batchNos)
            {
                // A number is drawn for each distinct batch before its orders are filtered, so a
                // batch whose orders are all refused still uses one.
                var id = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Order_Batch_no);
                // The inner loop rescans the whole selection for every batch and keeps only the
                // orders of the current batch.
                foreach (var info in orderInfos)
                {
                    if (info.Batch_no != batchNo)
                        continue;

                    if (!CanOperation(info))
                    {
                        otherCount++;
                        continue;
                    }

                    // Broker-checked strategy children are skipped here, before the status test,
                    // and no message is set on them.
                    if (info.Strategy_id != 0)
                    {
                        StrategyData strategy = DC.StrategyDC.Ins.FastFindFirst(info.Strategy_id);
                        if (strategy != null && strategy.StrategyExecBroker == "hengtouPB01")
                        {
                            isHengTouOrder = true;
                            continue;
                        }
                    }

                    // Modify accepts New, Accepted, ParFilled and Suspended only. Queued orders,
                    // which the cancel methods accept, are left out.
                    if (info.OrderStatus == enumOrderRemainStatus.New ||
                        info.OrderStatus == enumOrderRemainStatus.Accepted ||
                        info.OrderStatus == enumOrderRemainStatus.ParFilled ||
                        info.OrderStatus == enumOrderRemainStatus.Suspended)
                    {
                        // The order is re-read by OrderId from the securities store, and from the
                        // futures store when isSecu is false. The copy therefore reflects store
                        // data rather than the grid row.
                        OrderData orderBase = DC.OrderDC.Secu.FastFindFirst(info.OrderId);
                        if (!isSecu)
                        {
                            orderBase = DC.OrderDC.Futu.FastFindFirst(info.OrderId);
                        }
                        var orderInfo = new OrderInfo(orderBase) { OrderMsg = "订单发送中" };
                        if (!isSecu)
                        {
                            // Futures copies get a minimum unit of 1 and start with the full
                            // original quantity as the new volume.
                            orderInfo.MinUnit = 1;
                            orderInfo.NewOrderVolume = orderBase.OrderQty;
                        }
                        // The fresh batch number replaces the original one on the copy.
                        orderInfo.Batch_no = id;
                        modifyList.Add(orderInfo);
                    }
                }
            }

            if (modifyList.Count == 0)
            {
                OperateAlter(orderInfos, otherCount);
                return;
            }

            if (isHengTouOrder)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("恒投PB算法子单暂不能撤单！");
                }));
            }

            #region 改单二次确认
            var confirmViewModel = new LDStockModifyConfirmViewModel(false);
            confirmViewModel.IsStock = isSecu;
            // Multi-account clients get both IsNewAccount and IsNewDir, and multi-trader clients
            // get only IsNewAccount. Futures hide the price type.
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount || _clientType == Commom.Enums.ClientType.WinStockMultiTrader)
            {
                confirmViewModel.IsNewAccount = true;
            }
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount)
            {
                confirmViewModel.IsNewDir = true;
            }
            if (!isSecu)
            {
                confirmViewModel.IsShowPriceType = Visibility.Collapsed;
            }
            confirmViewModel.ShowOrderInfoRsps(modifyList, modifyList.Count());
            var result = this.ShowDialog<StockModifyConfirmView>(confirmViewModel);
            // UnInit runs right after the dialog closes and before the result is tested, so it
            // runs whether or not the user confirmed. GetNewOrderInfo is still read afterwards.
            confirmViewModel.UnInit();
            if (result != true)
            {
                return;
            }
            #endregion

            // The confirm model supplies the edited orders that the hint dialog receives.
            var newOrderInfo = confirmViewModel.GetNewOrderInfo();

            var hintViewModel = new LDStockModifyHintViewModel();
            hintViewModel.IsStock = isSecu;
            hintViewModel.ShowOrderInfoRsps(newOrderInfo);
            base.ShowDialog<StockModifyHintView>(hintViewModel);
            hintViewModel = null;
        }

        /// <summary>
        /// Modifies the open children of the selected summary rows. One batch number is drawn up
        /// front, and batchNo starts as the first row's batch. A new number is drawn whenever a
        /// child's Batch_no differs from the last one tracked, so the children of each original
        /// batch share a fresh number.
        /// </summary>
        public void ModifySumOrder(IEnumerable<StockOrderSumInfo> sumOrderInfos, bool isSecu = true)
        {
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }
            int id = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Order_Batch_no);

            var modifyList = new List<OrderInfo>();
            int otherCount = 0;

            // The selection is known to be non-empty here, so FirstOrDefault returns the first
            // row.
            int batchNo = sumOrderInfos.FirstOrDefault().Batch_no;

            bool isHengTouOrder = false;

            foreach (var order in sumOrderInfos)
            {
                if (!CanOperation(order))
                {
                    otherCount++;
                    continue;
                }

                List<OrderData> orderBaseList = new List<OrderData>();
                if (isSecu)
                {
                    orderBaseList = DC.OrderDC.Secu.AllData().Where(p => p.BatchNo == order.Batch_no && (p.Status == enumOrderRemainStatus.New ||
                        p.Status == enumOrderRemainStatus.Accepted ||
                        p.Status == enumOrderRemainStatus.ParFilled ||
                        p.Status == enumOrderRemainStatus.Suspended ||
                        p.Status == enumOrderRemainStatus.Queued)).ToList();

                }
                else
                {
                    orderBaseList = DC.OrderDC.Futu.AllData().Where(p => p.BatchNo == order.Batch_no && (p.Status == enumOrderRemainStatus.New ||
                         p.Status == enumOrderRemainStatus.Accepted ||
                         p.Status == enumOrderRemainStatus.ParFilled ||
                         p.Status == enumOrderRemainStatus.Suspended ||
                         p.Status == enumOrderRemainStatus.Queued)).ToList();
                }
                foreach (var orderB in orderBaseList)
                {
                    var orderInfo = new OrderInfo(orderB) { OrderMsg = "订单发送中" };
                    if (!isSecu)
                    {
                        orderInfo.MinUnit = 1;
                        orderInfo.NewOrderVolume = orderB.OrderQty;
                    }
                    // Example: rows for batches 10 then 12, with id first drawn as 500. Batch-10
                    // children get 500. The first batch-12 child differs from 10, so a new id such
                    // as 501 is drawn and batchNo becomes 12.
                    if (orderInfo.Batch_no != batchNo)
                    {
                        id = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Order_Batch_no);
                        batchNo = orderInfo.Batch_no;
                    }
                    // The broker check comes after the batch tracking, so a skipped child can
                    // still cause a new number to be drawn.
                    if (orderB.StrategyId != 0)
                    {
                        StrategyData strategy = DC.StrategyDC.Ins.FastFindFirst(orderB.StrategyId);
                        if (strategy != null && strategy.StrategyExecBroker == "hengtouPB01")
                        {
                            orderInfo.OrderMsg = "恒投PB算法子单暂不能撤单！";
                            isHengTouOrder = true;
                            continue;
                        }
                    }

                    orderInfo.Batch_no = id;
                    modifyList.Add(orderInfo);
                }
            }

            if (modifyList.Count == 0)
            {
                OperateAlter(sumOrderInfos, otherCount);
                return;
            }

            if (isHengTouOrder)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("恒投PB算法子单暂不能撤单！");
                }));
            }

            #region 改单二次确认
            var confirmViewModel = new LDStockModifyConfirmViewModel(false);
            confirmViewModel.IsStock = isSecu;
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount || _clientType == Commom.Enums.ClientType.WinStockMultiTrader)
            {
                confirmViewModel.IsNewAccount = true;
            }
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount)
            {
                confirmViewModel.IsNewDir = true;
            }
            if (!isSecu)
            {
                confirmViewModel.IsShowPriceType = Visibility.Collapsed;
            }
            confirmViewModel.ShowOrderInfoRsps(modifyList, modifyList.Count());
            var result = this.ShowDialog<StockModifyConfirmView>(confirmViewModel);
            confirmViewModel.UnInit();
            if (result != true)
            {
                return;
            }
            #endregion

            var newOrderInfos = confirmViewModel.GetNewOrderInfo();
            // If no rows are ticked in the confirm dialog, the method ends with an alert instead
            // of opening an empty hint dialog.
            if (newOrderInfos.Count == 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("二次确认框未选中任何记录！");
                }));
                return;
            }

            var hintViewModel = new LDStockModifyHintViewModel();
            hintViewModel.IsStock = isSecu;
            hintViewModel.ShowOrderInfoRsps(newOrderInfos);
            base.ShowDialog<StockModifyHintView>(hintViewModel);
            hintViewModel = null;
        }

        /// <summary>
        /// Builds top-up orders for the unfilled remainder of each permitted summary row's
        /// children. A child qualifies when its OrderQty exceeds its ExecutionQty and the string
        /// form of its Status is "4", "7" or "8". There is no broker check and no new batch number
        /// here.
        /// </summary>
        public void AdditionalOrder(IEnumerable<StockOrderSumInfo> sumOrderInfos, bool isSecu = true)
        {
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            var additionalList = new List<OrderInfo>();
            int otherCount = 0;

            foreach (var order in sumOrderInfos)
            {
                if (!CanOperation(order))
                {
                    otherCount++;
                    continue;
                }

                List<OrderData> orderInfos = new List<OrderData>();
                if (isSecu)
                {
                    orderInfos = DC.OrderDC.Secu.AllData().Where(p => p.BatchNo == order.Batch_no && p.OrderQty > p.ExecutionQty && new string[] { "4", "7", "8" }.Contains(p.Status.ToString())).ToList();
                }
                else
                {
                    orderInfos = DC.OrderDC.Futu.AllData().Where(p => p.BatchNo == order.Batch_no && p.OrderQty > p.ExecutionQty && new string[] { "4", "7", "8" }.Contains(p.Status.ToString())).ToList();
                }
                foreach (var info in orderInfos)
                {
                    var orderInfo = new OrderInfo(info) { OrderMsg = "补单发送中" };
                    if (!isSecu)
                    {
                        orderInfo.MinUnit = 1;
                        // For futures, the top-up volume is the unfilled part: an order of 100
                        // with 30 executed gets 70.
                        orderInfo.NewOrderVolumeForAdditional = info.OrderQty - info.ExecutionQty;
                    }
                    // The account info shown on the summary row is copied onto each child copy.
                    orderInfo.Acco_concat_info = order.Acco_concat_info;
                    additionalList.Add(orderInfo);
                }
            }

            if (additionalList.Count == 0)
            {
                OperateAlter(sumOrderInfos, otherCount);
                return;
            }

            #region 补单二次确认
            // IsStock, the client-type flags and the futures price-type setting are applied the
            // same way as in the modify dialogs.
            var confirmViewModel = new LDStockAdditionalConfirmViewModel(false);
            confirmViewModel.IsStock = isSecu;
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount || _clientType == Commom.Enums.ClientType.WinStockMultiTrader)
            {
                confirmViewModel.IsNewAccount = true;
            }
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount)
            {
                confirmViewModel.IsNewDir = true;
            }
            if (!isSecu)
            {
                confirmViewModel.IsShowPriceType = Visibility.Collapsed;
            }
            confirmViewModel.ShowOrderInfoRsps(additionalList, additionalList.Count());
            var result = this.ShowDialog<StockAdditionalConfirmView>(confirmViewModel);
            confirmViewModel.UnInit();
            if (result != true)
            {
                return;
            }
            #endregion

            var newOrderInfo = confirmViewModel.GetNewOrderInfo();

            var hintViewModel = new LDStockAdditionalHintViewModel();
            hintViewModel.IsStock = isSecu;
            hintViewModel.ShowOrderInfoRsps(newOrderInfo);
            base.ShowDialog<StockAdditionalHintView>(hintViewModel);
            hintViewModel = null;
        }

        /// <summary>
        /// Builds reverse orders from every child of the selected summary rows. Children come from
        /// the securities store only, with no status filter. Batches are renumbered as in
        /// ModifySumOrder, then the reverse confirm and hint dialogs run with
        /// OrderWay.Stock_Opposite.
        /// </summary>
        public void OppositeSumOrder(IEnumerable<StockOrderSumInfo> sumOrderInfos)
        {
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            var batchOperatorAward = new List<OrderInfo>();
            var id = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Order_Batch_no);
            int otherCount = 0;

            int batchNo = sumOrderInfos.FirstOrDefault().Batch_no;

            foreach (var order in sumOrderInfos)
            {
                if (!CanOperation(order))
                {
                    otherCount++;
                    continue;
                }

                var orderBaseList = DC.OrderDC.Secu.AllData().Where(p => p.BatchNo == order.Batch_no);

                foreach (var orderB in orderBaseList)
                {
                    var oppositeOrder = new OrderInfo(orderB) { OrderMsg = "订单发送中" };

                    if (oppositeOrder.Batch_no != batchNo)
                    {
                        id = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Order_Batch_no);
                        batchNo = oppositeOrder.Batch_no;
                    }

                    oppositeOrder.Batch_no = id; ;
                    batchOperatorAward.Add(oppositeOrder);
                }
            }

            if (batchOperatorAward.Count == 0)
            {
                OperateAlter(sumOrderInfos, otherCount);
                return;
            }

            #region 单个订单反向二次确认
            // The confirm model is filled before it is shown. Its GetNewOrderInfo is checked
            // first, so a list with nothing to reverse ends with an alert without opening the
            // dialog.
            var confirmModel = new LDStockOppositeConfirmViewModel(false);
            confirmModel.ShowOrderInfoRsps(batchOperatorAward, batchOperatorAward.Count(), OrderWay.Stock_Opposite);
            if (confirmModel.GetNewOrderInfo().Count() == 0)
            {
                Alert("可执行订单反向的订单数量为0！");
                return;
            }
            var resp = this.ShowDialog<StockOppositeConfirmView>(confirmModel);
            confirmModel.UnInit();
            if (resp != true)
            {
                return;
            }
            #endregion

            // The result is read again after the dialog and checked for zero a second time before
            // the hint dialog.
            var conditionOrderInfo = confirmModel.GetNewOrderInfo();

            if (conditionOrderInfo.Count() == 0)
            {
                Alert("可执行订单反向的订单数量为0！");
                return;
            }

            LDStockOppositeHintViewModel hintViewModel = new LDStockOppositeHintViewModel();
            // The two zero arguments and the OrderWay value are passed straight to the hint model.
            hintViewModel.ShowOrderInfoRsps(conditionOrderInfo, 0, 0, OrderWay.Stock_Opposite);
            base.ShowDialog<StockOppositeHintView>(hintViewModel);
            hintViewModel = null;
        }

        /// <summary>
        /// Same flow as OppositeSumOrder, but with OrderWay.Stock_OppositeStrike and only children
        /// whose Status equals "6", "7" or "5". Both the confirm and hint models receive the strike
        /// mode.
        /// </summary>
        public void OppositeSumStrike(IEnumerable<StockOrderSumInfo> sumOrderInfos)
        {
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            var batchOperatorAward = new List<OrderInfo>();
            var id = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Order_Batch_no);
            int otherCount = 0;

            int batchNo = sumOrderInfos.FirstOrDefault().Batch_no;

            foreach (var order in sumOrderInfos)
            {
                if (!CanOperation(order))
                {
                    otherCount++;
                    continue;
                }

                var orderBaseList = DC.OrderDC.Secu.AllData().Where(p => p.BatchNo == order.Batch_no && (p.Status == "6" || p.Status == "7" || p.Status == "5"));

                foreach (var orderB in orderBaseList)
                {
                    var oppositeOrder = new OrderInfo(orderB) { OrderMsg = "订单发送中" };

                    if (oppositeOrder.Batch_no != batchNo)
                    {
                        id = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DC.BizNoType.Order_Batch_no);
                        batchNo = oppositeOrder.Batch_no;
                    }

                    oppositeOrder.Batch_no = id; ;
                    batchOperatorAward.Add(oppositeOrder);
                }
            }

            if (batchOperatorAward.Count == 0)
            {
                OperateAlter(sumOrderInfos, otherCount);
                return;
            }

            #region 单个订单反向二次确认
            var confirmModel = new LDStockOppositeConfirmViewModel(false);
            confirmModel.ShowOrderInfoRsps(batchOperatorAward, batchOperatorAward.Count(), OrderWay.Stock_OppositeStrike);
            if (confirmModel.GetNewOrderInfo().Count() == 0)
            {
                Alert("可执行订单反向的订单数量为0！");
                return;
            }
            var resp = this.ShowDialog<StockOppositeConfirmView>(confirmModel);
            confirmModel.UnInit();
            if (resp != true)
            {
                return;
            }
            #endregion

            var conditionOrderInfo = confirmModel.GetNewOrderInfo();
            if (conditionOrderInfo.Count() == 0)
            {
                Alert("可执行成交反向的订单数量为0！");
                return;
            }

            LDStockOppositeHintViewModel hintViewModel = new LDStockOppositeHintViewModel();
            hintViewModel.ShowOrderInfoRsps(conditionOrderInfo, 0, 0, OrderWay.Stock_OppositeStrike);
            base.ShowDialog<StockOppositeHintView>(hintViewModel);
            hintViewModel = null;
        }

        /// <summary>
        /// Turns children of the selected summary rows into order-to-instruction entries, with no
        /// CanOperation check. Children that already carry a CommandBatchNo are refused, and so are
        /// strategy children before 15:00 today. The rest go to a multi-select confirm dialog and
        /// then a hint dialog.
        /// </summary>
        public void Order2Command(IEnumerable<StockOrderSumInfo> sumOrderInfos)
        {
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请选中需要指令补录的订单");
                return;
            }

            var batchOperatorAward = new List<OrderInfo>();

            // The cut-off is 15:00:00 of the current local date; before it, strategy children are
            // refused.
            DateTime timeInSecondPer = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 15, 0, 0);
            string msg = string.Empty;
            foreach (var order in sumOrderInfos)
            {
                var orderBaseList = DC.OrderDC.Secu.AllData().Where(p => p.BatchNo == order.Batch_no);

                foreach (var orderB in orderBaseList)
                {
                    if (orderB.CommandBatchNo != 0)
                    {

                        // The Contains check keeps each refusal reason in msg only once, however
                        // many orders hit it.
                        if (!msg.Contains("已经补录过的订单无法补录"))
                        {
                            msg += "已经补录过的订单无法补录！\n";
                        }
                    }
                    else if (orderB.StrategyId != 0 && DateTime.Now < timeInSecondPer)
                    {

                        Commom.LogHelper.Logger.Warn("盘中订单汇总处无法补录策略子单！订单id为：" + orderB.OrderId);
                        if (!msg.Contains("盘中订单汇总处无法对策略子单指令补录！"))
                        {
                            msg += "盘中订单汇总处无法对策略子单指令补录！\n";
                        }
                    }
                    else
                    {
                        var OrderInfo = new OrderInfo(orderB);

                        // For a strategy child, the volumes come from its strategy record
                        // (strategy quantity, executed quantity and withdrawn quantity), each cast
                        // to long. If the strategy is not found, the copied values stay as they
                        // are. Without a strategy, only VolumeRemain is set, to the order
                        // quantity.
                        if (orderB.StrategyId != 0)
                        {
                            StrategyData strategy = DC.StrategyDC.Ins.FastFindFirst(orderB.StrategyId);
                            if (strategy != null)
                            {
                                OrderInfo.VolumeTotalOriginal = (long)strategy.StrategyQty;
                                OrderInfo.VolumeRemain = (long)strategy.ExecutionQty;
                                OrderInfo.CancelAmount = (long)strategy.StrategyWtdrawQty;
                            }
                        }
                        else
                        {
                            OrderInfo.VolumeRemain = (long)orderB.OrderQty;
                        }

                        OrderInfo.OrderMsg = "指令补录准备发送";
                        batchOperatorAward.Add(OrderInfo);
                    }
                }
            }

            // msg is shown only when nothing qualified; when at least one order goes forward, the
            // refusals are not reported.
            if (batchOperatorAward.Count == 0)
            {
                this.Alert(msg);
                return;
            }

            var viewModel = new OrderConvertCommandViewModel();
            viewModel.Header = "指令补录二次确认";
            viewModel.ShowMultSelecte = true;
            viewModel.ShowOrderInfoRsps(batchOperatorAward);
            // Any result other than true cancels. On true, GetSumOrderInfos gives the entries
            // passed to the hint dialog.
            var rtResult = ShowDialog<OrderConvertCommandView>(viewModel);
            if (rtResult != true)
            {
                return;
            }
            var convertOrderInfos = viewModel.GetSumOrderInfos();
            LDOrderConvertCommandHintViewModel hintViewModel = new LDOrderConvertCommandHintViewModel();
            hintViewModel.ShowOrderInfoRsps(convertOrderInfos);
            this.ShowDialog<OrderConvertCommandHintView>(hintViewModel);
        }

        /// <summary>
        /// Picks the alert for a selection that produced nothing to send. If every selected row was
        /// refused by permission, the operator alert is shown; otherwise some rows passed
        /// permission but failed a later filter. Example: 3 rows with OtherCount 3 give the
        /// operator alert, and 3 rows with OtherCount 1 give the generic one.
        /// </summary>
        private void OperateAlter<T>(IEnumerable<T> OrderList, int OtherCount)
        {
            // Count() enumerates the caller's selection again, so it must yield the same rows as
            // in the caller's loop.
            if (OrderList.Count() == OtherCount)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("所选记录均不符合操作要求！");
                }));
            }
        }

        /// <summary>
        /// Top-up for selected single orders: permitted rows whose OrderStatus is one of the
        /// strings "4", "7" or "8" are copied with a top-up message. Unlike the summary overload,
        /// it sets no IsStock, hides no price type and leaves volumes as copied.
        /// </summary>
        public void AdditionalOrder(IEnumerable<OrderInfo> orderInfos)
        {
            if (orderInfos == null || orderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            var additionalList = new List<OrderInfo>();
            int otherCount = 0;

            foreach (var order in orderInfos)
            {
                if (!CanOperation(order))
                {
                    otherCount++;
                    continue;
                }
                // Rows with any other status are dropped without being counted, so an all-filtered
                // selection gets the generic alert.
                if (new string[] { "4", "7", "8" }.Contains(order.OrderStatus))
                {
                    var orderInfo = new OrderInfo(order) { OrderMsg = "补单发送中" };
                    additionalList.Add(orderInfo);
                }
            }

            if (additionalList.Count == 0)
            {
                OperateAlter(orderInfos, otherCount);
                return;
            }

            #region 补单二次确认
            var confirmViewModel = new LDStockAdditionalConfirmViewModel(false);
            // Multi-account and multi-trader clients get IsNewAccount, and only multi-account
            // clients get IsNewDir, as in the other confirm dialogs.
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount || _clientType == Commom.Enums.ClientType.WinStockMultiTrader )
            {
                confirmViewModel.IsNewAccount = true;
            }
            if (_clientType == Commom.Enums.ClientType.WinStockMultiAccount)
            {
                confirmViewModel.IsNewDir = true;
            }
            confirmViewModel.ShowOrderInfoRsps(additionalList, additionalList.Count());
            var result = this.ShowDialog<StockAdditionalConfirmView>(confirmViewModel);
            confirmViewModel.UnInit();
            if (result != true)
            {
                return;
            }
            #endregion

            // Whatever the confirm model returns is handed to the hint dialog as is.
            var newOrderInfo = confirmViewModel.GetNewOrderInfo();

            var hintViewModel = new LDStockAdditionalHintViewModel();
            hintViewModel.ShowOrderInfoRsps(newOrderInfo);
            base.ShowDialog<StockAdditionalHintView>(hintViewModel);
            hintViewModel = null;
        }
    }
}

/*
 * Turns selected order-grid rows into cancel, modify and supplementary-order requests. Each bulk
 * action runs every selected row through CanOperation and keeps only orders in a qualifying
 * status, copying them into OrderInfo objects taken from the row or from the order data center. It
 * then shows a confirmation dialog (optional for cancels) and passes the confirmed list to a
 * progress hint dialog. If nothing qualifies, OperateAlter chooses which warning to show. A
 * single-order cancel uses its own ownership and status checks, then calls OrderInfo.DoCancel with
 * ReceviedOrderCancel as the callback that reports the outcome.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.Collections;
using ContractUtility = WELVAVEX.Client.DataCenter.ContractUtility;
using WindowsAccount = WELVAVEX.Client.Contract.WindowsAccount;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class BaseOrderViewModel : BaseGridViewModel
    {
        public BaseOrderViewModel(BaseGridViewModelInitParam param) :
            base(param)
        {
        }

        #region 撤单

        #region 检查是否允许操作订单
        public bool CanOperation(StockOrderSumInfo orderInfo)
        {
            // Result: true if the order belongs to the current operator; the CanOrderOrther
            // setting if it belongs to another operator in the allowed list; false otherwise.
            // Example: current operator 1001, order operator 1002, allowed list {1002, 1003} gives
            // the config value; operator 1004 gives false.
            int[] operNoArr = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                operNoArr.Contains(orderInfo.Operator_no))
            {
                // A warning is logged each time another operator's allowed order is touched, even
                // when the config then refuses it.
                LogHelper.Logger.Warn("正在操作非本机构的订单，订单批号为：" + orderInfo.Batch_no + "，本机构操作员为：" + OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no + "，订单的操作员编号为：" + orderInfo.Operator_no);
                return WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther;
            }
            else if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                     !operNoArr.Contains(orderInfo.Operator_no))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same ownership rules as the StockOrderSumInfo overload, applied to a single order row.
        /// </summary>
        public bool CanOperation(OrderInfo orderInfo)
        {
            int[] operNoArr = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                operNoArr.Contains(orderInfo.Operator_no))
            {
                LogHelper.Logger.Warn("正在操作非本机构的订单，订单批号为：" + orderInfo.Batch_no + "，本机构操作员为：" + OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no + "，订单的操作员编号为：" + orderInfo.Operator_no);
                return WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther;
            }
            else if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                     !operNoArr.Contains(orderInfo.Operator_no))
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 订单汇总撤单
        /// </summary>
        public void CancelSumOrder(IEnumerable<StockOrderSumInfo> sumOrderInfos, bool isStock = true)
        {
            // Count() enumerates the sequence once here and again in OperateAlter, so a lazily
            // built selection is evaluated more than once.
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }
            List<OrderInfo> cancelList = new List<OrderInfo>();
            // 检查有没有操作对象为本机构的操作员的订单
            int count = 0;
            // Rows rejected by ownership are counted separately so OperateAlter can tell "all rows
            // belong to others" from "no row has a cancellable status".
            foreach (var sumOrder in sumOrderInfos)
            {
                if (!CanOperation(sumOrder))
                {
                    count++;
                    continue;
                }
                IEnumerable<OrderData> orders;
                // isStock chooses the futures or securities order store. Both are searched by the
                // summary row's batch number.
                if (!isStock)
                {
                    // Only orders in status 1, 2, 3, 5 or b are gathered for cancelling. Every
                    // matching child order of the batch is included, not just the summary row.
                    orders = DC.OrderDC.Futu.AllData().Where(p => p.BatchNo == sumOrder.Batch_no
                        && (p.Status == "1"
                        || p.Status == "2"
                        || p.Status == "3"
                        || p.Status == "5"
                        || p.Status == "b"));
                }
                else
                {
                    orders = DC.OrderDC.Secu.AllData().Where(p => p.BatchNo == sumOrder.Batch_no
                        && (p.Status == "1"
                        || p.Status == "2"
                        || p.Status == "3"
                        || p.Status == "5"
                        || p.Status == "b"));
                }
                foreach (OrderData o in orders)
                {
                    cancelList.Add(new OrderInfo(o) { OrderMsg = "撤单发送中" });
                }
            }

            // An empty list means every row was refused or no child order had a cancellable
            // status.
            if (cancelList.Count == 0)
            {
                this.OperateAlter(sumOrderInfos, count);
                return;
            }
            // The confirmation step is on by default. It can be turned off per grid through the
            // ConfigType of this view model.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType, "is_befor_cancel_confirm", true))
            {
                // 弹出确认撤单框
                LDStockCancelConfirmViewModel confirmVm = new LDStockCancelConfirmViewModel();
                confirmVm.ShowOrderInfoRsps(cancelList, cancelList.Count(), isStock);
                // ShowDialog returns a nullable bool. Anything other than true, including a closed
                // window, aborts without clearing the selection.
                var result = ShowDialog<StockCancelConfirmView>(confirmVm);
                if (result != true)
                {
                    return;
                }
            }
            // 展示进度条弹框
            LDStockCancelHintViewModel vm = new LDStockCancelHintViewModel();
            vm.IsStock = isStock;
            // The hint dialog receives the prepared list and drives the sending itself. This
            // method only waits for it to close.
            vm.ShowOrderInfoRsps(cancelList, 0, 0);
            ShowDialog<StockCancelHintView>(vm);
            vm = null;

            // The selection is cleared only after the progress dialog closes, not when the user
            // backs out at confirmation.
            UnSelected();
        }

        public void CancelOrder(IEnumerable<OrderInfo> orderInfos)
        {
            if (orderInfos == null || orderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            List<OrderInfo> cancelList = new List<OrderInfo>();
            // 检查有没有操作对象为本机构的操作员的订单
            int count = 0;
            foreach (OrderInfo orderInfo in orderInfos)
            {
                if (!CanOperation(orderInfo))
                {
                    count++;
                    continue;
                }
                // Status is read from the selected row itself, not reloaded from the order store,
                // so a stale row can still be queued.
                if (orderInfo.OrderStatus == "1" ||
                    orderInfo.OrderStatus == "2" ||
                    orderInfo.OrderStatus == "3" ||
                    orderInfo.OrderStatus == "5" ||
                    orderInfo.OrderStatus == "b")
                {
                    // A copy is queued so that setting OrderMsg does not alter the row shown in
                    // the grid.
                    OrderInfo parentInfo = new OrderInfo(orderInfo);
                    parentInfo.OrderMsg = "撤单发送中";
                    cancelList.Add(parentInfo);
                }
            }

            if (cancelList.Count == 0)
            {
                this.OperateAlter(orderInfos, count);
                return;
            }
            // Unlike CancelSumOrder, this reads the confirmation switch from the fixed StockOrder
            // config type. It also always tells the dialog these are stock orders.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.StockOrder, "is_befor_cancel_confirm", true))
            {
                // 弹出确认撤单框
                LDStockCancelConfirmViewModel confirmVm = new LDStockCancelConfirmViewModel();
                confirmVm.ShowOrderInfoRsps(cancelList, cancelList.Count(), true);
                var result = ShowDialog<StockCancelConfirmView>(confirmVm);
                if (result != true)
                {
                    return;
                }
            }
            // 展示进度条弹框
            LDStockCancelHintViewModel vm = new LDStockCancelHintViewModel();
            vm.ShowOrderInfoRsps(cancelList, 0, 0);
            ShowDialog<StockCancelHintView>(vm);
            vm = null;

            UnSelected();
        }

        public void CancelSingleOrder(OrderInfo orderInfo)
        {
            if (orderInfo == null)
                return;
            int[] operNoArr = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // The check differs from CanOperation. When CanOrderOrther is on, the order's operator
            // must appear in the allowed list. When it is off, the order's operator must equal the
            // current operator.
            if ((WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther == true && !operNoArr.Contains(orderInfo.Operator_no)) || WELVAVEX.Client.DataCenter.ConfigCenter.Instance.CanOrderOrther == false && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                Dispatcher.Invoke(() => { Alert("非本操作员下达订单，无法进行操作!"); }, "CancelSingleOrder", 203);
                return;
            }
            if ((orderInfo.OrderStatus != "1") && (orderInfo.OrderStatus != "2") && (orderInfo.OrderStatus != "3") && (orderInfo.OrderStatus != "5") && (orderInfo.OrderStatus != "3") && (orderInfo.OrderStatus != "b"))
            {
                Dispatcher.Invoke(() => { Alert("所选记录不符合撤单要求！"); }, "CancelSingleOrder", 211);
                return;
            }

            // This builds the confirmation text from order id, stock code, direction name looked
            // up in the data dictionary, and original quantity, one per line.
            string context = string.Empty;
            context += "订单编号：" + orderInfo.OrderId + "\t\n";
            context += "证券代码：" + orderInfo.StockCode + "\t\n";
            context += "订单方向：" + WELVAVEX.Client.DataCenter.DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", orderInfo.Direction.ToString()) + "\t\n";
            context += "订单数量：" + orderInfo.VolumeTotalOriginal + "\t\n";
            var sp = CreateStackPanel("您确认要撤销该笔订单吗?", context);
            var messageBoxResult = ConfirmObject(sp, "提示");
            if (messageBoxResult != true)
            {
                return;
            }
            // DoCancel reports back asynchronously through ReceviedOrderCancel rather than
            // returning a result here.
            orderInfo.DoCancel(ReceviedOrderCancel);
        }

        /// <summary>
        /// 收到撤单响应
        /// </summary>
        public void ReceviedOrderCancel(bool IsSuccess, object obj)
        {
            // Alerts go through Dispatcher.Invoke because the callback may not arrive on the UI
            // thread.
            if (IsSuccess)
            {
                Dispatcher.Invoke(() => { Alert("撤单请求发送成功！"); }, "ReceviedOrderCancel", 233);
            }
            else
            {
                // On failure, an OrderInfo payload carries its own error text in OrderMsg. Any
                // other payload gets a generic failure message.
                OrderInfo order = obj as OrderInfo;
                if (order != null)
                {
                    Dispatcher.Invoke(() => { Alert(order.OrderMsg); }, "ReceviedOrderCancel", 243);
                }
                else
                {
                    Dispatcher.Invoke(() => { Alert("撤销请求发送失败！"); }, "ReceviedOrderCancel", 250);
                }
            }
        }

        #endregion

        #region 修改

        /// <summary>
        /// 订单修改
        /// </summary>
        public void ModifyOrder(IEnumerable<OrderInfo> orderInfos)
        {
            if (orderInfos == null || orderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }

            List<OrderInfo> modifyOrderList = new List<OrderInfo>();
            // 检查有没有操作对象为本机构的操作员的订单
            int count = 0;
            // Each distinct original batch gets one fresh order batch number. Example: rows in
            // batches 10, 10, 12 request two numbers, and both batch-10 orders share the first.
            List<int> batchList = orderInfos.Select(o => o.Batch_no).Distinct().ToList();
            bool isPb = false;
            foreach (int batch_no in batchList)
            {
                // A number is requested even if every row of that batch is later skipped.
                int newbatch_no = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER);
                // The whole selection is rescanned for each batch, so the work grows with batches
                // times rows.
                foreach (OrderInfo orderInfo in orderInfos)
                {
                    if (orderInfo.Batch_no == batch_no)
                    {
                        if (!CanOperation(orderInfo))
                        {
                            count++;
                            continue;
                        }


                        // Orders whose strategy runs on the hengtouPB01 broker are skipped and
                        // only flagged. The flag triggers one alert later.
                        if (orderInfo.Strategy_id != 0)
                        {
                            StrategyData cd = DC.StrategyDC.Ins.FastFindFirst(orderInfo.Strategy_id);
                            if (cd != null && cd.StrategyExecBroker == "hengtouPB01")
                            {
                                isPb = true;
                                continue;
                            }
                        }
                        // Status b, accepted for cancels, is not accepted for modification here.
                        if (orderInfo.OrderStatus == "1" ||
                            orderInfo.OrderStatus == "2" ||
                            orderInfo.OrderStatus == "3" ||
                            orderInfo.OrderStatus == "5")
                        {
                            // The order is reloaded from the securities store by OrderId and
                            // stamped with the new batch number. The fresh copy carries the stored
                            // data, not the grid row's.
                            OrderInfo parentInfo = new OrderInfo(DC.OrderDC.Secu.FastFindFirst(orderInfo.OrderId)) { OrderMsg = "订单发送中" };
                            parentInfo.Batch_no = newbatch_no;
                            modifyOrderList.Add(parentInfo);
                        }
                    }
                }
            }

            // If only PB orders were skipped, count is below the row total, so the generic "no
            // record qualifies" message appears instead of the PB alert.
            if (modifyOrderList.Count == 0)
            {
                this.OperateAlter(orderInfos, count);
                return;
            }
            // The PB alert is informational. The remaining orders still go to the modify dialog.
            if (isPb)
            {
                Dispatcher.Invoke(() => { Alert("恒投PB算法子单暂不能撤单！"); }, "ModifyOrder", 320);
            }
            // 弹出确认改单框
            LDStockModifyConfirmViewModel confirmVm = new LDStockModifyConfirmViewModel(false);
            confirmVm.ShowOrderInfoRsps(modifyOrderList, modifyOrderList.Count());
            var result = ShowDialog<StockModifyConfirmView>(confirmVm);
            // UnInit runs before the result is checked. GetNewOrderInfo is still read from the
            // same view model afterwards.
            confirmVm.UnInit();
            if (result != true)
            {
                return;
            }
            // The dialog returns the edited orders; these, not modifyOrderList, are what the hint
            // dialog sends.
            List<OrderInfo> newOrderList = confirmVm.GetNewOrderInfo();
            // 展示进度条弹框
            LDStockModifyHintViewModel vm = new LDStockModifyHintViewModel();
            vm.ShowOrderInfoRsps(newOrderList, 0, 0);
            ShowDialog<StockModifyHintView>(vm);
            vm = null;
        }


        /// <summary>
        /// 订单开考修改
        /// </summary>
        public void ModifySumOrder(IEnumerable<StockOrderSumInfo> sumOrderInfos, bool isStock = true)
        {
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }
            // This number serves the first batch seen. batch_no is seeded from the first selected
            // row, which exists because empty input returned above.
            int newBatchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER);
            List<OrderInfo> modifyOrderList = new List<OrderInfo>();
            int OtherCount = 0;

            int batch_no = sumOrderInfos.FirstOrDefault().Batch_no;
            foreach (var order in sumOrderInfos)
            {
                if (!CanOperation(order))
                {
                    OtherCount++;
                    continue;
                }
                IEnumerable<OrderData> orders;
                if (!isStock)
                {
                    // ToList snapshots the matching orders before their batch numbers are
                    // overwritten below.
                    orders = DC.OrderDC.Futu.AllData().Where(p => p.BatchNo == order.Batch_no
                        && (p.Status == "1"
                        || p.Status == "2"
                        || p.Status == "3"
                        || p.Status == "5"
                        || p.Status == "b")).ToList();
                }
                else
                {
                    orders = DC.OrderDC.Secu.AllData().Where(p => p.BatchNo == order.Batch_no
                        && (p.Status == "1"
                        || p.Status == "2"
                        || p.Status == "3"
                        || p.Status == "5"
                        || p.Status == "b")).ToList();
                }
                foreach (var add in orders)
                {
                    var o = new OrderInfo(add) { OrderMsg = "订单发送中" };
                    // A fresh batch number is drawn whenever an order's batch differs from the
                    // last one seen. Example: batch 10 orders get N1; the first batch 12 order
                    // draws N2 for itself and the batch 12 orders after it.
                    if (o.Batch_no != batch_no)
                    {
                        newBatchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER);
                        batch_no = o.Batch_no;
                    }
                    // The OrderInfo copy is renumbered, so the stored OrderData keeps its original
                    // batch.
                    o.Batch_no = newBatchNo;
                    modifyOrderList.Add(o);
                }
            }

            if (modifyOrderList.Count == 0)
            {
                this.OperateAlter(sumOrderInfos, OtherCount);
                return;
            }
            // 弹出确认改单框
            LDStockModifyConfirmViewModel confirmVm = new LDStockModifyConfirmViewModel(false);
            confirmVm.IsStock = isStock;
            // For futures the price-type column is hidden in the modify dialog.
            if (!isStock)
                confirmVm.IsShowPriceType = Visibility.Collapsed;
            confirmVm.ShowOrderInfoRsps(modifyOrderList, modifyOrderList.Count());
            var result = ShowDialog<StockModifyConfirmView>(confirmVm);
            confirmVm.UnInit();
            if (result != true)
            {
                return;
            }
            List<OrderInfo> newOrderList = confirmVm.GetNewOrderInfo();
            // The user can confirm with every row unticked. This catches that case instead of
            // opening an empty progress dialog.
            if (newOrderList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("二次确认框未选中任何记录！"); }, "ModifySumOrder", 407);
                return;
            }
            LDStockModifyHintViewModel vm1 = new LDStockModifyHintViewModel();
            vm1.IsStock = isStock;
            vm1.ShowOrderInfoRsps(newOrderList, 0, 0);
            ShowDialog<StockModifyHintView>(vm1);
            vm1 = null;
        }
        #endregion

        #region 补单
        /// <summary>
        /// 订单补单
        /// </summary>
        public void AdditionalOrder(IEnumerable<StockOrderSumInfo> sumOrderInfos)
        {
            if (sumOrderInfos == null || sumOrderInfos.Count() == 0)
            {
                Alert("请先选择订单");
                return;
            }
            else
            {
                // Candidates are securities orders of the selected batches that are only partly
                // filled (OrderQty above ExecutionQty) and in status 4, 7 or 8.
                List<OrderInfo> AdditionalList = new List<OrderInfo>();
                int count = 0;
                foreach (var order in sumOrderInfos)
                {
                    if (!CanOperation(order))
                    {
                        count++;
                        continue;
                    }
                    foreach (var add in DC.OrderDC.Secu.AllData().Where(
                        p => p.BatchNo == order.Batch_no
                        && p.OrderQty > p.ExecutionQty //没有全部成交  
                        && new string[] { "4", "7", "8" }.Contains(p.Status.ToString())
                        ))
                    {
                        AdditionalList.Add(new OrderInfo(add) { OrderMsg = "补单发送中" });
                    }
                }
                // As with cancels, an empty list falls through to OperateAlter with the
                // ownership-rejection count.
                if (AdditionalList.Count == 0)
                {
                    this.OperateAlter(sumOrderInfos, count);
                    return;
                }
                LDStockAdditionalConfirmViewModel confirmVm = new LDStockAdditionalConfirmViewModel(false);
                 
                confirmVm.ShowOrderInfoRsps(AdditionalList, AdditionalList.Count());
                var result = ShowDialog<StockAdditionalConfirmView>(confirmVm);
                // As in the modify flows, the dialog is uninitialised before its edited orders are
                // read.
                confirmVm.UnInit();
                if (result != true)
                {
                    return;
                }
                List<OrderInfo> newOrderList = confirmVm.GetNewOrderInfo();
                LDStockAdditionalHintViewModel vm = new LDStockAdditionalHintViewModel();
                // The edited orders, not the original candidates, are passed on for sending.
                vm.ShowOrderInfoRsps(newOrderList, 0, 0, false, false);
                ShowDialog<StockAdditionalHintView>(vm);
                vm = null;
            }
        }
        #endregion

        // 提示操作非本机构的订单;
        private void OperateAlter<T>(IEnumerable<T> OrderList, int OtherCount)
        {
            // If every selected row was rejected by ownership, the ownership message is shown.
            // Otherwise at least one row was allowed but none had a qualifying status. Example: 3
            // rows with 3 rejected gives the first message; 3 rows with 1 rejected gives the
            // second.
            if (OrderList.Count() == OtherCount)
            {
                Dispatcher.Invoke(() => { Alert("非本操作员下达订单，无法进行操作！"); }, "OperateAlter", 475);
                return;
            }
            else
            {
                Dispatcher.Invoke(() => { Alert("所选记录均不符合操作要求！"); }, "OperateAlter", 482);
                return;
            }
        }
    }
}

/*
 * Extends the switch order view with a third selection source, execution-command batch numbers,
 * and with a per-order check on whether the operator may act on an order. ClearSelection now
 * resets strategy ids, batch numbers, external numbers and command batch numbers through the base
 * chain. Each selection event therefore replaces all earlier keys before GetInfo reloads. Filter
 * accepts an order that matches any of the strategy, external-number or command-batch lists,
 * subject to the operation-way and three status toggles.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDSwitchExeStockOrderInfoViewModel : LDSwitchStockOrderInfoViewModel
    {
        /// <summary>
        /// Command batch numbers from the latest execution-command selection; empty until such an
        /// event arrives.
        /// </summary>
        private List<int> _commandBatchNoList = new List<int>();

        public LDSwitchExeStockOrderInfoViewModel(BaseGridViewModelInitParam param):base(param)
        {
        }

        #region 是否可以撤补
        /// <summary>
        /// Three cases: an order placed by the logged-in operator returns true. One placed by
        /// another operator in the allowed list is logged as a warning and returns
        /// ConfigCenter.CanOrderOrther. One placed by an operator outside that list returns false.
        /// </summary>
        public override bool CanOperation(OrderInfo orderInfo)
        {
            int[] operators = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && operators.Contains(orderInfo.Operator_no))
            {
                LogHelper.Logger.Warn(string.Format("正在操作非本机构的订单，订单批号为：{0}，本机构操作员为：{1}，订单的操作员编号为：{2}", orderInfo.Batch_no, OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no, orderInfo.Operator_no));
                return (bool)ConfigCenter.Instance.CanOrderOrther;
            }
            else if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && !operators.Contains(orderInfo.Operator_no))
            {
                return false;
            }
            return true;
        }
        #endregion

        protected override void Subscribe()
        {
            base.Subscribe();
            this.Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void ClearSelection()
        {
            base.ClearSelection();
            _commandBatchNoList = new List<int>();
        }

        /// <summary>
        /// Unlike the base handlers, this one does not check ClientType, so every execution-command
        /// selection replaces the keys and triggers a reload.
        /// </summary>
        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)//订阅母合同选中事
        {
            ClearSelection();
            _commandBatchNoList = args.CommandBatchNos;
            GetInfo();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override bool Filter(OrderData order)
        {
            
             // Orders with operation way "40" pass even if it is missing from OperWayList.
             if (!OperWayList.Contains(order.OrderOperWay) && order.OrderOperWay != "40")

                return false;
            // _orderBatchNos is not consulted here, so a mother-contract selection admits orders
            // only through the other three lists.
            if (!_strategyids.Contains(order.StrategyId) && !_externalNos.Contains(order.ExternalNo) && !_commandBatchNoList.Contains(order.CommandBatchNo))
                return false;

            if (!IsTradCancelCheck)
            {
                if (order.Status == "4" || order.Status == "7")
                    return false;
            }

            if (!IsTradDoneCheck)
            {
                if (order.Status == "6")
                    return false;
            }

            if (!IsWasteCheck)
            {
                if (order.Status == "8")
                    return false;
            }

            return true;
        }
    }
}

/*
 * Lists the operator's own securities orders without any contract selection: GetInfo filters
 * OrderDC.Secu on the worker dispatcher and replaces InfoList on the UI dispatcher, newest OrderId
 * first. Filter applies the operation-way list, the cancel/done status toggles and an operator
 * rule. ConfigCenter.IsShowOrther widens that rule from the logged-in operator to every operator
 * returned by GetAllowOperOporNoList. Unlike the detail view, no selection is carried across
 * reloads. Cancel and modify act on SelectedInfoList.
 */
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using WELVAVEX.Client.DataCenter.Data;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 母订单信息vm
    /// </summary>
    public class LDStockOrderInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        public LDStockOrderInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {

        }

        protected override bool Filter(OrderData order)
        {
            if (this.OperWayList != null && !this.OperWayList.Contains(order.OrderOperWay))
                return false;



            // Statuses "4" and "7" are hidden unless IsTradCancelCheck is set; "6" is hidden
            // unless IsTradDoneCheck is set.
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

            // The allowed operator list is fetched for every order even when IsShowOrther is off,
            // where it only appears in the debug log.
            int[] operators = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (ConfigCenter.Instance.IsShowOrther)
            {
                if (!operators.Contains(order.OperatorNo)) //只展示本地机构
                {
                    if (order.OperatorNo != 99990001)
                    {
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + order.OperatorNo + "-" + string.Join(",", operators));
                        return false;
                    }
                }
            }
            else
            {
                // Without IsShowOrther only the logged-in operator's orders pass. Example: an
                // order from another operator is dropped, while 99990001 still passes.
                if (order.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    if (order.OperatorNo != 99990001) //下单柜台的内部服务，忽略
                    {
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + order.OperatorNo + "-" + string.Join(",", operators));
                        return false;
                    }
                }
            }


            return true;
        }

        protected override void Subscribe()
        {
            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
        }
        public override void Init()
        {
            base.Init();
        }

        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {

                IList<OrderData> allOrderData = OrderDC.Secu.FindAll((p) =>
                {
                    return Filter(p);
                });

                List<OrderInfo> tempOrderInfos = new List<OrderInfo>();

                foreach (var order in allOrderData)
                {
                    // The rows get no IsSelected_ChangedHandler here, so selecting rows does not
                    // feed back into this view model.
                    tempOrderInfos.Add(new OrderInfo(order));

                }
                
                Dispatcher.BeginInvoke(new Action(() =>
                {
                   InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));
                }), "GetInfo");
            });

        }

        /// <summary>
        /// 刷新订单信息
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            OrderDC.Secu.Refresh();
        }

        /// <summary>
        /// 撤销订单
        /// </summary>
        public override void DoCancel()
        {
            CancelOrder(SelectedInfoList);
        }

        protected override void DoubleClickSelected(object obj)
        {
            OrderInfo info = obj as OrderInfo;
            if (info != null)
                CancelSingleOrder(info);
            else
            {
                Alert("请选择一条订单");
            }
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        public override void DoModify()
        {
            LogHelper.Logger.Debug("撤补订单");
            // Sends the selected orders to ModifyOrder and logs the action at debug level first.
            ModifyOrder(SelectedInfoList);
        }
    }
}

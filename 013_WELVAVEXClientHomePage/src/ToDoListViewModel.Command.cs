using Microsoft.Practices.Prism.Commands;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

using LDsdkDefineEx;

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.HomePage.Model;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.HomePage
{
    public partial class ToDoListViewModel
    {

        /// <summary>
        /// Builds local lists and assigns them to the fields only at the end, so the fields are
        /// replaced in one step each. A null source list is simply skipped.
        /// </summary>
        private void GetCommandInfos()
        {
            List<StockCommandInfo> waitcommand = new List<StockCommandInfo>();
            List<StockCommandInfo> todocommand = new List<StockCommandInfo>();

            var stockcommlist = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
            var futucommlist = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();

            // Each stock command is tested against both filters independently. Because the filters
            // disagree on approval status "1", at most one of the two adds happens.
            if (stockcommlist != null)
                foreach (var item in stockcommlist)
                {
                    //判断是否满足条件
                    if (FilterCommandInfo(item))
                    {
                        var model = new StockCommandInfo(item);
                        todocommand.Add(model);
                    }
                    if (FilterOtherWaitCommandInfo(item))
                    {
                        var model = new StockCommandInfo(item);
                        waitcommand.Add(model);
                    }
                }
            if (futucommlist != null)
            {
                foreach (var item in futucommlist)
                {
                    if (FilterCommandInfo(item))
                    {
                        // A futures command is reduced to a StockCommandInfo that carries only its
                        // id and operation way. Every other field keeps whatever StockCommandInfo
                        // defaults to.
                        StockCommandInfo obj = new StockCommandInfo()
                        {
                            Command_id = item.comm_id,
                            Command_oper_way = item.comm_oper_way,
                        };
                        todocommand.Add(obj);
                    }
                    if (FilterOtherWaitCommandInfo(item))
                    {
                        StockCommandInfo obj = new StockCommandInfo()
                        {
                            Command_id = item.comm_id,
                            Command_oper_way = item.comm_oper_way,
                        };
                        waitcommand.Add(obj);
                    }
                }
            }

            // Both lists are ordered by Command_id descending, so ids 5, 12, 9 become 12, 9, 5.
            // Later adds from the update handlers are not re-sorted: stock commands are appended
            // and futures commands are inserted at the front.
            todoCommand = new List<StockCommandInfo>(todocommand.OrderByDescending(p => p.Command_id));
            waitCommand = new List<StockCommandInfo>(waitcommand.OrderByDescending(p => p.Command_id));
            // A document command counts as pending when its CommApprOper, as text, equals the
            // operator's account and its ApprStatus is "1". OnDataChanged repeats this exact
            // query.
            todoDocCommand = new List<DocumentCommandData>(DC.DocumentCommandDC.Ins.AllData().Where(p => p.CommApprOper.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount && p.ApprStatus == "1"));
            UpdateShowCommandInfo();
        }

        /// <summary>
        /// Applies a batch of stock command changes one by one, then rebuilds the summary rows once
        /// instead of once per item.
        /// </summary>
        private void Instance_OnCommandInfosRecevied(List<StockCommandInfoModel> obj)
        {
            foreach (var item in obj)
            {
                //逐笔更新，多次计算和绑定不如按次处理
                UpdateOldOrderInfo(item);
            }
            UpdateShowCommandInfo();
        }

        /// <summary>
        /// Handles a single stock command change with the same reconciliation as the batch handler,
        /// followed by one summary refresh.
        /// </summary>
        private void Instance_OnCommandInfosUpdated(StockCommandInfoModel obj)
        {
            UpdateOldOrderInfo(obj);
            UpdateShowCommandInfo();
        }

        /// <summary>
        /// 更新昨日指令
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            var findcommand = todoCommand.FirstOrDefault(p => p.Command_id == obj.Command_id);
            if (findcommand != null)
            {
                if (!FilterCommandInfo(obj))
                {
                    todoCommand.Remove(findcommand);
                }
                else
                {
                    findcommand.Update(obj);
                }
            }
            else
            {
                if (FilterCommandInfo(obj))
                {
                    findcommand = new StockCommandInfo(obj);
                    todoCommand.Add(findcommand);
                }
            }

            //待审批需要另外一个模块
            var finedwaticcommand = waitCommand.FirstOrDefault(p => p.Command_id == obj.Command_id);
            if (finedwaticcommand != null)
            {
                if (!FilterOtherWaitCommandInfo(obj))
                {
                    waitCommand.Remove(finedwaticcommand);
                }
                else
                {
                    finedwaticcommand.Update(obj);
                }
            }
            else
            {
                if (FilterOtherWaitCommandInfo(obj))
                {
                    findcommand = new StockCommandInfo(obj);

                    waitCommand.Add(findcommand);
                }
            }
        }

        /// <summary>
        /// Futures counterpart of the single-update stock handler: it reconciles one command, then
        /// refreshes the summary rows once.
        /// </summary>
        private void InFutuTradingDataCenter_OnFutuCommandSumInfoUpdate(FutuCommandInfoModel obj)
        {
            UpdateOldOrderInfo(obj);
            UpdateShowCommandInfo();
        }

        /// <summary>
        /// Futures counterpart of the batch stock handler: it reconciles every item first and
        /// refreshes the summary rows once at the end.
        /// </summary>
        private void InFutuTradingDataCenter_OnFutuCommandSumInfoRecevied(List<FutuCommandInfoModel> obj)
        {
            foreach (var item in obj)
            {
                //逐笔更新，多次计算和绑定不如按次处理
                UpdateOldOrderInfo(item);
            }
            UpdateShowCommandInfo();
        }

        /// <summary>
        /// 更新昨日指令
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateOldOrderInfo(FutuCommandInfoModel obj)
        {
            var findcommand = todoCommand.FirstOrDefault(p => p.Command_id == obj.comm_id);
            if (findcommand != null)
            {
                if (!FilterCommandInfo(obj))
                {
                    todoCommand.Remove(findcommand);
                }
            }
            else
            {
                if (FilterCommandInfo(obj))
                {
                    findcommand = new StockCommandInfo()
                    {
                        Command_id = obj.comm_id,
                        Command_oper_way = obj.comm_oper_way,
                    };
                    todoCommand.Insert(0, findcommand);
                }
            }

            //待审批需要另外一个模块
            var finedwaticcommand = waitCommand.FirstOrDefault(p => p.Command_id == obj.comm_id);
            // In the wait list, an existing entry that still qualifies is refreshed through Update
            // with the futures model. One that no longer qualifies is removed.
            if (finedwaticcommand != null)
            {
                if (!FilterOtherWaitCommandInfo(obj))
                {
                    waitCommand.Remove(finedwaticcommand);
                }
                else
                {
                    finedwaticcommand.Update(obj);
                }
            }
            else
            {
                if (FilterOtherWaitCommandInfo(obj))
                {
                    findcommand = new StockCommandInfo()
                    {
                        Command_id = obj.comm_id,
                        Command_oper_way = obj.comm_oper_way,
                    };

                    waitCommand.Insert(0, findcommand);
                }
            }
        }


        /// <summary>
        /// 只显示当前操作员的未经过完全审批的批次即可，不再区分自己新建，还是财务创建，审批人列表中出现的都是要处理的，
        /// 所以不能过滤自己创建的。至于通过权限过滤条件通过权限菜单<br/>
        /// 
        /// 02 不再显示自己创建的批次指令 <br/>
        /// 
        /// </summary>
        private bool FilterCommandInfo(StockCommandInfoModel orderInfo)
        {
            //排除没有指令类型的指令
            if (string.IsNullOrWhiteSpace(orderInfo.Command_oper_way))
            {
                return false;
            }
            //排除已全部处理的指令
            if (orderInfo.Command_qty == orderInfo.Order_qty + orderInfo.Cancel_qty)
            {
                // A command is fully handled when Command_qty equals Order_qty plus Cancel_qty.
                // For example, 100 with 70 ordered and 30 cancelled is excluded, while 100 with 70
                // ordered and 20 cancelled stays.
                return false;
            }
            //排除已审批通过　或者驳回的指令
            if (orderInfo.Comm_appr_status == "1" || orderInfo.Comm_appr_status == "3")
            {
                return false;
            }
            //只取当前操作员执行的指令
            if (orderInfo.Command_executor.ToString() != DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                // The executor number is compared as text with OperatorAccount, so only its string
                // form has to match.
                return false;
            }
            // Reaching this line means the command has an operation way, still has quantity left,
            // is not in status "1" or "3", and names the current operator as executor.
            return true;
        }

        /// <summary>
        /// 需要审批列表
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOtherWaitCommandInfo(StockCommandInfoModel orderInfo)
        {
            //排除没有指令类型的指令
            if (string.IsNullOrWhiteSpace(orderInfo.Command_oper_way))
            {
                return false;
            }
            //排除已全部处理的指令
            if (orderInfo.Command_qty == orderInfo.Order_qty + orderInfo.Cancel_qty)
            {
                return false;
            }
            // Only commands in approval status "1" can qualify; every other status falls through
            // to false.
            if (orderInfo.Comm_appr_status == "1")
            {
                //获取指令审批人
                var appro = DC.AccountDC.Ins.Prodc.FastFindFirst(orderInfo.Product_No)?.comm_appr_oper;
                // The approver comes from the product record for Product_No and falls back to
                // ConfigCenter's Co_comm_appr_oper when it is 0. Example: product approver 0,
                // configured 1001, operator account "1001" and command approver 0 gives true.
                if (appro == 0)
                {
                    //如果审批人信息为空，默认为PB审批
                    appro = ConfigCenter.Instance.Co_comm_appr_oper;
                }

                //判断当前操作员是否属公共账户操作员
                if (DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount == appro.ToString())
                {
                    //指令审批人为当前操作员或为0
                    if (orderInfo.Command_approver.ToString() == DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount || orderInfo.Command_approver == 0)
                        return true;
                }
            }
            return false;
        }



        /// <summary>
        /// 只显示当前操作员的未经过完全审批的批次即可，不再区分自己新建，还是财务创建，审批人列表中出现的都是要处理的，
        /// 所以不能过滤自己创建的。至于通过权限过滤条件通过权限菜单<br/>
        /// 
        /// 02 不再显示自己创建的批次指令 <br/>
        /// 
        /// </summary>
        private bool FilterCommandInfo(FutuCommandInfoModel orderInfo)
        {
            //排除没有指令类型的指令
            if (string.IsNullOrWhiteSpace(orderInfo.comm_oper_way))
            {
                return false;
            }
            //排除已全部处理的指令
            if (orderInfo.comm_qty == orderInfo.order_qty + orderInfo.comm_cancel_qty)
            {
                // Applies the same rules as the stock overload but reads the futures fields; the
                // cancelled quantity here is comm_cancel_qty.
                return false;
            }
            //排除已审批通过　或者驳回的指令
            if (orderInfo.comm_appr_status == "1" || orderInfo.comm_appr_status == "3")
            {
                return false;
            }
            //只取当前操作员执行的指令
            if (orderInfo.comm_executor.ToString() != DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 需要审批列表
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOtherWaitCommandInfo(FutuCommandInfoModel orderInfo)
        {
            //排除没有指令类型的指令
            if (string.IsNullOrWhiteSpace(orderInfo.comm_oper_way))
            {
                return false;
            }
            //排除已全部处理的指令
            if (orderInfo.comm_qty == orderInfo.order_qty + orderInfo.comm_cancel_qty)
            {
                return false;
            }
            if (orderInfo.comm_appr_status == "1")
            {
                //获取指令审批人
                var appro = DC.AccountDC.Ins.Prodc.FastFindFirst(orderInfo.pd_no)?.comm_appr_oper;
                // The approver lookup uses pd_no, and the per-command check uses comm_appr_oper,
                // in the same roles as Product_No and Command_approver in the stock overload.
                if (appro == 0)
                {
                    //如果审批人信息为空，默认为PB审批
                    appro = ConfigCenter.Instance.Co_comm_appr_oper;
                }

                //判断当前操作员是否属公共账户操作员
                if (DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount == appro.ToString())
                {
                    //指令审批人为当前操作员或为0
                    if (orderInfo.comm_appr_oper.ToString() == DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount || orderInfo.comm_appr_oper == 0)
                        return true;
                }
            }
            return false;
        }
    }
}

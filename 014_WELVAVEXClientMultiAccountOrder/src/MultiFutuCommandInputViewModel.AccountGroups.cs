/*
 * Rebuilds the multi-account order grid and its operator list whenever an account group is chosen,
 * and keeps both in step with later row selections. GroupSetAccounts stops the amount timer and
 * derives a direction code from the six buy/sell selection flags. It then creates one Account row
 * per futures account, either every filtered account for group 0 or the group's detail entries,
 * and wires each row's events back into this view model. It also narrows the operator choices by
 * product workflow, restores the operator, quantity and allotment choices, triggers a
 * recalculation and restarts the timer. ItemIsSelectedChange redoes the operator narrowing for the
 * selected rows only, and UpDateAccountGroups rebuilds the group list from unit-group data while
 * keeping the previous group selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Event;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom;
using System.Threading;
using System.Timers;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {
        public void GroupSetAccounts(AccountGroupInfoModel value)
        {
            // Stops the periodic amount timer before Accounts is cleared and refilled, so its
            // Elapsed handler does not iterate rows that are being rebuilt. StopCalcFutuAmtTimer
            // also nulls the field, which lets the StartCalcFutuAmtTimer call at the end create a
            // fresh timer past its guard.
            StopCalcFutuAmtTimer();
            int orderType = 0;
            int side = 0;
            // Row 0 holds the buy flags and row 1 the sell flags, and the columns are open, close
            // and close-today. The first true flag in row-major order sets side to its row plus 1
            // and orderType to its column plus 1. For example, if only IsSelectSellClose is set,
            // then i=1 and j=1, which gives side 2 and orderType 2. If no flag is set, both values
            // stay 0.
            bool[,] isSelectedArr = { { IsSelectBuyOpen, IsSelectBuyClose, IsSelectBuyCloseToday }, { IsSelectSellOpen, IsSelectSellClose, IsSelectSellCloseToday } };
            for (int i = 0; i < 2; i++)
            {
                bool temp = false;
                for (int j = 0; j < 3; j++)
                {
                    if (isSelectedArr[i, j])
                    {
                        side = i + 1;
                        orderType = j + 1;
                        temp = true;
                        break;
                    }
                }
                // The inner break only leaves the column loop, so this flag also stops the row
                // loop and keeps the buy row ahead of the sell row.
                if (temp)
                {
                    break;
                }
            }
            // The stored IsAllSelected setting defaults to true when absent, and it is copied into
            // both the setup object and the bound property used as each new row's initial
            // selection.
            st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            IsAllSelected = st.IsAllSelected;
            //拿到当前选择的账户

            OperatorInfos.Clear();
            Accounts.Clear();
            // Rows are collected here first so they can be added to Accounts later, in either
            // insertion order or stored-index order, depending on the order_type setting.
            ObservableCollection<Account> tempCol = new ObservableCollection<Account>();
            this.TotalOrderQty = 0;
            var fuAccounts = DataCenter.DC.AccountDC.Ins.AllFutuAccount();

            // Counts the accounts handled while a trader is required. At 0 the current account
            // seeds the operator list, and each later account only removes operators from it.
            int index = 0;
            
            // Group ID 0 is used by UpDateAccountGroups both for the synthetic all-accounts entry
            // and for single-account entries. Either way this branch takes every futures account
            // that passes the product filter, in the order AllFutuAccount returns them.
            if (accountGroupInfo.GroupID == 0)
            {
                foreach (var item in fuAccounts)
                {
                    if (WELVAVEX.Client.DataCenter.FilterAccountHelper.filterCommandAccountByPdNo(item.Product.No))
                    {
                        // The product, exchange group and asset account numbers joined by dashes
                        // form the key used to look up the row's saved display index.
                        string accountKey = item.Product.No + "-" + item.ExchGroup.No + "-" + item.AssetAccount.No;
                        // A null IsAllSelected becomes false. The third argument is true when
                        // either the buy-open or the sell-open flag is set. The fourth argument is
                        // null because this branch has no group detail entry.
                        var tempAccount = new Account(item, IsAllSelected == null ? false : (bool)IsAllSelected, IsSelectBuyOpen || IsSelectSellOpen, null);
                        // Joins side, orderType and a trailing "0". For example, buy close-today
                        // (side 1, orderType 3) gives "130", and no selection gives "000".
                        tempAccount.order_dir = side.ToString() + orderType + "0";
                        // These handlers route a row's quantity, selection and quantity-parameter
                        // changes back into this view model. ItemIsSelectedChange recalculates and
                        // re-filters the operators when a row is ticked.
                        tempAccount.AddEventHandler(AccountEventType.OrderQtyEvent, ItemOrderQtyChanged);
                        tempAccount.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);
                        tempAccount.AddEventHandler(AccountEventType.QtyParameterEvent, ItemQtyParameterChanged);
                        tempAccount.AddEventHandler(AccountEventType.OrderQtyEvent2, ItemOrderQtyChanged2);
                        tempAccount.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Acct, 0, accountKey);
                        tempCol.Add(tempAccount);

                        if (ConfigDataCenter.IsCommandNeedTrader)
                        {
                            if (ConfigDataCenter.IsPBSystem)
                            {
                                ProductWorkFlowModel pwf = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product.No);
                                if (pwf != null)
                                {
                                    // The first counted account seeds OperatorInfos from a second
                                    // workflow entry, looked up by the product number plus "-2"
                                    // for type 1 or plus "-3" for other types except 4. Only
                                    // operators that pass CanSeeOperatorByOperatorNo are added.
                                    if (index == 0)
                                    {
                                        if (pwf.workflow_type == 1)  //仅下单
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 2);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            foreach (var opno in pwf.opor_noList)
                                            {
                                                if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno))
                                                {
                                                    OperatorInfos.Add(new OperatorInfoModel
                                                    {
                                                        OperatorNo = opno,
                                                        Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno)
                                                    });
                                                }
                                            }
                                        }
                                        else if (pwf.workflow_type == 4)  //仅下管理单
                                        {
                                            // A type 4 account adds no operators. Decrementing
                                            // here cancels the index++ below, so index stays 0 and
                                            // the next account seeds the list instead.
                                            index--;//指令插入虚仓的时候，以此来判断流程是仅下单还是仅下管理单
                                        }
                                        else
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 3);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            foreach (var opno in pwf.opor_noList)
                                            {
                                                if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno))
                                                {
                                                    OperatorInfos.Add(new OperatorInfoModel
                                                    {
                                                        OperatorNo = opno,
                                                        Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno)
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Each later account intersects the list with its own
                                        // workflow's operators. The loop runs backwards so that
                                        // removing an item does not shift unvisited entries. A
                                        // type 4 account leaves the list unchanged.
                                        if (pwf.workflow_type == 1)  //仅下单
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 2);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                            {
                                                if (!pwf.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                                {
                                                    OperatorInfos.Remove(OperatorInfos[i]);
                                                }
                                            }
                                        }
                                        else if (pwf.workflow_type != 4)  //非仅下管理单
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 3);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                            {
                                                if (!pwf.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                                {
                                                    OperatorInfos.Remove(OperatorInfos[i]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Outside the PB system, operators from the account's exchange
                                // group are merged into the list, with duplicates skipped, so the
                                // result is a union across accounts rather than an intersection.
                                OperatorInfosAdd(item);
                            }
                            // This runs even when no workflow entry was found for the product.
                            // Such an account still moves index past 0, so accounts after it only
                            // intersect an empty or partial list.
                            index++;
                        }
                    }
                }
            }
            else
            {
                // Detail entries are visited in ascending Index order. Each one is matched to a
                // futures account on exchange group, product and asset account numbers, and
                // entries with no match or a filtered product add no row.
                foreach (var detailUnit in AccountGroupInfo.DetailInfoDatas.OrderBy(p => p.Index))
                {
                    var item = fuAccounts.FirstOrDefault(o => detailUnit.exch_group_no.CompareTo(o.ExchGroup.No) == 0 && detailUnit.pd_no.CompareTo(o.Product.No) == 0 && detailUnit.asset_acco_no == o.AssetAccount.No);
                    if (item != null && WELVAVEX.Client.DataCenter.FilterAccountHelper.filterCommandAccountByPdNo(item.Product.No))
                    {
                        string accountKey = item.Product.No + "-" + item.ExchGroup.No + "-" + item.AssetAccount.No;
                        // Unlike the group-0 branch, the matching group detail entry is passed to
                        // the row.
                        var tempAccount = new Account(item, IsAllSelected == null ? false : (bool)IsAllSelected, IsSelectBuyOpen || IsSelectSellOpen, detailUnit);
                        tempAccount.order_dir = side.ToString() + orderType + "0";
                        tempAccount.AddEventHandler(AccountEventType.OrderQtyEvent, ItemOrderQtyChanged);
                        tempAccount.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);
                        tempAccount.AddEventHandler(AccountEventType.QtyParameterEvent, ItemQtyParameterChanged);
                        tempAccount.AddEventHandler(AccountEventType.OrderQtyEvent2, ItemOrderQtyChanged2);
                        tempAccount.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Acct, 0, accountKey);
                        tempCol.Add(tempAccount);
                        if (ConfigDataCenter.IsCommandNeedTrader)
                        {
                            if (ConfigDataCenter.IsPBSystem)
                            {
                                ProductWorkFlowModel pwf = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product.No);
                                if (pwf != null)
                                {
                                    if (index == 0)
                                    {
                                        if (pwf.workflow_type == 1)  //仅下单
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 2);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            foreach (var opno in pwf.opor_noList)
                                            {
                                                if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno))
                                                {
                                                    OperatorInfos.Add(new OperatorInfoModel
                                                    {
                                                        OperatorNo = opno,
                                                        Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno)
                                                    });
                                                }
                                            }
                                        }
                                        else if (pwf.workflow_type == 4)  //仅下管理单
                                        {
                                            index--;//指令插入虚仓的时候，以此来判断流程是仅下单还是仅下管理单
                                        }
                                        else
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 3);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            foreach (var opno in pwf.opor_noList)
                                            {
                                                if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno))
                                                {
                                                    OperatorInfos.Add(new OperatorInfoModel
                                                    {
                                                        OperatorNo = opno,
                                                        Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno)
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (pwf.workflow_type == 1)   //仅下单
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 2);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                            {
                                                if (!pwf.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                                {
                                                    OperatorInfos.Remove(OperatorInfos[i]);
                                                }
                                            }
                                        }
                                        else if (pwf.workflow_type != 4)  //非仅下管理单
                                        {
                                            string pownm = string.Format("{0}-{1}", item.Product.No, 3);
                                            pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                            for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                            {
                                                if (!pwf.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                                {
                                                    OperatorInfos.Remove(OperatorInfos[i]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                OperatorInfosAdd(item);
                            }
                            index++;
                        }
                    }
                }
            }

            // When the setting is empty or equals "公平交易", rows keep the order they were built in.
            // Any other value sorts them by the saved account index, and OrderBy keeps ties in
            // build order.
            string order_type = DataCenter.ConfigCenter.Instance.GetConfigStr(ConfigType.NormalCommandFairTrade, "order_type");
            if (string.IsNullOrEmpty(order_type) || order_type.Equals("公平交易"))
            {
                foreach (var item in  tempCol)
                {
                    Accounts.Add(item);
                }
            }
            else
            {
                foreach (var item in tempCol.OrderBy(p=>p.Index))
                {
                    Accounts.Add(item);
                }
            }
            // Whether or not an operator was already selected, the result is the same. The saved
            // operator is chosen if it is still in the list, otherwise the first one, and null if
            // the list is empty.
            OperatorInfoModel tempOperatorInfo = OperatorInfos.FirstOrDefault(p => p.OperatorNo == st.OperatorNo);
            if (OperatorInfo == null)
            {
                //四份数据库的操作员互相不能交叉  故存这里保持
                if (tempOperatorInfo == null)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                }
                else
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault(p => p.OperatorNo == st.OperatorNo);
                }
            }
            else
            {
                if (tempOperatorInfo == null)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                }
                else
                {
                    OperatorInfo = tempOperatorInfo;
                }
            }
            #region 数量使用方式

            // The previous quantity type is read before QtyInfosInit rebuilds the choices, and 0
            // means nothing was selected. For example, with an old type of 3, type 3 is reselected
            // if it is still offered; with 0, the saved st.Qty_type is used instead.
            int oldqtytype = qtyTypeInfo == null ? 0 : qtyTypeInfo.Qty_type;
            QtyInfosInit();
            int oldtypevalue = allotTypeInfo == null ? 0 : allotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            // A locked quantity type ignores the previous selection and always uses the locked
            // value from the setup.
            if (_IsLockQtyType)
            {
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == st.LockQty_type);
            }
            else
            {
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == (oldqtytype == 0 ? (st.Qty_type) : oldqtytype) );
            }
            // If the wanted type is not among the rebuilt choices, the first choice is used, or
            // null if there are none.
            if (QtyTypeInfo == null) { QtyTypeInfo = QtyTypeInfos.FirstOrDefault(); }
            // Allotment follows the same rule as the quantity type: the lock comes first, then the
            // previous value, then the saved value, and finally the first choice.
            if (IsLockAllot)
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == st.LockAllot_Qty_type);
            }
            else
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == (oldtypevalue == 0 ? (st.Allot_Qty_type) : oldtypevalue));
            }
            if (AllotTypeInfo == null) { AllotTypeInfo = AllotTypeInfos.FirstOrDefault(); }

            #endregion
            // The first call only marks the group as initialised. Every later call recalculates
            // over the new rows through DoChangeAsync.
            if ( InitedAccountGroupInfo )
            {
                DoChangeAsync( null, true, false );
            }
            else
            {
                InitedAccountGroupInfo = true;
            }

            GetAssetMarginRatio(0);

            // The timer restarts only after Accounts is fully rebuilt, so its first tick sees the
            // complete row set.
            StartCalcFutuAmtTimer();
        }

        /// <summary>
        /// 账户明细选中项发生改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        public void ItemIsSelectedChange(object sender, AccountEventArg arg)
        {
            // Recalculation runs on every selection change. The operator rebuild below happens
            // only in PB mode with a trader required.
            DoChangeAsync ( null, true, false );

            if (ConfigDataCenter.IsCommandNeedTrader)
            {
                if (ConfigDataCenter.IsPBSystem)
                {
                    //加载操作员一定要在SaveSetup之前，否则会清空所有操作员选中状态
                    int OpNo = 0;
                    // Remembers the current operator number so it can be reselected after the list
                    // is replaced, and 0 means none was selected.
                    if (OperatorInfo != null)
                    {
                        OpNo = this.OperatorInfo.OperatorNo;
                    }
                    int index = 0;
                    // The operator list is built in a local list with the same seed-then-intersect
                    // rules as GroupSetAccounts, but only over ticked rows. A row with no workflow
                    // entry still advances index.
                    List<OperatorInfoModel> opinfos = new List<OperatorInfoModel>();
                    foreach (var item in Accounts.Where(o => o.IsSelect))
                    {
                        ProductWorkFlowModel pwf = DataToNoMap.Instance.GetProductWorkFlowByNo(item.AccountInfo.Product_No);
                        if (pwf != null)
                        {
                            if (index == 0)
                            {
                                if (pwf.workflow_type == 1)  //仅下单
                                {
                                    string pownm = string.Format("{0}-{1}", item.AccountInfo.Product_No, 2);
                                    pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                    foreach (var opno in pwf.opor_noList)
                                    {
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno))
                                        {
                                            opinfos.Add(new OperatorInfoModel
                                            {
                                                OperatorNo = opno,
                                                Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno)
                                            });
                                        }
                                    }
                                }
                                else if (pwf.workflow_type == 4)  //仅下管理单
                                {
                                    // As in GroupSetAccounts, this cancels the index++ below, so a
                                    // type 4 row leaves the next selected row to seed the list.
                                    index--;
                                }
                                else
                                {
                                    string pownm = string.Format("{0}-{1}", item.AccountInfo.Product_No, 3);
                                    pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                    foreach (var opno in pwf.opor_noList)
                                    {
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno))
                                        {
                                            opinfos.Add(new OperatorInfoModel
                                            {
                                                OperatorNo = opno,
                                                Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno)
                                            });
                                        }
                                    }
                                }
                            }
                            else if (pwf.workflow_type == 1)  //仅下单
                            {
                                string pownm = string.Format("{0}-{1}", item.AccountInfo.Product_No, 2);
                                pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                for (int i = opinfos.Count - 1; i >= 0; i--)
                                {
                                    if (!pwf.opor_noList.Contains(opinfos[i].OperatorNo))
                                    {
                                        opinfos.Remove(opinfos[i]);
                                    }
                                }
                            }
                            else if (pwf.workflow_type != 4)  //非仅下管理单
                            {
                                string pownm = string.Format("{0}-{1}", item.AccountInfo.Product_No, 3);
                                pwf = DataToNoMap.Instance.GetProductWorkFlowByStr(pownm);
                                for (int i = opinfos.Count - 1; i >= 0; i--)
                                {
                                    if (!pwf.opor_noList.Contains(opinfos[i].OperatorNo))
                                    {
                                        opinfos.Remove(opinfos[i]);
                                    }
                                }
                            }
                        }
                        index++;
                    }
                    // The bound collection is replaced with a new instance on the dispatcher
                    // thread rather than changed in place. If the old operator is absent from it,
                    // OperatorInfo becomes null, and when OpNo is 0 the selection is left
                    // untouched.
                    Dispatcher.Invoke(() =>
                    {
                        OperatorInfos = new ObservableCollection<OperatorInfoModel>(opinfos);
                        if (OpNo != 0)
                        {
                            OperatorInfo = OperatorInfos.FirstOrDefault(p => p.OperatorNo == OpNo);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Scans every exchange group whose number equals the account's group and appends its
        /// operators unless one with the same OperatorNo is already listed. Calling it once per
        /// account therefore builds a union without duplicates.
        /// </summary>
        private void OperatorInfosAdd(AccountData item)
        {
            foreach (var itemexchGroup in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                if (itemexchGroup.exch_group_no == item.ExchGroup.No)
                {
                    foreach (var itemOp in itemexchGroup.OperatorInfoDatas)
                    {
                        if (OperatorInfos.FirstOrDefault(p => p.OperatorNo == itemOp.OperatorNo) == null)
                        {
                            OperatorInfos.Add(new OperatorInfoModel { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns early if a timer already exists, so repeated calls never run two timers.
        /// StopCalcFutuAmtTimer must run first to allow a restart.
        /// </summary>
        public void StartCalcFutuAmtTimer()
        {
            if (timer != null) return;
            int temp = 0;
            int.TryParse(System.DateTime.Now.Ticks.ToString(), out temp);
            timer = new System.Timers.Timer();
            // Next(200) returns a value from 0 to 199, so each tick fires every 1000 to 1199 ms.
            timer.Interval = 1000 + new Random(temp).Next(200);
            // Elapsed is raised on a thread-pool thread, so the per-account amount recalculation
            // is passed through myDispatachInvoke. The grid totals are then queued on the
            // dispatcher so they are computed after the row values change.
            timer.Elapsed += (object sender, ElapsedEventArgs e) =>
            {
                myDispatachInvoke(() =>
                {
                    if (Accounts != null && Accounts.Count > 0)
                    {
                        foreach (var item in Accounts)
                        {
                            if (item.AccountInfo != null)
                            {
                                item.AccountInfo.CalcFutuAmt();
                            }
                        }
                    }
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // 计算合计值
                        gridView.CalculateAggregates();
                    }));

                });
            };
            // System.Timers.Timer repeats by default, so the handler keeps firing until
            // StopCalcFutuAmtTimer stops it.
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// Stopping the timer and dropping the reference lets the next StartCalcFutuAmtTimer call
        /// build a new timer.
        /// </summary>
        public void StopCalcFutuAmtTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        /// <summary>
        /// 更新账户组信息
        /// </summary>
        /// <param name="UnitGroupInfos"></param>
        private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)
        {
            // The group list is rebuilt asynchronously on the dispatcher thread. The group ID,
            // name and operator of the current selection are copied first because the list is
            // about to be cleared.
            Dispatcher.InvokeAsync(() =>
                {
                    AccountGroupInfoModel temp = new AccountGroupInfoModel();
                    //操作前选择的操作单元
                    if (accountGroupInfo != null)
                    {
                        temp.AccountGroupName = accountGroupInfo.AccountGroupName;
                        temp.GroupID = accountGroupInfo.GroupID;
                        temp.OperatorID = accountGroupInfo.OperatorID;
                    }

                    if (AccountGroupInfos != null)
                    {
                        AccountGroupInfos.Clear();
                    }
                    else
                    {
                        AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
                    }
                    if (UnitGroupInfos != null)
                    {

                        //如果没有包含员工的账户单元，则创建一个全部账户，账户组和员工相关
                        var withEmp = UnitGroupInfos.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                        if(withEmp==null||withEmp.Count()==0)
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel
                            {
                                OperatorID = 0,
                                GroupID = 0,
                                AccountGroupName = "全部账号",
                                Productname = "全部账户"
                            });
                        }
                        
                        foreach (var item in UnitGroupInfos)
                        {
                            // Type 2 entries become groups keyed by group_no, with their detail
                            // rows copied. Type 0 entries become group ID 0 items, and any other
                            // type is skipped.
                            if (item.pd_account_group_type == 2)  //账户组
                            {
                                AccountGroupInfoModel temp1 = new AccountGroupInfoModel
                                {
                                    GroupID = item.group_no,
                                    AccountGroupName = item.GroupName,
                                   OperatorID = item.OperatorID,
                                    index = item.Index
                                };
                                if (item.DetailInfoDatas != null)
                                {
                                    foreach (var detailInfo in item.DetailInfoDatas)
                                    {
                                        temp1.DetailInfoDatas.Add(detailInfo);
                                    }
                                }
                                AccountGroupInfos.Add(temp1);
                            }
                            else if (item.pd_account_group_type == 0)  //账户
                            {
                                AccountGroupInfos.Add(new AccountGroupInfoModel
                                {
                                    GroupID = 0,
                                    AccountGroupName = item.GroupName,
                                    OperatorID = item.OperatorID,
                                    index = item.Index
                                });
                            }
                        }


                        // A new, sorted collection replaces the list. OrderBy is stable, so
                        // entries with equal index values keep the order in which they were added.
                        AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p=>p.index));

                        //选择前一次选择的账户组
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault(o => o.GroupID == temp.GroupID);
                    }
                });
        }

        //账户组只初始化一次 
        private void InitAccountGroups()
        {
            // Once isLoaded is set, later calls do nothing, so the group list is cleared and
            // requested only once.
            if (isLoaded) return;
            //清空账户树
            if (AccountGroupInfos != null)
            {
                AccountGroupInfos.Clear();
            }
            else
            {
                AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
            }
            // The list is already empty or newly created here, so GetUnitGroupInfos starts from an
            // empty group list.
            GetUnitGroupInfos();
        }
    }
}

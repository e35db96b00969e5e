/*
 * Keeps a multi-account order view's account lists, selections and per-account order quantities in
 * step. UpDateAccountGroups rebuilds the account-group list on the dispatcher and then restores
 * the previous choice by group id. SetAccounts narrows all accounts to those the operator may
 * trade. DoChangeAsync applies select-all or deselect-all, then runs AllDateChange on a new
 * background thread or inline. AllDateChange reselects on the dispatcher and calls DoCalcQty,
 * which recomputes each selected account's OrderQty and derives its QtyParameter through
 * DoChangeQtyParameter. GetTotalAccountCount and ReSetAllCheckBox turn the selection into a count
 * and a three-state select-all flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.Interface;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.SetParamDlg;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using LDsdkTradingInfoEx = WELVAVEX.Client.TradingInfo.td_trading_info;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 功能：根据数据中心的账户组信息更新视图中的账户组列表

        private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)
        { 
            // All reads and writes of AccountGroupInfos happen inside this dispatcher callback, so
            // callers on any thread only queue the rebuild.
            Dispatcher.InvokeAsync(() =>
            {
                // Takes a copy of the current group's name, id and operator before the list is
                // cleared, so the choice can be matched again by GroupID once the list is rebuilt.
                var temp = new AccountGroupInfoModel();
                if (accountGroupInfo != null)
                {
                    temp.AccountGroupName = accountGroupInfo.AccountGroupName;
                    temp.GroupID = accountGroupInfo.GroupID;
                    temp.OperatorID = accountGroupInfo.OperatorID;
                }
                // An existing collection is cleared in place rather than replaced, so the same
                // instance is kept; a new one is created only on first use.
                if (AccountGroupInfos != null)
                    AccountGroupInfos.Clear();
                else
                    AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
                if (UnitGroupInfos != null)
                {
                    // Picks the permission-type groups that belong to the logged-in operator.
                    // int.Parse runs once per group tested and throws if OperatorAccount is not
                    // numeric.
                    var result =
                        UnitGroupInfos.Where(
                            p =>
                                p.pd_account_group_type == (int) EnumFundGroupType.PdPermission &&
                                p.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                    // Where returns an empty sequence, not null, so the branch that adds the
                    // synthetic "all accounts" entry (GroupID 0) runs when the operator has no
                    // permission group of their own. That entry is then listed first.
                    if (result == null || result.Count() == 0)
                    {
                        AccountGroupInfos.Add(new AccountGroupInfoModel
                        {
                            OperatorID = 0,
                            GroupID = 0,
                            AccountGroupName = "全部账号",
                            Productname = "全部账户",
                        });
                    }
                    // Group-type entries become items that carry their group number and a copy of
                    // their fund-account details. Permission-type entries become GroupID 0 items
                    // that carry their index. Any other type is skipped.
                    foreach (var group in UnitGroupInfos)
                    {
                        if (group.pd_account_group_type == (int)EnumFundGroupType.Group)
                        {
                            var item = new AccountGroupInfoModel
                            {
                                GroupID = group.group_no,
                                AccountGroupName = group.GroupName,
                                OperatorID = group.OperatorID
                            };
                            if (group.DetailInfoDatas != null)
                            {
                                foreach (var fundaccount in group.DetailInfoDatas)
                                {
                                    item.DetailInfoDatas.Add(fundaccount);
                                }
                            }
                            AccountGroupInfos.Add(item);
                        }
                        else if (group.pd_account_group_type == (int)EnumFundGroupType.PdPermission)
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel
                            {
                                GroupID = 0,
                                AccountGroupName = group.GroupName,
                                OperatorID = group.OperatorID,
                                index = group.Index
                            });
                        }
                    }
                    // Restores the selection by GroupID and yields null if nothing matches. The
                    // synthetic entry and every permission entry share GroupID 0, so a previous id
                    // of 0 resolves to the first of them in list order.
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault(o => o.GroupID == temp.GroupID);
                }
            }, "UpDateAccountGroups");
        }

        #endregion

        #region 功能：根据操作员权限加载账户

        /// <summary>
        /// 功能：加载账户
        /// </summary>
        protected void SetAccounts(string operatorNo)
        { 
            // Does nothing on a null or empty AllAccounts, so Accounts keeps its previous
            // contents.
            if (AllAccounts == null)
                return;
            if (AllAccounts.Count<=0)
                return;
            // Accounts is replaced by a new collection that keeps, in their original order, only
            // those accounts whose Product_No the operator is permitted for.
            Accounts = new ObservableCollection<Account>(from t in AllAccounts
                                                         where  DC.AccountDC.Ins.OperatorSupportPdDC.ExistsOpertorPd(operatorNo,t.Product_No)
                                                         select t);
        } 

        #endregion
        /// <summary>
        /// Thread entry point for DoChangeAsync: the argument must be a paraStruct, and its three
        /// fields are forwarded unchanged.
        /// </summary>
        void do_thread_method(object para)
        {
            paraStruct other = (paraStruct)para;
            AllDateChange(other.allselect, other.initiative, other.operatorfilter);
        }
        #region 功能：修改所有选中账户的订单数量
        /// <summary>
        /// 功能：修改所有账户的交易数量
        /// </summary>
        /// <param name="allselect">The allselect.主动更新全选/反选</param>
        /// <param name="initiative">主动更新账户的订单数量，反之只更新主单显示的信息</param>
        public void DoChangeAsync(bool? allselect = null, bool initiative = true, bool operatorfilter = false, bool ischeckall = false)
        {
            // In the check-all path the selection is applied at once on the calling thread, and
            // the change is announced before the quantity pass. AllDateChange later applies the
            // same allselect again.
            if (ischeckall)
            {
                if (allselect != null)
                {
                    
                    // With a non-empty filter list, only accounts that are also in it change.
                    // Intersect uses Account's default equality. For example, with 10 accounts and
                    // 4 in the filter, only those 4 are ticked or unticked.
                    if (FiliterAccounts != null && FiliterAccounts.Count > 0)
                    {
                        var fin = accounts.Intersect(FiliterAccounts);
                        foreach (var acc in fin)
                        {
                            acc.SetIsSelect(allselect.Value);
                        }
                    }
                    else
                    {
                        foreach (var acc in accounts)
                        {
                            acc.SetIsSelect(allselect.Value);
                        }
                    }
                }
                // The change notice and the checkbox reset run even when allselect is null, so a
                // plain refresh also updates the select-all state.
                OnAccountSelectChanged();
                ReSetAllCheckBox();
            }
            // When initiative is true, each call starts a fresh background thread and overwrites
            // the newThread field. As a background thread, it does not keep the process alive.
            // Otherwise the work runs on the caller's thread.
            if(initiative)
            {
                {
                    newThread = new Thread(do_thread_method);
                    paraStruct d = new paraStruct();
                    d.allselect = allselect;
                    d.initiative = initiative;
                    d.operatorfilter = operatorfilter;
                    newThread.Priority = ThreadPriority.Normal;
                    newThread.IsBackground = true;
                    newThread.Start(d);
                    
                }
            }
            else
            {
                AllDateChange(allselect, initiative, operatorfilter);
            }
        }
        void AllDateChange(bool? allselect, bool initiative, bool operatorfilter)
        {
            // Selection and quantity work is marshalled through myDispatachInvoke, so it runs on
            // the UI side even when this method is reached from the background thread.
            myDispatachInvoke(() =>
            {
                if (allselect != null)
                {
                    if (FiliterAccounts != null && FiliterAccounts.Count > 0)
                    {
                        var fin = accounts.Intersect(FiliterAccounts);
                        foreach (var acc in fin)
                        {
                            acc.SetIsSelect(allselect.Value);
                        }
                    }
                    else
                    {
                        foreach (var acc in accounts)
                        {
                            acc.SetIsSelect(allselect.Value);
                        }
                    }
                }
                // Runs after the selection step so that DoCalcQty sees the updated IsSelect flags.
                DoCalcQty(initiative);
                 
            }, "AllDateChange");
        }
        void DoCalcQty(bool initiative)
        {
            // With no quantity type chosen there is nothing to calculate, so the method returns
            // before any position binding or parameter setup.
            if (QtyTypeInfo == null)
                return;
            // Works on a copy of Accounts, so the loop is not affected if Accounts is replaced
            // while it runs.
            var newAccounts = new List<Account>();
            myDispatachInvoke(() =>
            {

                
                    newAccounts.AddRange(Accounts);

                    Binding_Accounts2StockPositionInfosEx(newAccounts);
                  
                    // 设置参数
                    SetParameter();
                    // When initiative is false, only positions are rebound and parameters set;
                    // existing order quantities are left as they are.
                    if (initiative)
                    {
                       
                            // 遍历每一个账户，计算并赋值下单量
                            foreach (var accc in newAccounts)
                            {
                                
                                {
                                    // Unselected accounts are zeroed but still get the current
                                    // quantity-type label, so every row shows the same type.
                                    if (!accc.IsSelect)
                                    {
                                        accc.OrderQty = 0;
                                        accc.QtyParameter = 0;
                                        accc.StrQtyTypeInfo = QtyTypeInfo.Name_type;                                    
                                    }
                                    else
                                    {
                                        {
                                            // The minimum order unit falls back to 1 when no
                                            // contract is selected.
                                            accc.OrderOtyMinUnit = SelectedContractCode == null ? 1 : SelectedContractCode.MinUnit;

                                            accc.StrQtyTypeInfo = QtyTypeInfo.Name_type;                                           
                                            accc.QtyParameter = 0;
                                            // QtyParameter is zeroed before CalcOneQty runs, then
                                            // derived back from the new OrderQty.
                                            // isSettingParameter is raised only around that
                                            // back-computation and stays set if it throws.
                                            accc.OrderQty = CalcOneQty(accc, true);
                                            isSettingParameter = true;
                                            DoChangeQtyParameter(accc); 
                                            isSettingParameter = false;
                                        }
                                    }
                                }
                            }
                            ReSetAllCheckBox();
                    }
            }, "DoCalcQty");
        }
        void DoChangeQtyParameter(Account item)
        {
            // Price is nullable, and .Value throws when it has no value.
            var price = Price.Value;
            // A price below 0.00001 counts as "no price". The last traded price is then used,
            // rounded to the contract precision and clamped to the price limit for the side.
            // Example: last 10.237 at precision 2 gives 10.24; buying with an upper limit of 10.20
            // gives 10.20.
            if (Price < 0.00001 && RealTimeData != null && SelectedContractCode != null)
            {
                price = Math.Round(RealTimeData.LastPrice, SelectedContractCode.Precision);

                if (IsSelectBuy || traderdir == 1)
                {
                    // 买入价格不能超过涨停价
                    price = Math.Min(price, RealTimeData.UpperLimitPrice);
                }
                else if (IsSelectSell || traderdir == 2)
                {
                    // 卖出价格不能低于跌停价
                    price = Math.Max(price, RealTimeData.LowerLimitPrice);
                }
            }

                // Without a selected contract, QtyParameter is left untouched. Quantity types not
                // listed in the switch also leave it unchanged.
                if (SelectedContractCode != null)
                {
                    switch (intqtytype)
                    {
                        case 1:
                            // Type 1: the parameter is the share quantity itself.
                            item.QtyParameter = item.OrderQty;
                            break;
                        case 2:
                            // Type 2: order value in units of 10,000. Example: 5000 shares at
                            // 12.00 gives 6.
                            item.QtyParameter = item.OrderQty*price/10000;
                            break;
                        case 14:
                            // Type 14 scales the type 2 value by the account's margin level.
                            item.QtyParameter = item.OrderQty * price / 10000 *
                                                    MarginLevelValue(item);
                            break;
                        case 3:
                        case 8:
                            // Types 3 and 8: order value as a percentage of current NAV or of
                            // opening NAV. Example: 1000 at 10.00 against a NAV of 200000 gives 5.
                            var value =
                                intqtytype == 3
                                    ? item.NAV
                                    : item.BeginNAV;
                            item.QtyParameter = item.OrderQty*price/value*100;
                            break;
                        case 4:
                            // Type 4: percentage of the account's current holding quantity.
                            item.QtyParameter = item.OrderQty/item.Current_qty*100;
                            break;
                        case 5:
                            // Type 5 compares against available funds for direction 5 or 6 and for
                            // buys, and gives 0 when those funds are 0. For sells it compares
                            // against the quantity available to sell. With a non-positive price
                            // the parameter is left unchanged.
                            if (traderdir == 5 || traderdir == 6)
                            {
                                if (price > 0)
                                {
                                    item.QtyParameter = item.AvailableCommand != 0 ? item.OrderQty*price/item.AvailableCommand*100 : 0;
                                }
                            }
                            else if (price > 0)
                            {
                                if (IsSelectBuy || traderdir == 1)
                                {
                                    item.QtyParameter = item.AvailableCommand != 0 ? item.OrderQty*price/item.AvailableCommand*100 : 0;
                                }
                                else if (price > 0 && (IsSelectSell || traderdir == 2))
                                {
                                    item.QtyParameter = item.OrderQty/
                                                            item.Command_available_qty*100;
                                }
                            }
                            break;
                        case 7:
                            // Type 7: percentage of the holding quantity at the start.
                            item.QtyParameter = item.OrderQty/item.Begin_qty*100;
                            break;
                        case 9:
                            var totalAssetPdBegin = item.BeginEvaluNAVAsset;

                            // Types 9 and 10 give 0 unless both the price and the opening
                            // evaluated asset are positive. Example: 2000 at 5.00 against 500000
                            // gives 2.
                            if (price > 0 && totalAssetPdBegin > 0)
                            {
                                item.QtyParameter = item.OrderQty*price/
                                                        totalAssetPdBegin*100;
                            }
                            else
                            {
                                item.QtyParameter = 0;
                            }
                            break;
                        case 10:
                            var totalAssetPdPreBegin = item.PD_Begin_Evalu_Nav_Asset;

                            if (price > 0 && totalAssetPdPreBegin > 0)
                            {
                                item.QtyParameter = item.OrderQty*price/
                                                        totalAssetPdPreBegin*100;
                            }
                            else
                            {
                                item.QtyParameter = 0;
                            }
                            break;
                        case 28:
                            {
                                // Type 28: margin-weighted order value as a percentage of free
                                // margin, computed only for a positive price.
                                if (price > 0)
                                {
                                    item.QtyParameter = item.OrderQty * price *
                                        MarginLevelValue(item) / item.FreeMargin * 100;
                                }
                                break;
                            }
                        case 12:
                            // Type 12: a buy is measured in quantity against MarginDebt;
                            // otherwise, given a positive price, order value is measured against
                            // FinancingLiabilities.
                            if (IsSelectBuy || traderdir == 1)
                            {
                                item.QtyParameter = item.OrderQty / item.MarginDebt * 100;
                            }
                            else if (price > 0)
                            {
                                item.QtyParameter = item.OrderQty*price/
                                                    item.FinancingLiabilities*100;
                            }
                            break;
                        case 17:
                            // Types 17, 11 and 19 give order value as a percentage of all assets,
                            // product NAV and product total assets, and are skipped when the price
                            // is not positive.
                            if (price > 0)
                            {
                                item.QtyParameter = item.OrderQty*price/item.AllAsset*100;
                            }
                            break;
                        case 11:
                            if (price > 0)
                            {
                                item.QtyParameter = item.OrderQty*price/item.ProductNAV*100;
                            }
                            break;
                        case 19:
                            if (price > 0)
                            {
                                item.QtyParameter = item.OrderQty*price/item.PdAllAsset*100;
                            }
                            break;
                        case 23:
                            // Type 23 compares value against BeginAmt for direction 5 or 6 and for
                            // buys; a sell compares quantity against the holding at the start.
                            if (traderdir == 5 || traderdir == 6)
                            {
                                if (price > 0)
                                {
                                    item.QtyParameter = item.OrderQty*price/
                                                            (item.BeginAmt)*100;
                                }
                            }
                            else if (price > 0)
                            {
                                if (IsSelectBuy || traderdir == 1)
                                {
                                    item.QtyParameter = item.OrderQty*price/
                                                            (item.BeginAmt)*100;
                                }
                                else if (price > 0 && (IsSelectSell || traderdir == 2))
                                {
                                    item.QtyParameter = item.OrderQty/item.Begin_qty*100;
                                }
                            }
                            break;
                    }
                }
            
        }
        /// <summary>
        /// 获取选中账户个数
        /// </summary>
        public int GetTotalAccountCount()
        {
            // When a filter list is non-empty and differs in size from Accounts, only selected
            // accounts inside the filter are counted. Example: 10 accounts, 4 filtered, 3 of them
            // selected plus 2 selected outside gives 3.
            if (FiliterAccounts.Count != 0 && FiliterAccounts.Count != Accounts.Count)
            {
                TotalAccountCount = Accounts == null
                                        ? 0
                                        : Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts).Count();
            }
            else
            {
                TotalAccountCount = Accounts == null
                                        ? 0
                                        : Accounts.Where(p => p.IsSelect).Count();
                
            }
            return TotalAccountCount;
        }
        /// <summary>
        /// 账户列表改变时及数量改变时重置全选按钮的状态
        /// </summary>
        /// <returns></returns>
        public  bool? ReSetAllCheckBox()
        {
            // Returns false without touching IsAllSelected when there are no accounts.
            if (Accounts == null)
            {
                return false;
            }
            
            // Three-state result: true when every filtered account (or every account) is selected,
            // false when none is, null when some are. Each branch recounts through
            // GetTotalAccountCount, which also updates TotalAccountCount.
            if (FiliterAccounts.Count != 0 && FiliterAccounts.Count != Accounts.Count && GetTotalAccountCount() == Accounts.Intersect(FiliterAccounts).Count())
            {
                IsAllSelected = true;
            }
            else if ( GetTotalAccountCount() == Accounts.Count)
            {
                IsAllSelected = true;
            }
            else if (GetTotalAccountCount() == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;
            }
            return IsAllSelected;
        }
        #endregion
        public void DoUpdateData()
        {
            var newAccounts = new List<Account>();
            // Copies Accounts so that binding works on a stable list.
            newAccounts.AddRange(Accounts.ToList());
          
            // Failures during binding or aggregate refresh are logged at debug level and
            // swallowed, so the caller never sees them.
            try
            {
                Binding_Accounts2StockPositionInfosEx(newAccounts);
                UpdateCalculateAggregates(gridView);
            }
            catch(Exception ext)
            {
                LogHelper.Logger.Debug(ext.Message);
            }
        }
    }
}

/*
 * Loads the Rzrq-type accounts this command view model shows and adds to each its product total
 * asset, free margin, financing liability and asset-change text. With group 0 it takes every
 * account that passes the product filter; otherwise it takes the members of the chosen group in
 * their stored order. GroupSetAccounts rebuilds AllAccounts, the operator list and its selection,
 * the product and allot-type choices, then copies the result into RealAccounts. AccountsFilter
 * later copies matching entries from that copy into the displayed Accounts. Each Account raises
 * events back into the item handlers, which keep TotalOrderQty, the operator choices and
 * per-account quantities in step with selection and parameter changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data;

using System.Collections.Concurrent;

using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;

using WELVAVEX.Client.Contract.SDK;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;

using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Rebuilds every account-related collection from scratch, so it can run again when the
        /// group changes. The first call does the one-time link-hold publishing, and later calls
        /// refresh selection instead. The group it tests and walks is read from accountGroupInfo
        /// and AccountGroupInfo.
        /// </summary>
        public void GroupSetAccounts(AccountGroupInfoModel value)
        {
            // The saved select-all flag defaults to true when absent and decides whether each new
            // Account starts selected.
            st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            IsAllSelected = st.IsAllSelected;
            // Lists and the order total are reset first so that accounts from a previous group do
            // not carry over into the new list.
            OperatorInfos.Clear();
            Accounts.Clear();
            AllAccounts.Clear();
            TotalOrderQty = 0;
            var accoutTemps = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            // i counts accounts that have fed the operator list: the account seen at i == 0 seeds
            // OperatorInfos, and each later one narrows it.
            int i = 0;
            // Pending margin updates are fetched once and matched below by product, asset account
            // and exchange group.
            var changeList = RzrqAvailableMarginHelper.AvailableMarginHelper.GetUpdateList();
            // Group 0 means no group: accounts are taken in data-center order instead of group
            // order.
            if (accountGroupInfo.GroupID == 0)
            {
                foreach (var item in accoutTemps)
                {
                    // Both the product filter and the Rzrq asset account type must pass. Other
                    // accounts are neither listed nor used for operators.
                    if (FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No) && item.AssetAccoType == (int)OrgType.Rzrq)
                    {
                        // IsAllSelected is nullable, and null is treated as not selected.
                        Account model = new Account(item, IsAllSelected ?? false, isSelectBuy);
                        // These four handlers route this account's quantity, selection and
                        // parameter changes back into the view model's totals and operator list.
                        model.AddEventHandler(AccountEventType.OrderQtyEvent, ItemOrderQtyChanged);
                        model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);
                        model.AddEventHandler(AccountEventType.QtyParameterEvent, ItemQtyParameterChanged);
                        model.AddEventHandler(AccountEventType.OrderQtyEvent2, ItemOrderQtyChanged2);
                        //产品总资产                    
                        var pdNavs = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav;
                        // ProductsNav may be null. With no list, or no entry for this product,
                        // PdAllAsset is 0.
                        var pdNav = pdNavs?.FirstOrDefault(o => o.Pd_No == item.Product_No);
                        model.PdAllAsset = pdNav == null ? 0 : pdNav.PD_All_Asset;
                        var change = changeList.FirstOrDefault(o => o.Product_No == model.Product_No
                                        && o.AssetAccoNo == model.AssetAccoNo && o.Exch_group_No == model.Exch_group_No);
                        // Without a pending margin update, the account keeps the margins it was
                        // built with.
                        if (change != null)
                        {
                            model.FreeMargin = change.CommandAvailable;
                            model.AssetAccoFreeMargin = change.AssetAccoCommandAvailable;
                        }
                        // Financing liability is the sum of fina_comm_can_return over debt_type 1
                        // rows for this exact product, asset account and exchange group, floored
                        // at zero. For example, rows of 300 and -500 give -200, which is stored as
                        // 0.
                        model.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().
                                Where(o => o.debt_type == 1 && o.asset_acco_no == model.AssetAccoNo && o.pd_no == model.Product_No && o.exch_group_no == model.Exch_group_No)
                                .Sum(p => p.fina_comm_can_return);
                        model.FinancingLiabilities = model.FinancingLiabilities < 0 ? 0 : model.FinancingLiabilities;
                        model.AssetChange = ProductAssetChangeDC.Ins.GetChangeDescByProductNo(model.Product_No);
                        AllAccounts.Add(model);
                        ReSetAllCheckBox();
                        #region OperatorInfo
                        // On a PB system the operator list is the set of operators allowed by the
                        // workflows of all listed accounts' products. It is seeded by the first
                        // account and intersected with each later one.
                        if (ConfigDataCenter.IsPBSystem)
                        {
                            var wf = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
                            if (wf != null)
                            {
                                if (i == 0)
                                {
                                    // Workflow type 1 reads the product's Rzrq workflow, keyed as
                                    // product number, a dash, then the enum's integer value.
                                    if (wf.workflow_type == 1)
                                    {
                                        var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.Rzrq);
                                        wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                        // Only operators the current user can see enter the seed.
                                        // The visibility check is not repeated when later accounts
                                        // narrow the list.
                                        foreach (var o in wf.opor_noList)
                                        {
                                            if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(o))
                                            {
                                                OperatorInfos.Add(new OperatorInfoModel
                                                {
                                                    OperatorNo = o,
                                                    Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o),
                                                });
                                            }
                                        }
                                    }
                                    else if (wf.workflow_type == (int)WorkFlowTypeEnum.MultIsolation)
                                    {
                                        // Decrementing here cancels the i++ below, so a
                                        // MultIsolation product neither seeds nor narrows the
                                        // list, and the next account seeds instead.
                                        i--;
                                    }
                                    else
                                    {
                                        // Any other workflow type seeds from the product's
                                        // TradeCommand workflow.
                                        var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.TradeCommand);
                                        wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                        foreach (var o in wf.opor_noList)
                                        {
                                            if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(o))
                                            {
                                                OperatorInfos.Add(new OperatorInfoModel
                                                {
                                                    OperatorNo = o,
                                                    Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o),
                                                });
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Later accounts intersect the list: operators missing from
                                    // this product's workflow are removed. The loop walks
                                    // backwards so a removal does not shift entries it has not
                                    // visited yet.
                                    if (wf.workflow_type == 1)
                                    {
                                        var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.Rzrq);
                                        wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                        for (int j = OperatorInfos.Count - 1; j >= 0; j--)
                                        {
                                            if (!wf.opor_noList.Contains(OperatorInfos[j].OperatorNo))
                                            {
                                                OperatorInfos.Remove(OperatorInfos[j]);
                                            }
                                        }
                                    }
                                    else if (wf.workflow_type == 4)
                                    {

                                    }
                                    else
                                    {
                                        // Types other than 1 and 4 narrow by the TradeCommand
                                        // workflow, while type 4 leaves the list as it is.
                                        var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.TradeCommand);
                                        wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                        for (int j = OperatorInfos.Count - 1; j >= 0; j--)
                                        {
                                            if (!wf.opor_noList.Contains(OperatorInfos[j].OperatorNo))
                                            {
                                                OperatorInfos.Remove(OperatorInfos[j]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside a PB system, operators come from the account's exchange
                            // groups and are merged without duplicates.
                            OperatorInfosAdd(item);
                        }
                        #endregion
                        // i also advances for an account whose product has no workflow. If such an
                        // account comes first, no account seeds, and OperatorInfos stays empty on
                        // a PB system.
                        i++;
                    }
                }
            }
            else
            {
                // For a real group, members are visited in ascending Index, which sets the initial
                // order of AllAccounts.
                foreach (var detailUnit in AccountGroupInfo.DetailInfoDatas.OrderBy(p => p.Index))
                {
                    // A member matches the loaded account with the group's OperatorID and the same
                    // exchange group, product and asset account numbers. Members with no match are
                    // skipped silently.
                    var item = accoutTemps.FirstOrDefault(o =>
                    {
                        if (AccountGroupInfo.OperatorID == o.OperatorID)
                        {
                            if (detailUnit.exch_group_no.CompareTo(o.Exch_group_No) == 0)
                            {
                                if (detailUnit.pd_no.CompareTo(o.Product_No) == 0)
                                {
                                    if (detailUnit.asset_acco_no == o.AssetAccoNo)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        return false;
                    });
                    if (item != null)
                    {
                        if (FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No) && item.AssetAccoType == (int)OrgType.Rzrq)
                        {

                            // The group's detail entry is passed to the Account along with the
                            // shared selection defaults.
                            Account model = new Account(item, IsAllSelected ?? false, isSelectBuy, detailUnit);
                            model.AddEventHandler(AccountEventType.OrderQtyEvent, ItemOrderQtyChanged);
                            model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);
                            model.AddEventHandler(AccountEventType.QtyParameterEvent, ItemQtyParameterChanged);
                            model.AddEventHandler(AccountEventType.OrderQtyEvent2, ItemOrderQtyChanged2);
                            //产品总资产                    
                            var pdNavs = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav;
                            var pdNav = pdNavs?.FirstOrDefault(o => o.Pd_No == model.Product_No);
                            model.PdAllAsset = pdNav == null ? 0 : pdNav.PD_All_Asset;
                            var change = changeList.FirstOrDefault(o => o.Product_No == model.Product_No
                                            && o.AssetAccoNo == model.AssetAccoNo && o.Exch_group_No == model.Exch_group_No);
                            // In this branch only FreeMargin is taken from the update, so
                            // AssetAccoFreeMargin keeps its built value.
                            if (change != null)
                            {
                                model.FreeMargin = change.CommandAvailable;
                            }
                            model.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().
                                    Where(o => o.debt_type == 1 && o.asset_acco_no == model.AssetAccoNo && o.pd_no == model.Product_No && o.exch_group_no == model.Exch_group_No)
                                    .Sum(p => p.fina_comm_can_return);
                            model.FinancingLiabilities = model.FinancingLiabilities < 0 ? 0 : model.FinancingLiabilities;
                            model.AssetChange = ProductAssetChangeDC.Ins.GetChangeDescByProductNo(model.Product_No);
                            AllAccounts.Add(model);
                            ReSetAllCheckBox();
                            #region OperatorInfo
                            // Same seed-and-intersect operator rule as in the group 0 branch, with
                            // i counting only accounts that passed the filters.
                            if (ConfigDataCenter.IsPBSystem)
                            {
                                var wf = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
                                if (wf != null)
                                {
                                    if (i == 0)
                                    {
                                        if (wf.workflow_type == 1)
                                        {
                                            var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.Rzrq);
                                            wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                            foreach (var o in wf.opor_noList)
                                            {
                                                if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(o))
                                                {
                                                    OperatorInfos.Add(new OperatorInfoModel
                                                    {
                                                        OperatorNo = o,
                                                        Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o),
                                                    });
                                                }
                                            }
                                        }
                                        else if (wf.workflow_type == (int)WorkFlowTypeEnum.MultIsolation)
                                        {
                                            i--;
                                        }
                                        else
                                        {
                                            var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.TradeCommand);
                                            wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                            foreach (var o in wf.opor_noList)
                                            {
                                                if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(o))
                                                {
                                                    OperatorInfos.Add(new OperatorInfoModel
                                                    {
                                                        OperatorNo = o,
                                                        Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o),
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (wf.workflow_type == 1)
                                        {
                                            var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.Rzrq);
                                            wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                            for (int j = OperatorInfos.Count - 1; j >= 0; j--)
                                            {
                                                if (!wf.opor_noList.Contains(OperatorInfos[j].OperatorNo))
                                                {
                                                    OperatorInfos.Remove(OperatorInfos[j]);
                                                }
                                            }
                                        }
                                        else if (wf.workflow_type == 4)
                                        {

                                        }
                                        else
                                        {
                                            var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.TradeCommand);
                                            wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                            for (int j = OperatorInfos.Count - 1; j >= 0; j--)
                                            {
                                                if (!wf.opor_noList.Contains(OperatorInfos[j].OperatorNo))
                                                {
                                                    OperatorInfos.Remove(OperatorInfos[j]);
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
                            #endregion
                            i++;
                        }
                    }
                }
            }
            foreach (var item in AllAccounts)
            {
                GetMarginLevel(item);
            }
            // The operator saved in settings wins while it is still in the list; otherwise the
            // first operator is chosen, whatever was selected before. With an empty list,
            // OperatorInfo becomes null.
            var operatorInfoTemp = OperatorInfos.FirstOrDefault(p => p.OperatorNo == st.OperatorNo);
            if (OperatorInfo == null)
            {
                if (operatorInfoTemp == null)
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
                if (operatorInfoTemp == null)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                }
                else
                {
                    OperatorInfo = operatorInfoTemp;
                }
            }
            // Product choices hold one entry per product number found in Accounts, named after the
            // first account of that product, and the first entry becomes the default.
            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            var groupProds = from r in Accounts group r by r.Product_No;
            foreach (var item in groupProds)
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(item.First().Product_Name, item.First().Product_No));
            }
            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            // The previous quantity type is captured before AllotTypeInfosInit rebuilds the
            // choices. A value of 0 means none was chosen yet.
            var oldtypevalue = this.allotTypeInfo == null ? 0 : this.allotTypeInfo.Qty_type;

            AllotTypeInfosInit();
            // A locked allotment always uses the saved lock type. Otherwise the previous type is
            // kept, or the saved default is used on first load, and any miss falls back to the
            // first choice.
            if (IsLockAllot)
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == st.LockAllot_Qty_type);
            }
            else
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == (oldtypevalue == 0 ? st.Allot_Qty_type : oldtypevalue));
            }
            if (AllotTypeInfo == null)
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
            }
            // Later calls recompute through DoChangeAsync(null) unless IsShowAllot is set, and
            // then reapply selection. The first call instead sets the flag and does the link-hold
            // setup.
            if (InitedAccountGroupInfo)
            {
                if (!IsShowAllot)
                {
                    DoChangeAsync(null);
                }
                SelectAccount();
            }
            else
            {
                InitedAccountGroupInfo = true;
                // The saved link_hold flag defaults to the current LinkHold value.
                LinkHold = ConfigCenter.Instance.GetConfigBool(configtype, "link_hold", LinkHold);
                if (LinkHold && AllAccounts!=null)
                {
                    // Only selected accounts are passed on, reduced to product, exchange group and
                    // asset account. LinkHoldAccountDataCenter is initialised with them before the
                    // same arguments are published on the event aggregator.
                    var argss = new SelectRzrqAccountEventArgs();
                    argss.AccountInfo = new List<AccountBaseInfo>();
                    foreach (var item in AllAccounts.Where(p => p.IsSelect))
                    {
                        var info = new AccountBaseInfo()
                        {
                            AssetAccoNo = item.AssetAccoNo,
                            Exch_group_No = item.Exch_group_No,
                            Product_No = item.Product_No,
                        };
                        argss.AccountInfo.Add(info);
                    }
                    argss.ISCommand = true;
                    LinkHoldAccountDataCenter.Instance.InitRzrq(argss, true);
                    EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Publish(argss);
                }
            }
            // Unless the saved order type is empty or equals "公平交易", accounts are reordered by a
            // per-account index read from configuration.
            var s = DataCenter.ConfigCenter.Instance.GetConfigStr(DataCenter.ConfigType.PlatformComboBox, "order_type");
            if (string.IsNullOrEmpty(s) || s.Equals("公平交易"))
            {
                AllAccounts = new ObservableCollection<Account>(AllAccounts);
            }
            else
            {
                foreach (var item in AllAccounts)
                {
                    // The configuration key is product, exchange group and asset account joined by
                    // dashes, for example "12-3-5".
                    string key = item.Product_No.ToString() + "-" + item.Exch_group_No.ToString() + "-" + item.AssetAccoNo;
                    try
                    {
                        // A stored value that int.Parse rejects is logged, and that account's
                        // Index stays as it was.
                        item.Index = int.Parse(DataCenter.ConfigCenter.Instance.GetAccountIndex(AccountLevel.XWDaiM, 0, key).ToString());
                    }
                    catch (Exception)
                    {
                        Commom.LogHelper.Logger.Error("转换账户指定顺序出现问题：" + key + " , 实际值为：" + DataCenter.ConfigCenter.Instance.GetAccountIndex(AccountLevel.XWDaiM, 0, key).ToString());
                    }
                }
                // OrderBy is stable, so equal indexes keep their load order. Indexes 2, 1, 1 sort
                // to the second, third, then first loaded account.
                AllAccounts = new ObservableCollection<Account>(AllAccounts.OrderBy(p => p.Index));
            }

            // RealAccounts is the unfiltered copy that AccountsFilter searches; Accounts is the
            // displayed subset.
            RealAccounts = new List<Account>(AllAccounts);
        }

        /// <summary>
        /// Rebuilds the displayed Accounts from RealAccounts, keeping entries whose ToString
        /// contains the text. The match is ordinal and case-sensitive, and an empty text keeps
        /// every entry. A null text makes string.Contains throw as soon as an account is tested.
        /// </summary>
        public void AccountsFilter(string text)
        {
            Accounts.Clear();
            if (RealAccounts != null && RealAccounts.Count > 0)
            {
                foreach (var item in RealAccounts)
                {
                    if (item != null)
                    {
                        var temp = item.ToString();
                        if (temp != null && temp.Contains(text))
                        {
                            // Asset-change text is read again for each account that passes the
                            // filter.
                            item.AssetChange = ProductAssetChangeDC.Ins.GetChangeDescByProductNo(item.Product_No);
                            Accounts.Add(item);
                            ReSetAllCheckBox();
                        }
                    }
                }
            }
            if (Accounts != null)
            {
                // TotalAccountCount counts selected accounts in the filtered view only, so
                // selected accounts hidden by the filter are not included.
                TotalAccountCount = Accounts.Where(p => p.IsSelect).Count();
            }
        }

        /// <summary>
        /// Adds the operators of each exchange group whose number equals the account's and skips
        /// operator numbers already present. Calling it once per account therefore builds a union
        /// across accounts.
        /// </summary>
        private void OperatorInfosAdd(AccountModel item)
        {
            foreach (var p in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                if (item.OperatorID == item.OperatorID && p.exch_group_no == item.Exch_group_No)
                {
                    foreach (var itemOp in p.OperatorInfoDatas)
                    {
                        var isExitOperator = OperatorInfos.FirstOrDefault(m => m.OperatorNo == itemOp.OperatorNo);
                        if (isExitOperator == null)
                        {
                            OperatorInfos.Add(new OperatorInfoModel
                            {
                                OperatorNo = itemOp.OperatorNo,
                                Operator_name = itemOp.Operator_name
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The total covers only selected accounts in the displayed Accounts, not hidden ones in
        /// RealAccounts.
        /// </summary>
        public void ItemOrderQtyChanged(object sender, AccountEventArg arg)
        {
            TotalOrderQty = Accounts.Where(p => p.IsSelect).Sum(o => o.OrderQty);
        }
        /// <summary>
        /// After notifying listeners and recalculating, a PB system that needs a trader rebuilds
        /// the operator choices from the selected displayed accounts.
        /// </summary>
        public void ItemIsSelectedChange(object sender, AccountEventArg arg)
        {

            OnAccountSelectChanged();
            DoChangeAsync();

            if (ConfigDataCenter.IsCommandNeedTrader && ConfigDataCenter.IsPBSystem)//需要工作流
            {
                // The chosen operator number is remembered so it can be picked again in the
                // rebuilt list. A value of 0 stands for no choice.
                var OpNo = 0;
                if (OperatorInfo != null)
                {
                    OpNo = OperatorInfo.OperatorNo;
                }
                int i = 0;
                // Operators are gathered in a local list with the same seed-and-intersect rule as
                // GroupSetAccounts, then swapped in as a whole.
                List<OperatorInfoModel> temp = new List<OperatorInfoModel>();
                {
                    foreach (var item in Accounts.Where(o => o.IsSelect))
                    {
                        var wf = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
                        if (wf != null)
                        {
                            if (i == 0)
                            {
                                if (wf.workflow_type == 1)
                                {
                                    var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.Rzrq);
                                    wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                    foreach (var o in wf.opor_noList)
                                    {
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(o))
                                        {
                                            temp.Add(new OperatorInfoModel
                                            {
                                                OperatorNo = o,
                                                Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o),
                                            });
                                        }
                                    }
                                }
                                else if (wf.workflow_type == (int)WorkFlowTypeEnum.MultIsolation)
                                {
                                    // As in GroupSetAccounts, this cancels the i++ below so the
                                    // next selected account seeds instead.
                                    i--;
                                }
                                else
                                {
                                    var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.TradeCommand);
                                    wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                    foreach (var o in wf.opor_noList)
                                    {
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(o))
                                        {
                                            temp.Add(new OperatorInfoModel
                                            {
                                                OperatorNo = o,
                                                Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o),
                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (wf.workflow_type == 1)
                                {
                                    var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.Rzrq);
                                    wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                    // Walks backwards so that removing an operator does not skip
                                    // the entry that follows it.
                                    for (int j = temp.Count - 1; j >= 0; j--)
                                    {
                                        if (!wf.opor_noList.Contains(temp[j].OperatorNo))
                                        {
                                            temp.Remove(temp[j]);
                                        }
                                    }
                                }
                                else if (wf.workflow_type == 4)
                                {
                                }
                                else
                                {
                                    var key = string.Format("{0}-{1}", item.Product_No, (int)WorkFlowTypeEnum.TradeCommand);
                                    wf = DataToNoMap.Instance.GetProductWorkFlowByStr(key);
                                    for (int j = temp.Count - 1; j >= 0; j--)
                                    {
                                        if (!wf.opor_noList.Contains(temp[j].OperatorNo))
                                        {
                                            temp.Remove(temp[j]);
                                        }
                                    }
                                }
                            }
                        }
                        i++;
                    }
                    // The new collection and the selection are assigned through the Dispatcher, so
                    // they are set on its thread. If the remembered operator is not in the new
                    // list, OperatorInfo becomes null; with no remembered operator, OperatorInfo
                    // is left as it was.
                    Dispatcher.Invoke(() =>
                    {
                        OperatorInfos = new ObservableCollection<OperatorInfoModel>(temp);
                        if (OpNo != 0)
                        {
                            OperatorInfo = OperatorInfos.FirstOrDefault(p => p.OperatorNo == OpNo);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Recomputes the changed account's quantity, then propagates its parameters. Parameter
        /// events raised while isSettingParameter is true return without doing anything, which
        /// stops DoChangeQtyParameter from re-entering this handler.
        /// </summary>
        public void ItemQtyParameterChanged(object sender, AccountEventArg arg)
        {
            // The sender is cast with as, so a sender that is not an Account leads to a
            // NullReferenceException. CalcOneQty is called with false for this single account.
            if (!isSettingParameter)
            {
                (sender as Account).OrderQty = CalcOneQty(sender as Account, false);
                isSettingParameter = true;
                DoChangeQtyParameter(sender as Account);
                isSettingParameter = false;
            }
        }
    }
}

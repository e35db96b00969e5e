/*
 * Keeps the multi-account order panel's account rows in step with pushes and query replies from
 * the account, trading and position data centers. Each handler moves its work onto the trade
 * dispatcher through TradeDispatachInvoke. It finds rows in Accounts by the triple Exch_group_No,
 * Product_No and AssetAccoNo, and calls DoUpdateData when a tracked field changes. The cash query
 * flags and the position reply count together gate DoCalcAfterQuery, which recalculates only once
 * both kinds of reply have arrived and a contract is selected. UnInit detaches every handler and
 * saves settings before the base teardown.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using TradeBase;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.Model;
using System.Windows.Threading;
using System.Windows;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuCommandInputViewModel:AccountArea,IQuotaCallBack
    {
        /// <summary>
        /// Handles a batch of account query results and records which cash query round finished.
        /// </summary>
        private void InStockAccountDataCenter_OnAllAccountForQueryUpdated(ClientType clientType, List<AccountModel> ResultList,
            bool IsSuccess, string ReqInfo)
        {
            // Replies for other client types are ignored, so only this panel's own queries move
            // its flags.
            if (clientType != ThisClientType)
            {
                return;
            }
            if (clientType == ThisClientType && ResultList != null && IsSuccess)
            {
                // Both rounds set their own flag, but only REQ_CHASH_SECOND is checked in
                // DoCalcAfterQuery.
                if (ReqInfo == ConfigCenter.RESULT_FIRST)
                {
                    REQ_CHASH_FIRST = true;
                }
                else if (ReqInfo == ConfigCenter.RESULT_SECOND)
                {
                    REQ_CHASH_SECOND = true;
                }

                // Set inside the dispatched lambda when any returned account matches a displayed
                // row, so DoUpdateData runs at most once per batch.
                bool update = false;
                TradeDispatachInvoke(new Action(() =>
                {
                    foreach (var item in ResultList)
                    {
                        if (Accounts.FirstOrDefault(p => p.AccountInfo.Exch_group_No == item.Exch_group_No &&
                       p.AccountInfo.Product_No == item.Product_No &&
                       p.AccountInfo.AssetAccoNo == item.AssetAccoNo) != null)
                        {
                            update = true;
                        }
                    }

                    if (update)
                    {
                        DoUpdateData();
                    }

                    // Runs whether or not any row matched, since the position side may already
                    // have completed.
                    DoCalcAfterQuery();
                }));
            }
        }

        /// <summary>
        /// Counts successful position query replies while a contract is selected.
        /// </summary>
        private void InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate(ClientType clientType, List<StockPositionInfoModel> ResultList,
            bool IsSuccess, string ReqInfo)
        {
            TradeDispatachInvoke(() =>
            {
                // Replies that arrive with no selected contract are not counted, so the threshold
                // below is reached only after a selection.
                if (SelectedContractCode == null)
                {
                    return;
                }

                if (clientType == ThisClientType & IsSuccess)
                {
                    CalcAccountCount++;

                    // Two replies are expected per sent query. With QuerySendCount of 3, the sixth
                    // successful reply sets REQ_POSITION, and each later reply triggers the check
                    // again.
                    if (CalcAccountCount >= QuerySendCount * 2)
                    {
                        REQ_POSITION = true;

                        DoCalcAfterQuery();
                    }
                }
            });
        }

        /// <summary>
        /// The second cash round, the position replies and a selected contract must all be present
        /// before the recalculation is started.
        /// </summary>
        private void DoCalcAfterQuery()
        {
            if (REQ_CHASH_SECOND && REQ_POSITION && SelectedContractCode != null)
            {
                DoChangeAsync(null,true, false);
            }
        }

        /// <summary>
        /// Lazily creates the command once, so every binding shares the same instance.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Passes the live grid and a fixed layout key to the column settings dialog.
            var vm = new GridParamDlgViewModel("FutuMultiCommandInputViewAcc", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            // Exports the grid as it is currently shown, with this view model passed as the owner.
            helper.Export(gridView, this);
        }

        /// <summary>
        /// Sends one cash request per displayed account on the dispatcher. It passes ThisClientType
        /// as an int, the same value that the query handlers compare clientType against.
        /// </summary>
        public void QueryAccountAndPositionInfo()
        {
            TradeDispatachInvoke(() =>
            {
                foreach (var item in Accounts)
                {
                    AccountDataCenterManager.Instance.InAccountDataCenter.ReqSecuCash
       (
       item.AccountInfo.Exch_group_No,
       item.AccountInfo.Product_No,
       item.AccountInfo.AssetAccoNo,
       (int)ThisClientType);
                }
            });
        }

        /// <summary>
        /// Reacts to a position chosen elsewhere. It acts only when the event is flagged as a
        /// command and an account group is selected.
        /// </summary>
        private void DoUpdateBySelectedPosition(SelectedMutilFutuPositionArgs obj)
        {
            if (obj.IsCommand == false)
            {
                return;
            }

            if (AccountGroupInfo == null)
            {
                return;
            }

            // Looks up the contract by its code number. If nothing matches, SelectedContractCode
            // becomes null, which also stops the position counting above.
            SelectedContractCode = ContractCodeCenter.ContractCodeInfos.FirstOrDefault(p => p.Contrc_code_no == obj.ContrcCodeNo);

            if (SelectedContractCode != null && IsLockDir == false)
            {
                // A LngshtType of 1 selects sell-to-close, and any other value selects
                // buy-to-close. Neither is applied while IsLockDir is set.
                if (obj.LngshtType == 1)
                {
                    IsSelectSellClose = true;
                }
                else
                {
                    IsSelectBuyClose = true;
                }
            }

        }

        /// <summary>
        /// Applies product-level NAV figures to every row with that product number, so one entry
        /// can update several accounts.
        /// </summary>
        private void InAccountDataCenter_OnAccountProductNAVUpdated(List<ProductNavDataModel> PdNavList)
        {
            TradeDispatachInvoke(() =>
            {
                bool update = false;
                foreach (var item in PdNavList)
                {
                    foreach(var account in Accounts.Where(p=>p.AccountInfo.Product_No==item.Pd_No))
                    {
                        if(account != null)
                        {
                            // Each of the three values is copied only when it differs, and a
                            // refresh happens only if at least one of them changed.
                            if (account.AccountInfo.Pd_Nav != item.Nav)
                            {
                                account.AccountInfo.Pd_Nav = item.Nav;
                                update = true;
                            }
                            if (account.AccountInfo.PD_Begin_Evalu_Nav_Asset != item.PD_Begin_Evalu_Nav_Asset)
                            {
                                account.AccountInfo.PD_Begin_Evalu_Nav_Asset = item.PD_Begin_Evalu_Nav_Asset;
                                update = true;
                            }
                            if (account.AccountInfo.PD_Evalu_Nav_Asset != item.PD_Evalu_Nav_Asset)
                            {
                                account.AccountInfo.PD_Evalu_Nav_Asset = item.PD_Evalu_Nav_Asset;
                                update = true;
                            }
                        }
                    }
                }

                if (update)
                {
                    DoUpdateData();
                }

            });
        }

        /// <summary>
        /// Applies a single account push to its matching row, if there is one.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            TradeDispatachInvoke(() =>
            {
                var ac = Accounts.FirstOrDefault(p => p.AccountInfo.Exch_group_No == obj.Exch_group_No &&
                p.AccountInfo.Product_No == obj.Product_No &&
                p.AccountInfo.AssetAccoNo == obj.AssetAccoNo);
                if (ac != null)
                {
                    bool update = false;
                    if (ac.AccountInfo.NAV != obj.NAV)
                    {
                        ac.AccountInfo.NAV = obj.NAV;
                        update = true;
                    }
                    if (ac.AccountInfo.AvailableCommand != obj.AvailableCommand)
                    {
                        ac.AccountInfo.AvailableCommand = obj.AvailableCommand;
                        update = true;
                    }
                    // Triggers a refresh even when NAV and AvailableCommand did not change, if the
                    // stored total disagrees with the selected rows. For example, selected
                    // Available values of 100 and 50 against an AvailableAmtTotal of 120 give 150
                    // ≠ 120, so the rows are refreshed.
                    if (AvailableAmtTotal != Accounts.Where(o => o.IsSelect).Sum(p => p.AccountInfo.Available))
                    {
                        update = true;
                    }

                    if (update)
                    {
                        DoUpdateData();
                    }
                }
            });
        }

        /// <summary>
        /// Applies a batch of account pushes, comparing NAV and AvailableCommand against each
        /// matched row.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountsUpdated(List<AccountModel> accounts)
        {
            TradeDispatachInvoke(() =>
            {
                bool update = false;
                foreach (var item in accounts)
                {
                    Account ac = null;
                    // Entries with no matching row leave update unchanged.
                    ac = Accounts.FirstOrDefault(p => p.AccountInfo.Product_No == item.Product_No &&
                   p.AccountInfo.Exch_group_No == item.Exch_group_No && p.AccountInfo.AssetAccoNo == item.AssetAccoNo);
                    if (ac != null)
                    {
                        if (ac.AccountInfo.NAV != item.NAV)
                        {
                            ac.AccountInfo.NAV = item.NAV;
                            update = true;
                        }

                        if (ac.AccountInfo.AvailableCommand != item.AvailableCommand)
                        {
                            ac.AccountInfo.AvailableCommand = item.AvailableCommand;
                            update = true;
                        }
                    }

                    if (update)
                    {
                        DoUpdateData();
                    }
                }
            });
        }

        /// <summary>
        /// Writes position and close profit figures into the matching rows. DoUpdateData is not
        /// called here.
        /// </summary>
        private void FutuPositionHelper_PositionProfitUpdate(List<PositionAmtHelper> obj)
        {
            TradeDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    var ac = Accounts.FirstOrDefault(o => o.AccountInfo.AssetAccoNo == item.AssetAccoNo &&
                    o.AccountInfo.Exch_group_No == item.Exch_group_No && o.AccountInfo.Product_No == item.Product_No);
                    if (ac != null)
                    {
                        ac.AccountInfo.PositionProfit = item.PositionProfit;
                        ac.AccountInfo.CloseProfit = item.ClosePandl;
                        ac.AccountInfo.OldCloseProfit = item.OldClosePandl;
                        // The same position profit also goes into FutuPositionInfo, so both views
                        // of the row agree.
                        ac.FutuPositionInfo.PositionProfitByDate = item.PositionProfit;
                        // Runs after all three profit fields are assigned, so the amount
                        // calculation sees the new values.
                        ac.AccountInfo.CalcFutuAmt();
                    }
                }
            });
        }

        private void InAccountDataCenter_OnAccountForQueryUpdated(ClientType clienttype, AccountModel obj, bool result, string errorinfo)
        {
            // Failed replies, other client types and null models are all filtered out before
            // anything is dispatched.
            if (result && clienttype == ThisClientType && obj!=null)
            {
                TradeDispatachInvoke(() =>
                {
                    if (Accounts.FirstOrDefault(p => p.AccountInfo.Exch_group_No == obj.Exch_group_No &&
                    p.AccountInfo.Product_No == obj.Product_No &&
                    p.AccountInfo.AssetAccoNo == obj.AssetAccoNo) != null)
                    {
                        DoUpdateData();
                    }
                });
            }
        }

        /// <summary>
        /// Teardown stops the timer and quote subscription first, so no further callbacks reach a
        /// view model that is being released.
        /// </summary>
        public override void UnInit()
        {
            StopCalcFutuAmtTimer();

            QuotationDataCenter.Instance.RemoveSubQuotation(this);

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Unsubscribe(SortAccounts);
            EventAggregator.GetEvent<PubSubEvent<SelectedMutilFutuPositionArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Unsubscribe(UpDateAccountGroups);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(SetSysParam);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickTradeSumPositionCommandArgs>>().Unsubscribe(CalcByDoubleClickPosiInfo);
            // Each -= must name the same handler that was attached, or the data center singletons
            // keep calling this instance.
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountProductNAVUpdated -= InAccountDataCenter_OnAccountProductNAVUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountsUpdated -= InStockAccountDataCenter_OnAccountsUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnCalcAccountForQueryUpdated -= InStockAccountDataCenter_OnAllAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnCalcStockPositionForQueryUpdate -= InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate;

            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated -= InAccountDataCenter_OnAccountForQueryUpdated;

            // Settings are saved before base.UnInit runs.
            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// Adds the pseudo group with OperatorID and GroupID 0 that stands for all accounts.
        /// </summary>
        private void AddAllAccountGroup()
        {
            AccountGroupInfos.Add(new AccountGroupInfoModel()
            {
                OperatorID = 0,
                GroupID = 0,
                AccountGroupName = "全部账号",
                Productname = "全部账户",
            });
        }

        /// <summary>
        /// Leaves any existing choice alone and only picks the first group when nothing is
        /// selected.
        /// </summary>
        private void SelectDefaultAccountGroup()
        {
            if (AccountGroupInfo == null)
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
            }
        }

        //初始化数据
        private void UpdateAccountGroupsOnInit()
        {
            // The all-accounts entry is added before the saved group name is looked up, so a saved
            // name of that group can match it.
            AccountGroupInfos.Add(new AccountGroupInfoModel()
            {
                OperatorID = 0,
                GroupID = 0,
                AccountGroupName = "全部账号",
                Productname = "全部账户",
            });

            //初始化工作组
            AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);

            // When the saved name is not found, the first entry of AccountGroupInfos is used. That
            // entry is the all-accounts group only if the collection was empty before the Add.
            if (AccountGroupInfo == null)
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
            }
        }

        public delegate void ControlFocusHandler(string controlName);
    }
}

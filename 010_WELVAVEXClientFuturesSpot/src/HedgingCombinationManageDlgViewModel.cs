/*
 * Backs a dialog that lists, adds and deletes hedging combinations, each pairing a futures
 * product, account and exchange group with a spot one. The constructor fills the futures and spot
 * account lists from the two account data centers and keeps only accounts whose product passes the
 * command or order filter that isCommand picks. It also keeps unfiltered copies that are used only
 * to turn numbers into names. It then sends an asynchronous query, and the query's callback
 * rebuilds HedgingCombinationList on the dispatcher. Add and delete each send their own request,
 * and their success callbacks rerun that query so the list shows the result.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.FuturesSpot
{
    public class HedgingCombinationManageDlgViewModel : LDViewModelBase
    {
        private string _HedgingCombinationName;
        public string HedgingCombinationName
        {
            get { return _HedgingCombinationName; }
            set { SetProperty(ref _HedgingCombinationName, value); }
        }

        private ObservableCollection<AccountInfoModel> _FutuAccountList = new ObservableCollection<AccountInfoModel>();
        public ObservableCollection<AccountInfoModel> FutuAccountList
        {
            get { return _FutuAccountList; }
            set { SetProperty(ref _FutuAccountList, value); }
        }

        private AccountInfoModel _SelectedFutuAccount;
        public AccountInfoModel SelectedFutuAccount
        {
            get { return _SelectedFutuAccount; }
            set { SetProperty(ref _SelectedFutuAccount, value); }
        }

        private ObservableCollection<AccountInfoModel> _SpotAccountList = new ObservableCollection<AccountInfoModel>();
        public ObservableCollection<AccountInfoModel> SpotAccountList
        {
            get { return _SpotAccountList; }
            set { SetProperty(ref _SpotAccountList, value); }
        }

        private AccountInfoModel _SelectedSpotAccount;
        public AccountInfoModel SelectedSpotAccount
        {
            get { return _SelectedSpotAccount; }
            set { SetProperty(ref _SelectedSpotAccount, value); }
        }

        private ObservableCollection<HedgingCombinationModel> _HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>();
        public ObservableCollection<HedgingCombinationModel> HedgingCombinationList
        {
            get { return _HedgingCombinationList; }
            set { SetProperty(ref _HedgingCombinationList, value); }
        }

        private HedgingCombinationModel _SelectedHedgingCombination;
        public HedgingCombinationModel SelectedHedgingCombination
        {
            get { return _SelectedHedgingCombination; }
            set { SetProperty(ref _SelectedHedgingCombination, value); }
        }

        /// <summary>
        /// isCommand picks which product filter applies to the selectable accounts and later sets
        /// comm_trd_type on add; it is stored first because the spot loop reads IsCommand.
        /// </summary>
        public HedgingCombinationManageDlgViewModel(bool isCommand)
        {
            IsCommand = isCommand;

            // A null result from GetAccounts skips that source entirely, leaving its list empty
            // and nothing selected.
            if (AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts() != null)
            {
                foreach (var item in AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts())
                {
                    if (isCommand)
                    {
                        // Accounts whose product number fails the command filter are skipped; in
                        // order mode the order filter decides instead.
                        if (!FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!FilterAccountHelper.filterOrderAccountByPdNo(item.Product_No))
                        {
                            continue;
                        }
                    }

                    FutuAccountList.Add(new AccountInfoModel()
                    {
                        OperatorID = item.OperatorID,
                        Product_No = item.Product_No,
                        AccountName = item.AssetAccoName,
                        AccountNo = item.AssetAccoNo,
                        CoNo = item.CoNo,
                        Exch_group_Name = item.ExchGroupName,
                        Exch_group_No = item.Exch_group_No,
                        Product_Name = item.Product_Name
                    });
                }

                // When accounts pass the filter, the first one is preselected; with none,
                // SelectedFutuAccount stays null and DoAdd refuses to send.
                if (FutuAccountList.Count() != 0)
                {
                    SelectedFutuAccount = FutuAccountList.FirstOrDefault();
                }
            }

            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() != null)
            {
                foreach (var item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
                {
                    if (IsCommand)
                    {
                        if (!FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!FilterAccountHelper.filterOrderAccountByPdNo(item.Product_No))
                        {
                            continue;
                        }
                    }

                    SpotAccountList.Add(new AccountInfoModel()
                    {
                        OperatorID = item.OperatorID,
                        Product_No = item.Product_No,
                        AccountName = item.AssetAccoName,
                        AccountNo = item.AssetAccoNo,
                        CoNo = item.CoNo,
                        Exch_group_Name = item.ExchGroupName,
                        Exch_group_No = item.Exch_group_No,
                        Product_Name = item.Product_Name
                    });
                }

                if (SpotAccountList.Count() != 0)
                {
                    SelectedSpotAccount = SpotAccountList.FirstOrDefault();
                }
            }

            // These lookup lists skip the product filter, so combinations whose accounts cannot be
            // selected in this dialog still get their names resolved in the list.
            if (AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts() != null)
            {
                foreach (var item in AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts())
                {
                    FutuAccountListForHC.Add(new AccountInfoModel()
                    {
                        OperatorID = item.OperatorID,
                        Product_No = item.Product_No,
                        AccountName = item.AssetAccoName,
                        AccountNo = item.AssetAccoNo,
                        CoNo = item.CoNo,
                        Exch_group_Name = item.ExchGroupName,
                        Exch_group_No = item.Exch_group_No,
                        Product_Name = item.Product_Name
                    });
                }
            }

            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() != null)
            {
                foreach (var item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
                {
                    SpotAccountListForHC.Add(new AccountInfoModel()
                    {
                        OperatorID = item.OperatorID,
                        Product_No = item.Product_No,
                        AccountName = item.AssetAccoName,
                        AccountNo = item.AssetAccoNo,
                        CoNo = item.CoNo,
                        Exch_group_Name = item.ExchGroupName,
                        Exch_group_No = item.Exch_group_No,
                        Product_Name = item.Product_Name
                    });
                }
            }

            // The query is sent last, so the lookup lists are already full before any reply is
            // mapped.
            GetHedgingCombinationList();
        }

        private void GetHedgingCombinationList()
        {
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            var reqDto = new ReqFuncpubL_19_304DTO(operatorInfo.CommonDTO);
            reqDto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqDto.CommonDTO.func_code);
            // int.Parse throws FormatException if OperatorAccount is not a plain integer, and the
            // request is then never sent.
            reqDto.query_opor_no = int.Parse(operatorInfo.OperatorAccount);
            // The query sends comm_trd_type 0, while DoAdd sends 1 when opened with isCommand true
            // and 2 otherwise.
            reqDto.comm_trd_type = 0;

            string err = "";
            operatorInfo.TradeLogic.AsyncSend(reqDto, out err, req_OnReceviedCallBack);
        }

        void req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself first, so it runs once for each request.
            req.OnReceviedCallBack -= req_OnReceviedCallBack;

            // A failed query changes nothing, and the previous list stays on screen.
            if (req.IsSuccess)
            {
                // The reply is unpacked into one model per stored combination, mapped below in
                // reply order.
                List<FuncpubL_19_304Model> outDto = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                List<HedgingCombinationModel> Infos = new List<HedgingCombinationModel>();

                foreach (var item in outDto)
                {
                    // Each name comes from the first matching entry in the unfiltered lookup
                    // lists, or is an empty string when none matches. Exchange group names are
                    // matched on the group number alone: if two accounts share group 5, the name
                    // comes from whichever is listed first.
                    HedgingCombinationModel dto = new HedgingCombinationModel()
                    {
                        HedgingCombinationNo = item.row_id,
                        HedgingCombinationName = item.hedg_name,
                        FutuProduct = item.futu_order_pd_no,
                        FutuProductName = FutuAccountListForHC.FirstOrDefault(o => o.Product_No == item.futu_order_pd_no) == null ? "" : FutuAccountListForHC.FirstOrDefault(o => o.Product_No == item.futu_order_pd_no).Product_Name,
                        FutuAccount = item.futu_asset_acco_no,
                        FutuAccountName = FutuAccountListForHC.FirstOrDefault(o => o.AccountNo == item.futu_asset_acco_no) == null ? "" : FutuAccountListForHC.FirstOrDefault(o => o.AccountNo == item.futu_asset_acco_no).AccountName,
                        FutuExchangeGroup = item.futu_exch_group_no,
                        FutuExchangeGroupName = FutuAccountListForHC.FirstOrDefault(o => o.Exch_group_No == item.futu_exch_group_no) == null ? "" : FutuAccountListForHC.FirstOrDefault(o => o.Exch_group_No == item.futu_exch_group_no).Exch_group_Name,
                        SpotProduct = item.secu_order_pd_no,
                        SpotProductName = SpotAccountListForHC.FirstOrDefault(o => o.Product_No == item.secu_order_pd_no) == null ? "" : SpotAccountListForHC.FirstOrDefault(o => o.Product_No == item.secu_order_pd_no).Product_Name,
                        SpotAccount = item.secu_asset_acco_no,
                        SpotAccountName = SpotAccountListForHC.FirstOrDefault(o => o.AccountNo == item.secu_asset_acco_no) == null ? "" : SpotAccountListForHC.FirstOrDefault(o => o.AccountNo == item.secu_asset_acco_no).AccountName,
                        SpotExchangeGroup = item.secu_exch_group_no,
                        SpotExchangeGroupName = SpotAccountListForHC.FirstOrDefault(o => o.Exch_group_No == item.secu_exch_group_no) == null ? "" : SpotAccountListForHC.FirstOrDefault(o => o.Exch_group_No == item.secu_exch_group_no).Exch_group_Name
                    };

                    Infos.Add(dto);
                }

                // The rows are built on the callback's thread, and the finished collection is
                // swapped in on the UI thread through BeginInvoke, which returns without waiting.
                // Replacing the whole collection raises one property change rather than one per
                // row.
                Dispatcher.BeginInvoke(() =>
                {
                    HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>(Infos);
                });
            }
        }

        #region 对冲组合
        private ICommand resetCommand;
        public ICommand ResetCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding shares one
                // instance.
                if (resetCommand == null)
                {
                    resetCommand = new DelegateCommand(() =>
                    {
                        DoReset();
                    });
                }

                return resetCommand;
            }
        }

        void DoReset()
        {
            HedgingCombinationName = "";

            // FirstOrDefault gives null on an empty list, the same state the constructor leaves
            // when no account passed the filter.
            SelectedFutuAccount = FutuAccountList.FirstOrDefault();

            SelectedSpotAccount = SpotAccountList.FirstOrDefault();
        }
        #endregion


        /// <summary>
        /// Unfiltered copies of both account sources, filled once in the constructor and read only
        /// for name lookups in the query callback.
        /// </summary>
        List<AccountInfoModel> FutuAccountListForHC = new List<AccountInfoModel>();
        List<AccountInfoModel> SpotAccountListForHC = new List<AccountInfoModel>();
        bool IsCommand;
        private ICommand addCommand;
        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    addCommand = new DelegateCommand(() =>
                    {
                        DoAdd();
                    });
                }

                return addCommand;
            }
        }

        void DoAdd()
        {
            // The checks run in this order and stop at the first failure, so only one alert shows
            // per click.
            if (string.IsNullOrWhiteSpace(HedgingCombinationName))
            {
                Alert("请填写对冲组合名称");
                return;
            }

            if (SelectedFutuAccount == null)
            {
                Alert("请选择期货账户");
                return;
            }

            if (SelectedSpotAccount == null)
            {
                Alert("请选择现货账户");
                return;
            }

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            var reqDto = new ReqFuncpubL_19_301DTO(operatorInfo.CommonDTO);
            reqDto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqDto.CommonDTO.func_code);
            // The company number comes from the logged-in operator, not from the selected
            // accounts.
            reqDto.co_no = operatorInfo.CommonDTO.opor_co_no;
            reqDto.hedg_name = HedgingCombinationName;
            reqDto.futu_order_pd_no = SelectedFutuAccount.Product_No;
            reqDto.futu_asset_acco_no = SelectedFutuAccount.AccountNo;
            reqDto.futu_exch_group_no = SelectedFutuAccount.Exch_group_No;
            reqDto.secu_order_pd_no = SelectedSpotAccount.Product_No;
            reqDto.secu_asset_acco_no = SelectedSpotAccount.AccountNo;
            reqDto.secu_exch_group_no = SelectedSpotAccount.Exch_group_No;

            // The flag is 1 when the dialog was opened with isCommand true and 2 otherwise; the
            // same flag chose the account filter in the constructor.
            reqDto.comm_trd_type = IsCommand ? 1 : 2;

            string err = "";
            // The request holds the values copied into it above, so later changes in the dialog do
            // not alter what is sent.
            operatorInfo.TradeLogic.AsyncSend(reqDto, out err, req_OnAddReceviedCallBack);
        }

        void req_OnAddReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnAddReceviedCallBack;

            // On success the alert is shown synchronously on the UI thread, the name box is
            // cleared, and the list is queried again so the new row arrives with the row id
            // returned by the query.
            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() => { AlertSucceed("添加对冲组合成功"); });
                HedgingCombinationName = "";
                GetHedgingCombinationList();
            }
            else
            {
                // Failure leaves the name and both selections in place so they can be corrected
                // and sent again; the error text from the reply is appended to the alert.
                Dispatcher.Invoke(() => { Alert("添加对冲组合失败" + req.ErrorInfo); });
            }
        }

        private ICommand deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new DelegateCommand(() =>
                    {
                        DoDelete();
                    });
                }

                return deleteCommand;
            }
        }

        void DoDelete()
        {
            // Delete needs a row chosen in the list; nothing else is checked before sending.
            if (SelectedHedgingCombination == null)
            {
                Alert("请选择要删除的对冲组合");
                return;
            }

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            var reqDto = new ReqFuncpubL_19_303DTO(operatorInfo.CommonDTO);
            reqDto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqDto.CommonDTO.func_code);
            // The row id stored from the query reply identifies the combination to delete.
            reqDto.row_id = SelectedHedgingCombination.HedgingCombinationNo;

            string err = "";
            operatorInfo.TradeLogic.AsyncSend(reqDto, out err, req_OnDeleteReceviedCallBack);
        }

        void req_OnDeleteReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnDeleteReceviedCallBack;

            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() => { AlertSucceed("删除对冲组合成功"); });

                // The list is not edited locally; the fresh query removes the deleted row once its
                // reply arrives.
                GetHedgingCombinationList();
            }
            else
            {
                // On failure the list and the selection stay unchanged.
                Dispatcher.Invoke(() => { Alert("删除对冲组合失败" + req.ErrorInfo); });
            }
        }
    }
}

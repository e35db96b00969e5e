using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util.Converters;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using DictSubEntryConverter = WELVAVEX.Client.DataCenter.DictSubEntryConverter;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 直接还款还券指令VodelView
    /// </summary>
    public class DirectRepaymentVoucherCommandViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        #region TaskVariable
        private Style backgroundBrush;
        /// <summary>
        /// Border style bound by the view; TagCommandDir switches it between the buy and sell
        /// border styles from LDStyle, or clears it for any other tag.
        /// </summary>
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty<Style>(ref backgroundBrush, value, "BackgroundBrush"); }  
        }

        /// <summary>
        /// Starts on the amount label because the window opens in repayment mode; the two mode
        /// setters switch it between the amount and the quantity label.
        /// </summary>
        private string _OrderName = "订单金额";

        /// <summary>
        /// 订单值名称，分为"订单数量"和"订单金额"
        /// </summary>
        public string OrderName
        {
            get { return _OrderName; }
            set { SetProperty<string>(ref _OrderName, value, "OrderName"); }
        }
        #endregion


        #region 选择证券代码
        /// <summary>
        /// The security the coupon mode trades against; repayment mode sends a fixed code instead,
        /// so it may stay null there.
        /// </summary>
        private StockCodeInfo selectedContractCode;
        /// <summary>
        /// 选择合约代码
        /// </summary>
        public StockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            // Acts only when a different reference arrives. A non-null value refreshes the step,
            // shows the clear button, loads the exchange's blackout dates and recomputes each
            // account's MarginDebt and Order_available_qty; null only empties the dates and hides
            // the button, leaving the per-account figures as they were.
            set
            {
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value, "SelectedContractCode");

                    if (value != null)
                    {
                        // Runs in either mode, so picking a security while repayment mode is on
                        // also replaces its 0.01 step with the security's MinUnit.
                        VolumeStepValue = (SelectedContractCode == null) ? 100 : SelectedContractCode.MinUnit;

                        CrossButtonVisibility = Visibility.Visible;

                        #region 获取禁止交易标记
                        // Blackout dates come from config for the security's exchange only, so
                        // securities on the same exchange share one date list.
                        BlackoutDates = new ObservableCollection<DateTime>(ConfigCenter.Instance.GetNoTradeDateInfos(value.Exchange_no));

                        foreach (DirectRepaymentVoucherAccount item in Accounts)
                        {
                            // Takes the first debt_type 2 liability record matching the security's
                            // exchange, code number and code plus the account's asset account,
                            // exchange group and product; later matching records are ignored, and
                            // no match gives a MarginDebt of 0.
                            var posiliaInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().Where(
                                       o => o.debt_type == 2 && SelectedContractCode.Exchange_no == o.exch_no
                                       && SelectedContractCode.StockCodeNo == o.stock_code_no && SelectedContractCode.StockCode == o.stock_code
                                       && item.AssetAccoNo == o.asset_acco_no && item.Exch_group_No == o.exch_group_no && item.Product_No == o.pd_no).FirstOrDefault();
                            if (posiliaInfo != null)
                            {
                                item.MarginDebt = posiliaInfo.loan_comm_can_return;
                            }
                            else
                            {
                                item.MarginDebt = 0;
                            }
                            //可用数量
                            var positionInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == SelectedContractCode.StockCodeNo
                                && p.Exch_group_No == item.Exch_group_No && p.Product_No == item.Product_No && p.AssetAccoNo == item.AssetAccoNo && p.Exchange_no == SelectedContractCode.Exchange_no && p.Stock_code == SelectedContractCode.StockCode);
                            // Available quantity is the sum of three position fields; for example
                            // 1000 command-available, 200 unfrozen and 0 released give 1200. No
                            // matching position gives 0.
                            item.Order_available_qty = (positionInfo == null) ? 0 : positionInfo.Command_available_qty + positionInfo.Execution_unfrozen_qty + positionInfo.Execution_release_qty;
                        }

                        #endregion
                    }
                    else
                    {
                        // A fresh empty collection is bound instead of null, so the date picker
                        // always gets a list.
                        BlackoutDates = new ObservableCollection<DateTime>();
                        CrossButtonVisibility = Visibility.Hidden;
                    }
                }
            }
        }

        private string codeText;
        /// <summary>
        /// Text of the code search box; it is cleared together with the selection by the clear
        /// command and, when configured, after a confirmed send.
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty<string>(ref codeText, value, "CodeText"); }
        }
        /// <summary>
        /// Created in the constructor and bound to the clear button whose visibility
        /// CrossButtonVisibility controls.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Clearing through the property runs its setter, which hides the clear button and empties
        /// the blackout dates, before the text is blanked.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            CodeText = "";
        }

        /// <summary>
        /// Hidden from construction until a security is chosen.
        /// </summary>
        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty<Visibility>(ref crossButtonVisibility, value, "CrossButtonVisibility"); }
        }
        #endregion 选择证券代码

        #region 选择买卖方向
        /// <summary>
        /// Starts at 14 to match the repayment mode that Init turns on; the mode setters set 14 or
        /// 15 and copy it into each account's Direction.
        /// </summary>
        private int commandDir = 14;

        public int CommandDir
        {
            get { return commandDir; }
            set { SetProperty<int>(ref commandDir, value, "CommandDir"); }
        }

        private string tagCommandDir;
        public string TagCommandDir
        {
            get { return tagCommandDir; }
            // Only the exact strings "buy" and "sell" pick styles; FindResource throws when the
            // named style is not in the application resources.
            set
            {
                SetProperty<string>(ref tagCommandDir, value, "TagCommandDir");

                if (value == "buy")
                {
                    BackgroundBrush = LDStyle.BuyBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                }
                else if (value == "sell")
                {
                    BackgroundBrush = LDStyle.SellBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                }
                else
                {
                    BackgroundBrush = null;
                    ButtonStyle = null;
                }
            }
        }
        #endregion 选择买卖方向

        #region 账户过滤
        /// <summary>
        /// Choices for the group selector: the all-accounts entry, single-account entries and real
        /// groups, filled by GetUnitGroupInfos and rebuilt by UpDateAccountGroups.
        /// </summary>
        private ObservableCollection<AccountGroupInfoModel> accountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
        public ObservableCollection<AccountGroupInfoModel> AccountGroupInfos
        {
            get
            {
                return accountGroupInfos;
            }
            set
            {
                SetProperty<ObservableCollection<AccountGroupInfoModel>>(ref accountGroupInfos, value, "AccountGroupInfos");
            }
        }

        private AccountGroupInfoModel accountGroupInfo;
        public AccountGroupInfoModel AccountGroupInfo
        {
            get
            {
                return accountGroupInfo;
            }
            // Every non-null assignment reloads the account list, even when the same group is
            // assigned again; null leaves the current accounts in place.
            set
            {
                SetProperty<AccountGroupInfoModel>(ref accountGroupInfo, value, "AccountGroupInfo");
                if (value != null)
                {
                    GroupSetAccounts(value);
                }
            }
        }
        //添加账户
        public void GroupSetAccounts(AccountGroupInfoModel value)
        {
            //设置全选状态

            st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            // The config value read just above decides whether each account built below starts
            // selected; a null IsAllSelected makes them start unselected.
            this.IsAllSelected = st.IsAllSelected;
            // Both lists are emptied first so accounts and operator candidates come only from the
            // group being loaded.
            OperatorInfos.Clear();
            Accounts.Clear();
            List<AccountModel> account = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            // Counts accounts that took part in operator selection: the first one seeds
            // OperatorInfos and every later one narrows it to the operators common to all of them.
            int i = 0;
            AvailableMarginHelper.GetUpdateList();

            // GroupID 0 is used both by the all-accounts entry and by single-account entries, so
            // either of them loads every account that passes the filters below.
            if (accountGroupInfo.GroupID == 0)
            {
                foreach (AccountModel item in account)
                {

                    // Accounts whose product FilterAccountHelper rejects never reach the list.
                    if (FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No))
                    {
                        // Only accounts whose AssetAccoType is 5 are listed; others are dropped
                        // silently.
                        if (item.AssetAccoType == 5)
                        {
                            DirectRepaymentVoucherAccount model = new DirectRepaymentVoucherAccount(item, IsAllSelected == true ? true : false, false, null);
                            // Ticking or unticking this account later runs ItemIsSelectedChange,
                            // which recalculates and, in PB mode, rebuilds the operator choices.
                            model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);
                            //融资负债
                            model.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo()
                                .Where(o => o.debt_type == 1
                                && o.asset_acco_no == model.AssetAccoNo
                                && o.pd_no == model.Product_No
                                && o.exch_group_no == model.Exch_group_No).Sum(p => p.fina_comm_can_return);
                            // FinancingLiabilities is the sum of fina_comm_can_return over the
                            // account's debt_type 1 records, floored at 0; for example records of
                            // 500 and -800 sum to -300, which becomes 0.
                            model.FinancingLiabilities = model.FinancingLiabilities < 0 ? 0 : model.FinancingLiabilities;
                            this.Accounts.Add(model);
                            // Called after each add so the header check box follows the list as it
                            // grows.
                            ReSetAllCheckBox();
                            // Operator candidates are gathered only when commands need a trader;
                            // otherwise OperatorInfos stays empty.
                            if (ConfigDataCenter.IsCommandNeedTrader)
                            {
                                // In PB mode the candidates come from the product's workflow;
                                // otherwise from the operators of the account's exchange group.
                                if (ConfigDataCenter.IsPBSystem)
                                {
                                    // A product with no workflow adds nothing, yet i still
                                    // advances below, so a later account can no longer seed the
                                    // list.
                                    ProductWorkFlowModel pwfModel = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
                                    if (pwfModel != null)
                                    {
                                        if (i == 0)
                                        {
                                            #region 取产品类型配置的交易员
                                            // Type 1 reads the workflow keyed "product-2", any
                                            // type other than 1 or 4 reads the one keyed
                                            // "product-3"; only operators this user can see are
                                            // added.
                                            if (pwfModel.workflow_type == 1)
                                            {
                                                //1.查询交易指令类型
                                                string str = string.Format("{0}-{1}", item.Product_No, 2);

                                                //2.查询PB指令类型对应基金经理信息
                                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                                foreach (int afterItem in pwfModel.opor_noList)
                                                {
                                                    if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(afterItem))
                                                    {
                                                        OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = afterItem, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(afterItem) });
                                                    }
                                                }
                                            }
                                            else if (pwfModel.workflow_type == 4)
                                            {
                                                // Workflow type 4 contributes no operators, and
                                                // stepping back here cancels the i++ below so the
                                                // next account still seeds the list.
                                                i--;
                                            }
                                            else
                                            {
                                                //3.查询交易指令类型
                                                string str = string.Format("{0}-{1}", item.Product_No, 3);

                                                //4.查询PB指令类型对应基金经理信息
                                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                                foreach (int afterItem in pwfModel.opor_noList)
                                                {
                                                    if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(afterItem))
                                                    {
                                                        OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = afterItem, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(afterItem) });
                                                    }
                                                }
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            #region 取产品类型配置的交易员
                                            // For later accounts the list is narrowed to operators
                                            // present in this account's workflow; for example
                                            // candidates 7 and 9 against a workflow list of 9
                                            // leave only 9.
                                            if (pwfModel.workflow_type == 1)
                                            {
                                                //1.查询交易指令类型
                                                string str = string.Format("{0}-{1}", item.Product_No, 2);

                                                //2.查询PB指令类型对应基金经理信息
                                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);

                                                // Walks backward so removing an element never shifts
                                                // an unvisited one into an index already passed.
                                                for (int itemq = OperatorInfos.Count - 1; itemq >= 0; itemq--)
                                                {
                                                    if (!pwfModel.opor_noList.Contains(OperatorInfos[itemq].OperatorNo))
                                                    {
                                                        OperatorInfos.Remove(OperatorInfos[itemq]);
                                                    }
                                                }
                                            }
                                            else if (pwfModel.workflow_type == 4)
                                            {
                                                
                                            }
                                            else
                                            {
                                                //3.查询交易指令类型
                                                string str = string.Format("{0}-{1}", item.Product_No, 3);

                                                //4.查询PB指令类型对应基金经理信息
                                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);

                                                for (int itemq = OperatorInfos.Count - 1; itemq >= 0; itemq--)
                                                {
                                                    if (!pwfModel.opor_noList.Contains(OperatorInfos[itemq].OperatorNo))
                                                    {
                                                        OperatorInfos.Remove(OperatorInfos[itemq]);
                                                    }
                                                }
                                            }
                                            #endregion           
                                        }
                                    }
                                }
                                else
                                {
                                    // Outside PB mode candidates accumulate across accounts rather
                                    // than being narrowed.
                                    OperatorInfosAdd(item);
                                }
                                // Advanced for every account handled in trader mode, including the
                                // one whose workflow was missing.
                                i++;
                            }
                        }
                    }
                }
            }
            else
            {
                // A real group lists its detail rows in Index order, so the grid follows the
                // group's configured order before any later sort.
                foreach (UnitGroupDetailModel detailUnit in AccountGroupInfo.DetailInfoDatas.OrderBy(p => p.Index))
                {
                    // The account must match the group's operator and the row's exchange group,
                    // product and asset account; CompareTo equal to 0 means equal values.
                    AccountModel currnetAccount = account.FirstOrDefault(o => (AccountGroupInfo.OperatorID == o.OperatorID) &&
                                                    (detailUnit.exch_group_no.CompareTo(o.Exch_group_No) == 0) &&
                                                    (detailUnit.pd_no.CompareTo(o.Product_No) == 0) &&
                                                    (detailUnit.asset_acco_no == o.AssetAccoNo)
                                                    );

                    // Detail rows with no matching account are skipped without notice.
                    if ((currnetAccount != null))//现货账户
                    {
                        if (FilterAccountHelper.filterCommandAccountByPdNo(currnetAccount.Product_No))
                        {
                            if (currnetAccount.AssetAccoType == 5)
                            {
                                // Unlike the all-accounts branch, the detail row is handed to the
                                // account model.
                                DirectRepaymentVoucherAccount model = new DirectRepaymentVoucherAccount(currnetAccount, IsAllSelected == true ? true : false, false, detailUnit);
                                model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);
                                //融资负债
                                model.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo()
                    .Where(o => o.debt_type == 1
                    && o.asset_acco_no == model.AssetAccoNo
                    && o.pd_no == model.Product_No
                    && o.exch_group_no == model.Exch_group_No).Sum(p => p.fina_comm_can_return);
                                model.FinancingLiabilities = model.FinancingLiabilities < 0 ? 0 : model.FinancingLiabilities;
                                // Direction is set here only for group rows;
                                // Binding_Accounts2StockPositionInfosEx sets it for every account
                                // on each recalculation anyway.
                                model.Direction = CommandDir;
                                this.Accounts.Add(model);
                                ReSetAllCheckBox();
                                if (ConfigDataCenter.IsCommandNeedTrader)
                                {
                                    if (ConfigDataCenter.IsPBSystem)
                                    {
                                        ProductWorkFlowModel pwfModel = DataToNoMap.Instance.GetProductWorkFlowByNo(currnetAccount.Product_No);
                                        if (pwfModel != null)
                                        {
                                            // Same seed-then-narrow rule as the all-accounts
                                            // branch, with i counting accounts handled in trader
                                            // mode.
                                            if (i == 0)
                                            {
                                                #region 取产品类型配置的交易员
                                                if (pwfModel.workflow_type == 1)
                                                {
                                                    //1.查询交易指令类型
                                                    string str = string.Format("{0}-{1}", currnetAccount.Product_No, 2);

                                                    //2.查询PB指令类型对应基金经理信息
                                                    pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                                    foreach (int item in pwfModel.opor_noList)
                                                    {
                                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(item))
                                                        {
                                                            OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = item, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(item) });
                                                        }
                                                    }
                                                }
                                                else if (pwfModel.workflow_type == 4)
                                                {
                                                    // Cancels the coming i++ so a type 4 first account
                                                    // does not stop the next one from seeding.
                                                    i--;
                                                }
                                                else
                                                {
                                                    //3.查询交易指令类型
                                                    string str = string.Format("{0}-{1}", currnetAccount.Product_No, 3);

                                                    //4.查询PB指令类型对应基金经理信息
                                                    pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                                    foreach (int item in pwfModel.opor_noList)
                                                    {
                                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(item))
                                                        {
                                                            OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = item, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(item) });
                                                        }
                                                    }
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                #region 取产品类型配置的交易员
                                                if (pwfModel.workflow_type == 1)
                                                {
                                                    //1.查询交易指令类型
                                                    string str = string.Format("{0}-{1}", currnetAccount.Product_No, 2);

                                                    //2.查询PB指令类型对应基金经理信息
                                                    pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);

                                                    // Backward walk keeps indices valid while removing
                                                    // operators absent from this account's workflow.
                                                    for (int itemq = OperatorInfos.Count - 1; itemq >= 0; itemq--)
                                                    {
                                                        if (!pwfModel.opor_noList.Contains(OperatorInfos[itemq].OperatorNo))
                                                        {
                                                            OperatorInfos.Remove(OperatorInfos[itemq]);
                                                        }
                                                    }
                                                }
                                                else if (pwfModel.workflow_type == 4)
                                                {
                                                    
                                                }
                                                else
                                                {
                                                    //3.查询交易指令类型
                                                    string str = string.Format("{0}-{1}", currnetAccount.Product_No, 3);

                                                    //4.查询PB指令类型对应基金经理信息
                                                    pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);

                                                    for (int itemq = OperatorInfos.Count - 1; itemq >= 0; itemq--)
                                                    {
                                                        if (!pwfModel.opor_noList.Contains(OperatorInfos[itemq].OperatorNo))
                                                        {
                                                            OperatorInfos.Remove(OperatorInfos[itemq]);
                                                        }
                                                    }
                                                }
                                                #endregion                                          
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-PB mode merges the operators of matching exchange
                                        // groups without duplicates.
                                        OperatorInfosAdd(currnetAccount);
                                    }

                                    i++;
                                }
                            }
                        }
                    }
                }
            }
            // Whether or not an operator was chosen before, the outcome is the saved template
            // operator when it is still a candidate, otherwise the first candidate, or null when
            // there are none.
            OperatorInfoModel tempOp = OperatorInfos.FirstOrDefault(p => p.OperatorNo == st.OperatorNo);
            if (OperatorInfo == null)
            {
                if (tempOp == null)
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
                if (tempOp == null)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                }
                else
                {
                    OperatorInfo = tempOp;
                }
            }
            // The previous allot type is captured before AllotTypeInfosInit replaces the choices;
            // 0 means none chosen yet, as on first load.
            int oldtypevalue = AllotTypeInfo == null ? 0 : AllotTypeInfo.Qty_type;

            // Rebuilds the allot choices: the all-accounts case offers types 1 and 3, a real group
            // also offers type 2.
            bool flag = AllotTypeInfosInit();


            // A locked allot type is taken from the template; otherwise the previous type is kept,
            // or the template default on first load.
            if (IsLockAllot)
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == st.LockAllot_Qty_type);
            }
            else
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == (oldtypevalue == 0 ? st.Allot_Qty_type : oldtypevalue));
            }

            // Falls back to the first choice when the wanted type is not offered; for example type
            // 2 after switching to the all-accounts entry becomes type 1.
            if (AllotTypeInfo == null)
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
            }
            if (!InitedAccountGroupInfo)
            {
                InitedAccountGroupInfo = true;
            }
            // An empty order_type setting or the one fixed value compared here keeps load order;
            // any other value reorders accounts by their configured index.
            string strs = DataCenter.ConfigCenter.Instance.GetConfigStr(DataCenter.ConfigType.BusSet, "order_type");
            if (string.IsNullOrEmpty(strs) || strs.Equals("公平交易"))
            {
                // Wrapping the same items in a new collection raises a change for Accounts so the
                // grid rebinds.
                Accounts = new ObservableCollection<DirectRepaymentVoucherAccount>(Accounts);
            }
            else
            {
                foreach (DirectRepaymentVoucherAccount item in Accounts)
                {
                    // The config key joins product, exchange group and asset account with dashes;
                    // product 12, group 3 and asset account 45 give "12-3-45".
                    string changeGuid = item.Product_No.ToString() + "-" + item.Exch_group_No.ToString() + "-" + item.AssetAccoNo.ToString();
                    try
                    {
                        // A value that does not parse as an int is logged and the account keeps
                        // its previous Index.
                        item.Index = int.Parse(ConfigCenter.Instance.GetAccountIndex(AccountLevel.Asset, 0, changeGuid).ToString());
                    }
                    catch (Exception)
                    {

                        LogHelper.Logger.Error("转换账户指定顺序出现问题：" + changeGuid + " , 实际值为：" + ConfigCenter.Instance.GetAccountIndex(AccountLevel.Asset, 0, changeGuid).ToString());
                    }

                }
                // OrderBy is stable, so accounts with equal indices keep their load order.
                Accounts = new ObservableCollection<DirectRepaymentVoucherAccount>(Accounts.OrderBy(p => p.Index));
            }
        }
        /// <summary>
        /// Adds the operators of every exchange group whose number equals the account's; the
        /// operator test compares the account with itself, so the exchange group number alone
        /// decides, and operators already present are not added twice.
        /// </summary>
        private void OperatorInfosAdd(AccountModel item)
        {
            foreach (ExchGroupInfoDatasModel temp in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                if (item.OperatorID == item.OperatorID && temp.exch_group_no == item.Exch_group_No)
                {
                    foreach (OperatorInfoDataModel itemOp in temp.OperatorInfoDatas)
                    {
                        if (OperatorInfos.FirstOrDefault(p => p.OperatorNo == itemOp.OperatorNo) == null)
                        {
                            OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Starts a background recalculation, then in PB trader mode rebuilds the operator choices
        /// from the selected accounts only, using the same seed-then-narrow rule as
        /// GroupSetAccounts.
        /// </summary>
        public void ItemIsSelectedChange(object sender, AccountEventArg arg)
        {
            // Null leaves every account's selection as it is; only quantities and totals are
            // recomputed.
            DoChangeAsync(null, true);
            if (ConfigDataCenter.IsCommandNeedTrader && ConfigDataCenter.IsPBSystem)
            {
                // The chosen operator number is kept so it can be restored once the list is
                // replaced; 0 means none was chosen.
                int OpNo = 0;
                if (OperatorInfo != null)
                {
                    OpNo = OperatorInfo.OperatorNo;
                }
                int i = 0;
                List<OperatorInfoModel> operatorinfos = new List<OperatorInfoModel>();
                // Only ticked accounts shape the candidates, so unticking an account can widen the
                // list again.
                foreach (DirectRepaymentVoucherAccount item in Accounts.Where(o => o.IsSelect))
                {
                    ProductWorkFlowModel pwfModel = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
                    if (pwfModel != null)
                    {
                        if (i == 0)
                        {
                            #region 取产品类型配置的交易员
                            if (pwfModel.workflow_type == 1)
                            {
                                //1.查询交易指令类型
                                string str = string.Format("{0}-{1}", item.Product_No, 2);

                                //2.查询PB指令类型对应基金经理信息
                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                foreach (int ite in pwfModel.opor_noList)
                                {
                                    if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(ite))
                                    {
                                        operatorinfos.Add(new OperatorInfoModel() { OperatorNo = ite, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(ite) });
                                    }
                                }
                            }
                            else if (pwfModel.workflow_type == 4)
                            {
                                // A type 4 first account adds nothing and the coming i++ is
                                // cancelled, so the next account seeds the list.
                                i--;
                            }
                            else
                            {
                                //3.查询交易指令类型
                                string str = string.Format("{0}-{1}", item.Product_No, 3);

                                //4.查询PB指令类型对应基金经理信息
                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                foreach (int ite in pwfModel.opor_noList)
                                {
                                    if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(ite))
                                    {
                                        operatorinfos.Add(new OperatorInfoModel() { OperatorNo = ite, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(ite) });
                                    }
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            #region 取产品类型配置的交易员
                            if (pwfModel.workflow_type == 1)
                            {
                                //1.查询交易指令类型
                                string str = string.Format("{0}-{1}", item.Product_No, 2);

                                //2.查询PB指令类型对应基金经理信息
                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);

                                // Narrowing runs on a plain list off the UI collection; the
                                // backward walk keeps indices valid while removing.
                                for (int itemq = operatorinfos.Count - 1; itemq >= 0; itemq--)
                                {
                                    if (!pwfModel.opor_noList.Contains(operatorinfos[itemq].OperatorNo))
                                    {
                                        operatorinfos.Remove(operatorinfos[itemq]);
                                    }
                                }
                            }
                            else if (pwfModel.workflow_type == 4)
                            {
                                
                            }
                            else
                            {
                                //3.查询交易指令类型
                                string str = string.Format("{0}-{1}", item.Product_No, 3);

                                //4.查询PB指令类型对应基金经理信息
                                pwfModel = DataToNoMap.Instance.GetProductWorkFlowByStr(str);

                                for (int itemq = operatorinfos.Count - 1; itemq >= 0; itemq--)
                                {
                                    if (!pwfModel.opor_noList.Contains(operatorinfos[itemq].OperatorNo))
                                    {
                                        operatorinfos.Remove(operatorinfos[itemq]);
                                    }
                                }
                            }
                            #endregion           
                        }
                    }
                    // Counts the account even when its product has no workflow, which ends seeding
                    // for later accounts.
                    i++;
                }
                
                // The bound collection is replaced on the dispatcher because this handler may run
                // from account events.
                this.Dispatcher.Invoke(() =>
                {
                    OperatorInfos = new ObservableCollection<OperatorInfoModel>(operatorinfos);
                    // With no earlier operator the current choice is left untouched; otherwise it
                    // becomes null when that operator is no longer a candidate, which DoOK then
                    // reports.
                    if (OpNo != 0)
                    {
                        OperatorInfo = OperatorInfos.FirstOrDefault(p => p.OperatorNo == OpNo);
                    }
                });

            }
        }

        #endregion 账户过滤

        #region 锁定账户
        private bool _IsLockAccount;

        /// <summary>
        /// Only remembered in the template on save; it does not change behaviour in this class.
        /// </summary>
        public bool IsLockAccount
        {
            get { return _IsLockAccount; }
            set
            {
                if (_IsLockAccount != value)
                {
                    SetProperty<bool>(ref _IsLockAccount, value, "IsLockAccount");
                }
            }
        }
        #endregion 锁定账户

        #region 买卖方向
        private string _bsModelType = string.Empty;

        /// <summary>
        /// Set to "buy" or "sell" by the mode setters alongside TagCommandDir.
        /// </summary>
        public string BSModelType
        {
            get { return _bsModelType; }
            set
            {
                SetProperty<string>(ref _bsModelType, value, "BSModelType");
            }
        }
        #endregion 买卖方向

        #region 下单数量
        #region 参数

        /// <summary>
        /// Loaded from the is_KJQ config key by InitKJParam, defaulting to true.
        /// </summary>
        public bool iskjq = true;


        /// <summary>
        /// Control name handed to ControlFocusEvent so the view can return focus to the code box.
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        /// <summary>
        /// Decimal places kept for the five shortcut percentages; a configured 33.33 becomes 33.3.
        /// </summary>
        private int KJQtyDec = 1;
        /// <summary>
        /// Shortcut percentages, defaulting to 20, 25, 33, 50 and 100 when config has no value.
        /// </summary>
        public double KJQty1;
        public double KJQty2;
        public double KJQty3;
        public double KJQty4;
        public double KJQty5;


        /// <summary>
        /// Button captions built from the percentages by InitKJParam.
        /// </summary>
        private string kJQty1_Content;
        private string kJQty2_Content;

        private string kJQty3_Content;
        private string kJQty4_Content;

        private string kJQty5_Content;

        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set { SetProperty<string>(ref kJQty1_Content, value, "KJQty1_Content"); }

        }

        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set { SetProperty<string>(ref kJQty2_Content, value, "KJQty2_Content"); }

        }

        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set { SetProperty<string>(ref kJQty3_Content, value, "KJQty3_Content"); }

        }

        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set { SetProperty<string>(ref kJQty4_Content, value, "KJQty4_Content"); }

        }

        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set { SetProperty<string>(ref kJQty5_Content, value, "KJQty5_Content"); }
        }

        /// <summary>
        /// Mark which shortcut button is active; they are all cleared when validation fails or the
        /// volume is typed by hand.
        /// </summary>
        private bool _isSelectKJQ1;
        private bool _isSelectKJQ2;
        private bool _isSelectKJQ3;
        private bool _isSelectKJQ4;
        private bool _isSelectKJQ5;
        public bool IsSelectKJQ1
        {
            get { return _isSelectKJQ1; }
            set { SetProperty<bool>(ref _isSelectKJQ1, value, "IsSelectKJQ1"); }
        }
        public bool IsSelectKJQ2
        {
            get { return _isSelectKJQ2; }
            set { SetProperty<bool>(ref _isSelectKJQ2, value, "IsSelectKJQ2"); }
        }
        public bool IsSelectKJQ3
        {
            get { return _isSelectKJQ3; }
            set { SetProperty<bool>(ref _isSelectKJQ3, value, "IsSelectKJQ3"); }
        }
        public bool IsSelectKJQ4
        {
            get { return _isSelectKJQ4; }
            set { SetProperty<bool>(ref _isSelectKJQ4, value, "IsSelectKJQ4"); }
        }
        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set { SetProperty<bool>(ref _isSelectKJQ5, value, "IsSelectKJQ5"); }
        }

        /// <summary>
        /// Called from Init and after the parameter dialog closes with OK, so new percentages and
        /// captions apply at once.
        /// </summary>
        private void InitKJParam()
        {
            iskjq = DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "is_KJQ", true);
            KJQty1 = Math.Round(DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20), KJQtyDec);
            KJQty2 = Math.Round(DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25), KJQtyDec);
            KJQty3 = Math.Round(DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33), KJQtyDec);
            KJQty4 = Math.Round(DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50), KJQtyDec);
            KJQty5 = Math.Round(DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100), KJQtyDec);

            // Captions append a percent sign to the rounded value, so 33.3 shows as "33.3%" and 50
            // as "50%".
            KJQty1_Content = Math.Round(KJQty1, KJQtyDec) + "%";
            KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
            KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
            KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
            KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
        }
        #endregion 参数

        /// <summary>
        /// Turns shortcut button index 0 to 4 into a volume equal to that percentage of the
        /// selected accounts' total liability; an index outside that range throws.
        /// </summary>
        public void SetVolumByCheck(int index, bool resetcalc = false)
        {
            // A true result means validation failed and has already alerted; the shortcuts are
            // cleared and focus returns to the code box, so the view must have subscribed
            // ControlFocusEvent.
            if (ValidateControl())
            {
                IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                IsSelectKJQ2 = IsSelectKJQ1 = false;
                this.ControlFocusEvent(StockCodeBox);
                return;
            }
            double[] vs = { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            // Stored as a fraction, 50 becoming 0.5; DoOK later records it in the command remark
            // as a ratio instead of the absolute volume.
            CurrentDenominator = (vs[index] / 100);
            // Totals are reset and rebuilt from selected accounts only on the dispatcher, where
            // the account properties live.
            TotalQtyForRZRQ = 0;
            TotalAmtForRZRQ = 0;
            myDispatachInvoke(() =>
            {
                foreach (DirectRepaymentVoucherAccount acc in Accounts)
                {
                    if (acc.IsSelect)
                    {
                        TotalQtyForRZRQ += acc.MarginDebt;
                        TotalAmtForRZRQ += acc.FinancingLiabilities;
                    }
                }
                // ischeckbtnchange stops the Volume setter from clearing the shortcut and
                // CurrentDenominator; resetcalc forces that branch to be considered even when the
                // value does not change.
                ischeckbtnchange = true;
                this.resetcalc = resetcalc;
                if (IsDirectRepaymentChecked)
                {
                    // Repayment mode takes the share of summed financing liabilities; for example
                    // 50% of 1000 plus 3000 gives 2000.
                    Volume = CurrentDenominator * (double)TotalAmtForRZRQ;
                }
                else
                {
                    // Coupon mode takes the share of summed margin debt; 25% of 4000 shares gives
                    // 1000 before the setter rounds to 0 decimals.
                    Volume = CurrentDenominator * (double)TotalQtyForRZRQ;
                }
                // Both flags drop back so a later manual entry is treated as manual again.
                ischeckbtnchange = false;
                this.resetcalc = false;
            });
        }
        /// <summary>
        /// Spinner step in volume units; the mode setters and the security setter replace it.
        /// </summary>
        private double volumeStepValue = 100;


        /// <summary>
        /// Shortcut fraction behind the current volume, or 0 once the volume was typed by hand; it
        /// starts at 1.
        /// </summary>
        private double CurrentDenominator = 1;
        private bool ischeckbtnchange;
        private bool resetcalc;

        #region 数量/金额
        /// <summary>
        /// 委托量/委托金额
        /// </summary>
        private double? volume = 100;
        /// <summary>
        /// Total amount or quantity to split across the selected accounts; starts at 100 and is
        /// reset to 0 whenever the mode changes.
        /// </summary>
        public double? Volume
        {
            get { return volume; }
            set
            {
                // A cleared box is stored as 0 rather than null.
                if (value == null)
                {
                    value = 0;
                }
                // Math.Round with digits uses banker's rounding, so with 0 decimals 150.5 becomes
                // 150 and 151.5 becomes 152; with 2 decimals 123.456 becomes 123.46.
                value = Math.Round(value.Value, VolumeDecimal);
                var oldvolum = volume;
                SetProperty<double?>(ref volume, value, "Volume");
                // A manual change clears every shortcut and sets CurrentDenominator to 0, so DoOK
                // describes the command as an absolute volume.
                if (oldvolum != volume || resetcalc)
                {
                    if (!ischeckbtnchange && !resetcalc)
                    {
                        IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                        IsSelectKJQ2 = IsSelectKJQ1 = false;
                        CurrentDenominator = 0;
                    }
                }
                // Every assignment, changed or not, starts another background recalculation.
                DoChangeAsync(null);
            }
        }

        private string volumeUnit;

        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty<string>(ref volumeUnit, value, "VolumeUnit"); }

        }

        /// <summary>
        /// 0.01 in repayment mode; the security's MinUnit, or 100 without a security, in coupon
        /// mode.
        /// </summary>
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set { SetProperty<double>(ref volumeStepValue, value, "VolumeStepValue"); }
        }

        private int volumeDecimal;

        /// <summary>
        /// Decimals the Volume setter rounds to: 2 in repayment mode, 0 in coupon mode.
        /// </summary>
        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set
            {
                SetProperty<int>(ref volumeDecimal, value, "VolumeDecimal");
            }

        }
        #endregion 委托量/委托金额

        #endregion
        #region 轧差
        private ObservableCollection<OrderQtyTypeInfo> allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// Allot choices rebuilt by AllotTypeInfosInit each time a group loads.
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return allotTypeInfos; }
            set
            {
                SetProperty<ObservableCollection<OrderQtyTypeInfo>>(ref allotTypeInfos, value, "AllotTypeInfos");
            }
        }
        private OrderQtyTypeInfo allotTypeInfo;

        /// <summary>
        /// Every assignment starts a background recalculation, since CalcOneQty switches on its
        /// Qty_type through SetParameter.
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return allotTypeInfo; }
            set
            {
                SetProperty<OrderQtyTypeInfo>(ref allotTypeInfo, value, "AllotTypeInfo");
                DoChangeAsync(null);
            }
        }

        private bool isLockAllot;

        /// <summary>
        /// Before Init finishes nothing is written, so loading the template does not overwrite
        /// itself; afterwards locking saves the current type and unlocking stores 0.
        /// </summary>
        public bool IsLockAllot
        {
            get { return isLockAllot; }
            set
            {
                SetProperty<bool>(ref isLockAllot, value, "IsLockAllot");
                if (isLoaded)
                {
                    if (value)
                    {
                        if (AllotTypeInfo != null)
                        {
                            st.LockAllot_Qty_type = AllotTypeInfo.Qty_type;
                        }
                    }
                    else
                    {
                        st.LockAllot_Qty_type = 0;
                    }
                }
            }
        }
        #endregion 轧差
        #region   交易员
        /// <summary>
        /// Fixed at construction from whether commands need a trader.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;

        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set
            {
                SetProperty<Visibility>(ref isOperatorVisiable, value, "IsOperatorVisiable");

            }
        }

        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set
            {
                SetProperty<ObservableCollection<OperatorInfoModel>>(ref operatorInfos, value, "OperatorInfos");
            }
        }

        private OperatorInfoModel _operatorInfo;

        /// <summary>
        /// Chosen operator; DoOK copies its number into commands that need one and refuses to send
        /// when it is missing in that case.
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set { SetProperty<OperatorInfoModel>(ref _operatorInfo, value, "OperatorInfo"); }
        }

        private bool _IsLockOperator;

        /// <summary>
        /// Locking saves the current operator number into the template; unlocking leaves the saved
        /// number unchanged.
        /// </summary>
        public bool IsLockOperator
        {
            get { return _IsLockOperator; }
            set
            {
                SetProperty<bool>(ref _IsLockOperator, value, "IsLockOperator");
                if (value)
                {
                    if (OperatorInfo != null)
                    {
                        st.OperatorNo = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;
                    }
                }
            }
        }
        #endregion

        #region 其他属性
        private DateTime commandEndDate;

        /// <summary>
        /// The constructor sets it to the trading init date at 15:00:00; DoOK splits it into date
        /// and time fields.
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty<DateTime>(ref commandEndDate, value, "CommandEndDate"); }
        }

        private string _remarkInfo;
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            // Only a real change is checked; non-blank text over 50 characters raises an error
            // message but is still kept.
            set
            {
                var ss = SetProperty<string>(ref _remarkInfo, value, "RemarkInfo");
                if (ss)
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        if (value.Length > 50)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意");
                        }
                    }
                }
            }
        }

        private Telerik.Windows.Controls.InputMode timeInputMode;

        /// <summary>
        /// Init picks a date-time picker in PB mode and a date-only picker otherwise.
        /// </summary>
        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty<Telerik.Windows.Controls.InputMode>(ref timeInputMode, value, "TimeInputMode"); }
        }

        private ObservableCollection<DateTime> blackoutDates;
        /// <summary>
        /// 禁止交易的日期
        /// </summary>
        public ObservableCollection<DateTime> BlackoutDates
        {
            // An unset value yields a new empty collection on every read without storing it, so
            // two reads return different instances.
            get
            {
                if (blackoutDates == null)
                    return new ObservableCollection<DateTime>();
                return blackoutDates;
            }
            set { SetProperty<ObservableCollection<DateTime>>(ref blackoutDates, value, "BlackoutDates"); }

        }

        #endregion

        #region 按钮样式
        private Style _ButtonStyle;
        /// <summary>
        /// Button style chosen alongside the border style by TagCommandDir.
        /// </summary>
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty<Style>(ref _ButtonStyle, value, "ButtonStyle"); }
        }
        #endregion

        #region 当选择账户调用
        /// <summary>
        /// Set true after the first group load and only written here.
        /// </summary>
        private bool InitedAccountGroupInfo;

        private bool? isAllSelected;
        /// <summary>
        /// 全选框选中状态 true全选 false全不选 null状态不定
        /// </summary>
        public bool? IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                if (isAllSelected != value)
                {
                    SetProperty(ref isAllSelected, value, "IsAllSelected");
                }
            }
        }

        /// <summary>
        /// Number of selected accounts, written by Binding_Accounts2StockPositionInfosEx and
        /// GetTotalAccountCount; CalcOneQty divides by it for average allotment.
        /// </summary>
        public int totalAccountCount;
        /// <summary>
        /// 获取选择的账户总数
        /// </summary>
        public int TotalAccountCount
        {
            get
            {
                return totalAccountCount;
            }
            set
            {
                if (totalAccountCount != value)
                {
                    SetProperty(ref totalAccountCount, value, "TotalAccountCount");
                }
            }
        }
        #endregion   

        private bool _ListIsChecked = false;

        /// <summary>
        /// Mutually exclusive with BlockIsChecked; Init sets it to the opposite of the block
        /// choice.
        /// </summary>
        public bool ListIsChecked
        {
            get { return _ListIsChecked; }
            set { SetProperty<bool>(ref _ListIsChecked, value, "ListIsChecked"); }
        }

        private bool _BlockIsChecked = true;

        /// <summary>
        /// Saved as DFKShowType 1 when true and 2 when false.
        /// </summary>
        public bool BlockIsChecked
        {
            get { return _BlockIsChecked; }
            set { SetProperty<bool>(ref _BlockIsChecked, value, "BlockIsChecked"); }
        }

        private ObservableCollection<DirectRepaymentVoucherAccount> accounts;
        /// <summary>
        /// 账户信息
        /// </summary>
        public ObservableCollection<DirectRepaymentVoucherAccount> Accounts
        {
            // Created lazily so code reading Accounts before any group loads gets an empty list,
            // not null.
            get
            {
                if (accounts == null)
                {
                    accounts = new ObservableCollection<DirectRepaymentVoucherAccount>();
                }
                return accounts;
            }
            set
            {
                SetProperty<ObservableCollection<DirectRepaymentVoucherAccount>>(ref accounts, value, "Accounts");
            }
        }
        /// <summary>
        /// Rows from the grid's Items collection, which GridView_Filtered treats as the rows left
        /// after filtering; it is rebuilt on every read and empty when no grid is attached or no
        /// row remains.
        /// </summary>
        public List<DirectRepaymentVoucherAccount> FiliterAccounts
        {
            get
            {
                List<DirectRepaymentVoucherAccount> tempAccounts = new List<DirectRepaymentVoucherAccount>();
                if (gridView != null)
                {
                    if (gridView.Items != null && gridView.Items.Count > 0)
                    {
                        foreach (object item in gridView.Items)
                        {
                            tempAccounts.Add((DirectRepaymentVoucherAccount)item);
                        }
                    }
                }
                return tempAccounts;
            }
        }
        /// <summary>
        /// Selected accounts among those rows, rebuilt on every read.
        /// </summary>
        public List<DirectRepaymentVoucherAccount> SelectedInfos
        {
            get
            {
                return FiliterAccounts.Where(o => o.IsSelect).ToList();
            }
        }



        /// <summary>
        /// Hooked by SetRadGridView; gridView must be set before this or UnSubViewingInfos runs.
        /// </summary>
        public void SubViewingInfos()
        {
            gridView.Filtered += GridView_Filtered;
        }

        public void UnSubViewingInfos()
        {
            gridView.Filtered -= GridView_Filtered;
        }

        /// <summary>
        /// Unticks every account the filter hid, provided at least one row remains, then refreshes
        /// the header box and recalculates, so hidden accounts never receive a quantity.
        /// </summary>
        private void GridView_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            if (FiliterAccounts != null)
            {
                if (FiliterAccounts.Count > 0)
                {
                    foreach (DirectRepaymentVoucherAccount item in Accounts)
                    {
                        if (!FiliterAccounts.Contains(item))
                        {
                            item.SetIsSelect(false);
                        }
                    }
                }
            }
            // Runs whether or not any account was unticked, since the visible set changes what the
            // header box shows.
            ReSetAllCheckBox();
            DoCalcQty(true);
        }

        /// <summary>
        /// False until Init finishes; guards IsLockAllot's write-back and lets InitAccountGroups
        /// run only once.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// 方向设置为买
        /// </summary>
        public bool IsDirectRepaymentChecked
        {
            // Setting true switches to amount mode; setting false does nothing beyond storing, so
            // the two modes untick each other only through the true branch.
            get { return _IsDirectRepaymentChecked; }
            set
            {
                SetProperty<bool>(ref _IsDirectRepaymentChecked, value, "IsDirectRepaymentChecked");

                if (value)
                {
                    // The coupon setter ignores false, so this call does not recurse back here.
                    IsDirectCouponChecked = false;
                    BSModelType = "buy";
                    VolumeUnit = "元";
                    // Two decimals and a 0.01 step fit amounts; for example 1234.567 entered
                    // becomes 1234.57.
                    VolumeDecimal = 2;
                    VolumeStepValue = 0.01;
                    CommandDir = 14;
                    TagCommandDir = "buy";
                    OrderName = "订单金额";
                    // Resetting the volume also starts a recalculation and clears any active
                    // shortcut.
                    Volume = 0;
                    foreach (DirectRepaymentVoucherAccount item in Accounts)
                    {
                        // Direction is copied at once so the grid reflects the mode before the
                        // background recalculation sets it again.
                        item.Direction = CommandDir;
                    }
                }
            }
        }
        /// <summary>
        /// 方向设置为卖
        /// </summary>

        public bool IsDirectCouponChecked
        {
            // Setting true switches to share mode with whole numbers; setting false only stores
            // the value.
            get { return _IsDirectCouponChecked; }
            set
            {
                SetProperty<bool>(ref _IsDirectCouponChecked, value, "IsDirectCouponChecked");

                if (value)
                {
                    IsDirectRepaymentChecked = false;
                    BSModelType = "sell";
                    VolumeUnit = "股";
                    VolumeDecimal = 0;

                    // Without a security the step falls back to 100.
                    VolumeStepValue = (SelectedContractCode == null) ? 100 : SelectedContractCode.MinUnit;

                    CommandDir = 15;
                    TagCommandDir = "sell";
                    OrderName = "订单数量";
                    // Same reset and recalculation as the repayment setter.
                    Volume = 0;
                    foreach (DirectRepaymentVoucherAccount item in Accounts)
                    {
                        item.Direction = CommandDir;
                    }
                }
            }
        }

        private bool _IsDirectRepaymentChecked;
        private bool _IsDirectCouponChecked;
        /// <summary>
        /// Settings template; Init replaces it with the server copy, and SaveSetConfig writes the
        /// window's choices back into it.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Config section used for every setting read or written by this window.
        /// </summary>
        private DataCenter.ConfigType configtype = DataCenter.ConfigType.DirectRepaymentVoucherCommand;
        /// <summary>
        /// Tag sent with cash and position queries; the query callbacks ignore results carrying any
        /// other client type.
        /// </summary>
        private Commom.Enums.ClientType ThisClientType = Commom.Enums.ClientType.DirectRepaymentVoucherCommand;
        /// <summary>
        /// Raised without a null check, so the view must subscribe before DoOK or a failed shortcut
        /// validation.
        /// </summary>
        public event ControlFocusHandler ControlFocusEvent;

        /// <summary>
        /// Subscribes to aggregator and data centre events; UnInit removes each of them, so the two
        /// lists must stay in step.
        /// </summary>
        public DirectRepaymentVoucherCommandViewModel()
        {
            isLoaded = false;
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            this.EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Subscribe(SortAccounts);

            ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            this.crossButtonVisibility = Visibility.Hidden;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += InStockTradingDataCenter_OnPositionRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += InStockTradingDataCenter_OnPositionUpdated;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InAccountDataCenter_OnAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionForQueryUpdate += InStockTradingDataCenter_OnStockPositionForQueryUpdate;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnCalcAccountForQueryUpdated += InStockAccountDataCenter_OnAllAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnCalcStockPositionForQueryUpdate += InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate;

            AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            // The init date string must hold at least eight digits laid out as year, month and
            // day; a shorter string makes Substring throw.
            var dateStr = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            commandEndDate = new DateTime(int.Parse(dateStr.Substring(0, 4)), int.Parse(dateStr.Substring(4, 2)), int.Parse(dateStr.Substring(6, 2)), 15, 0, 0);
        }

        /// <summary>
        /// Init must run once after construction; later steps depend on the template loaded near
        /// the start.
        /// </summary>
        public void Init()
        {
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DatePicker;
            }
            InitKJParam();
            // Replaces the template, so anything written to the constructor's default template
            // before this point is lost.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            if (string.IsNullOrEmpty(st.AccountGroupName))
            {
                // A missing group name selects the all-accounts entry by name once groups arrive.
                st.AccountGroupName = "全部账号";
            }

            // Set while isLoaded is false, so the setter does not overwrite the saved lock type.
            IsLockAllot = st.IsLockAllot;

            st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);

            // Group selection may complete later, when the last member reply arrives, and that
            // selection then builds the account list.
            InitAccountGroups();

            //账户设置
            IsDirectRepaymentChecked = true;

            //账户设置
            IsLockAccount = st.IsLockAccount;
            //账户设置
            IsLockOperator = st.IsLockOperator;
            // 1 selects block display; any other saved value selects list display.
            BlockIsChecked = st.DFKShowType == 1 ? true : false;
            ListIsChecked = !BlockIsChecked;
            // Group lists published elsewhere rebuild the selector through UpDateAccountGroups.
            base.EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Subscribe(UpDateAccountGroups);
            isLoaded = true;
        }

        /// <summary>
        /// Detaches the grid filter first, which needs SetRadGridView to have run, then every event
        /// from the constructor and Init, and saves the template before the base clean-up.
        /// </summary>
        public override void UnInit()
        {
            UnSubViewingInfos();
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            this.EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Unsubscribe(SortAccounts);
            base.EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Unsubscribe(UpDateAccountGroups);
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= InStockTradingDataCenter_OnPositionRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= InStockTradingDataCenter_OnPositionUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnCalcAccountForQueryUpdated -= InStockAccountDataCenter_OnAllAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnCalcStockPositionForQueryUpdate -= InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InAccountDataCenter_OnAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionForQueryUpdate -= InStockTradingDataCenter_OnStockPositionForQueryUpdate;

            AvailableMarginHelper.AvailableMarginUpdate -= AvailableMarginHelper_AvailableMarginUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// Copies the current choices into the template; a null allot type, operator or group keeps
        /// the previously saved value, and the whole template is then sent to the server.
        /// </summary>
        public void SaveSetConfig()
        {
            if (AllotTypeInfo != null)
            {
                st.Allot_Qty_type = AllotTypeInfo.Qty_type;
            }
            if (OperatorInfo != null)
            {
                st.OperatorNo = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;
            }
            if (AccountGroupInfo != null)
            {
                st.AccountGroupName = AccountGroupInfo.AccountGroupName;
                st.GroupID = AccountGroupInfo.GroupID;
            }
            st.IsLockAccount = IsLockAccount;
            st.IsLockOperator = IsLockOperator;
            st.IsLockAllot = isLockAllot;
            // Display mode is stored as 1 for block and 2 for list, the reverse of Init's mapping.
            st.DFKShowType = BlockIsChecked ? 1 : 2;

            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// Saves the template when a stop-work event arrives, without closing the window.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Reloads the current group after storing account indices so the new order applies; a
        /// group must already be selected, since GroupSetAccounts reads it.
        /// </summary>
        private void SortAccounts(SortAccount arg)
        {
            ConfigCenter.Instance.SetAccountIndex();
            GroupSetAccounts(AccountGroupInfo);
        }

        /// <summary>
        /// Returns true only for the all-accounts case; that result is not used by its caller.
        /// </summary>
        private bool AllotTypeInfosInit()
        {
            bool IsAutoCalc = false;
            List<OrderQtyTypeInfo> tempAllotTypeInfos = new List<OrderQtyTypeInfo>();
            if (accountGroupInfo.GroupID == 0)
            {
                tempAllotTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 1));
                tempAllotTypeInfos.Add(new OrderQtyTypeInfo("负债权重", 3));
                IsAutoCalc = true;
            }
            else
            {
                tempAllotTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 1));
                tempAllotTypeInfos.Add(new OrderQtyTypeInfo("账户权重", 2));
                tempAllotTypeInfos.Add(new OrderQtyTypeInfo("负债权重", 3));
            }
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(tempAllotTypeInfos);
            return IsAutoCalc;
        }

        #region 

        /// <summary>
        /// Matches the account by exchange group, product and asset account; when its available
        /// command value changed, totals are refreshed, but quantities are not recomputed.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            myDispatachInvoke(() =>
            {
                DirectRepaymentVoucherAccount account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                if (account != null)
                {
                    if (account.AvailableCommand != obj.MarginAvailableCommand)
                    {
                        account.AvailableCommand = obj.MarginAvailableCommand;
                        DoUpdateData();

                    }
                }
            });
        }
        /// <summary>
        /// Ignored until a security is chosen; a batch refreshes totals once if any of its
        /// positions belongs to a listed account and the selected code.
        /// </summary>
        private void InStockTradingDataCenter_OnPositionRecevied(string arg1, List<StockPositionInfoModel> arg2)
        {
            if (SelectedContractCode == null)
            {
                return;
            }
            // An empty batch is skipped without touching the dispatcher.
            if (arg2.Count > 0)
            {
                myDispatachInvoke(() =>
                {
                    var data = false;
                    foreach (var item in arg2)
                    {
                        // Positions match on stock code only, not on exchange, so the same code on
                        // another exchange also triggers a refresh.
                        if (Accounts.FirstOrDefault(p => p.Product_No == item.Product_No && p.Exch_group_No == item.Exch_group_No && p.AssetAccoNo == item.AssetAccoNo && selectedContractCode.StockCode == item.Stock_code) != null)
                        {
                            data = true; break;
                        }
                    }
                    if (data) { DoUpdateData(); };
                });
            }
        }

        private void InStockTradingDataCenter_OnPositionUpdated(StockPositionInfoModel obj)
        {
            if (SelectedContractCode == null)
            {
                return;
            }
            myDispatachInvoke(() =>
            {
                // A single matching position refreshes the totals; quantities stay as they are.
                if (Accounts.FirstOrDefault(p => p.Product_No == obj.Product_No && p.Exch_group_No == obj.Exch_group_No && p.AssetAccoNo == obj.AssetAccoNo && selectedContractCode.StockCode == obj.Stock_code) != null)
                {
                    DoUpdateData();
                };
            });
        }

        private void InAccountDataCenter_OnAccountForQueryUpdated(Commom.Enums.ClientType clienttype, AccountModel obj, bool result, string errorinfo)
        {
            // Only successful replies for this window's client type with a payload count.
            if (result && clienttype == ThisClientType && obj != null)
            {
                myDispatachInvoke(() =>
                {
                    DirectRepaymentVoucherAccount account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                    if (account != null)
                    {
                        DoUpdateData();
                    }
                });
            }
        }

        private void InStockTradingDataCenter_OnStockPositionForQueryUpdate(Commom.Enums.ClientType clienttype, StockPositionInfoModel obj, bool result, string errorinfo)
        {
            if (result && clienttype == ThisClientType && obj != null)
            {
                myDispatachInvoke(() =>
                {
                    DirectRepaymentVoucherAccount account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                    if (account != null)
                    {
                        DoUpdateData();
                    }
                });
            }
        }

        /// <summary>
        /// Marks which of the two cash reply phases arrived, refreshes totals if any listed account
        /// is in the result, then tries the post-send recalculation.
        /// </summary>
        private void InStockAccountDataCenter_OnAllAccountForQueryUpdated(Commom.Enums.ClientType clientType, List<AccountModel> ResultList, bool IsSuccess, string ReqInfo)
        {
            if (clientType != ThisClientType)
            {
                return;
            }
            if (clientType == ThisClientType && ResultList != null && IsSuccess)
            {
                // The first phase is recorded, but only the second phase is needed by
                // DoCalcAfterQuery.
                if (ReqInfo == ConfigCenter.RESULT_FIRST)
                {
                    REQ_CHASH_FIRST = true;
                }
                else if (ReqInfo == ConfigCenter.RESULT_SECOND)
                {
                    REQ_CHASH_SECOND = true;
                }
                myDispatachInvoke(() =>
                {
                    var datachange = false;
                    foreach (var obj in ResultList)
                    {
                        DirectRepaymentVoucherAccount account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                        if (account != null)
                        {
                            datachange = true;
                        }
                    }
                    if (datachange)
                    {
                        DoUpdateData();
                    }
                    // Called even when no listed account matched, since the phase flag may have
                    // just become true.
                    DoCalcAfterQuery();
                });
            }
        }

        /// <summary>
        /// Counts successful position replies after a send; with three position queries sent, the
        /// flag is set on the sixth reply. Replies arriving while no security is chosen are not
        /// counted.
        /// </summary>
        private void InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate(Commom.Enums.ClientType clientType, List<StockPositionInfoModel> ResultList, bool IsSuccess, string ReqInfo)
        {
            if (SelectedContractCode == null)
            {
                return;
            }
            if (clientType == ThisClientType && IsSuccess)
            {
                CalcAccountCount++;
                if (CalcAccountCount >= QuerySendCount * 2)
                {
                    REQ_POSITION = true;
                    DoCalcAfterQuery();
                }
            }
        }

        /// <summary>
        /// Copies the maintaining guarantee ratio onto each listed account that matches product,
        /// asset account and exchange group; unmatched entries are ignored.
        /// </summary>
        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            if (obj == null)
            {
                return;
            }
            foreach (var item in obj)
            {
                var cur = Accounts.FirstOrDefault(o => o.Product_No == item.Product_No && o.AssetAccoNo == item.AssetAccoNo && o.Exch_group_No == item.Exch_group_No);
                if (cur != null)
                {
                    cur.MaintainingGuaranteeRatio = item.KeepGuaranteeRatio;
                }
            }
        }

        /// <summary>
        /// Completion flags for the post-send refresh; AutoCalcAfterSendInit resets all of them
        /// before new queries go out.
        /// </summary>
        private bool REQ_CHASH_FIRST = false;
        private bool REQ_CHASH_SECOND = false;
        private bool REQ_POSITION = false;
        /// <summary>
        /// Position replies counted so far against twice QuerySendCount.
        /// </summary>
        private int CalcAccountCount;
        private int QuerySendCount;

        /// <summary>
        /// Recalculates only after the second cash phase and the position replies are both in, and
        /// only while a security is chosen.
        /// </summary>
        private void DoCalcAfterQuery()
        {
            if (REQ_CHASH_SECOND && REQ_POSITION && SelectedContractCode != null)
            {
                DoChangeAsync(null);
            }
        }
        #endregion

        /// <summary>
        /// Each record of the batch is applied in turn; the list must not be null.
        /// </summary>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            foreach (RzrqPosiLiabilityInfoModel item in obj)
            {
                UpdateRzrqPosiLiabilityInfo(item);
            }
        }

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                UpdateRzrqPosiLiabilityInfo(obj);
            }
        }

        /// <summary>
        /// For debt_type 1 the account's financing liability is re-summed from the full liability
        /// list, not taken from this record, and floored at 0; for other types the record's value
        /// becomes MarginDebt only when it matches the selected security.
        /// </summary>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            var info = this.Accounts.FirstOrDefault(o => o.AssetAccoNo == item.asset_acco_no && o.Exch_group_No == item.exch_group_no && o.Product_No == item.pd_no);
            if (info != null)
            {
                if (item.debt_type == 1)
                {
                    info.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo()
                        .Where(o => o.debt_type == 1
                        && o.asset_acco_no == info.AssetAccoNo
                        && o.pd_no == info.Product_No
                        && o.exch_group_no == info.Exch_group_No).Sum(p => p.fina_comm_can_return);
                    info.FinancingLiabilities = info.FinancingLiabilities < 0 ? 0 : info.FinancingLiabilities;
                }
                else
                {
                    if (SelectedContractCode != null)
                    {
                        if (SelectedContractCode.Exchange_no == item.exch_no && SelectedContractCode.StockCodeNo == item.stock_code_no && SelectedContractCode.StockCode == item.stock_code)
                        {
                            // Unlike the financing case, this takes the record's value directly,
                            // so the last matching record applied wins.
                            info.MarginDebt = item.loan_comm_can_return;
                        }
                    }
                }
            }
        }

        #region  当选择账户触发事件 设置参数

        private ICommand setParamCommand;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (setParamCommand == null)
                {
                    setParamCommand = new DelegateCommand(DoSetParam);
                }
                return setParamCommand;
            }
        }

        /// <summary>
        /// After the dialog closes with OK, the selection default, the auto recalc flag and the
        /// shortcut values are read from config again; a cancelled dialog changes nothing here.
        /// </summary>
        private void DoSetParam()
        {
            DirectRepaymentVoucherCommandParamDlgViewModel viewmodel = new DirectRepaymentVoucherCommandParamDlgViewModel();
            if (ShowDialog<DirectRepaymentVoucherCommandParamDlgView>(viewmodel) == true)
            {
                st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
                st.ContiAutoCalc = ConfigCenter.Instance.GetConfigBool(configtype, "ContiIsAutoCalc", false);

                InitKJParam();
            }
        }
        #endregion

        #region 下单数量计算

        private ICommand qtyCalcCommand;

        /// <summary>
        /// Lets the user force a recalculation with the current inputs.
        /// </summary>
        public ICommand QtyCalcCommand
        {
            get
            {
                if (qtyCalcCommand == null)
                {
                    qtyCalcCommand = new DelegateCommand(QtyCalc);
                }
                return qtyCalcCommand;
            }
        }

        private void QtyCalc()
        {
            DoChangeAsync(null);
        }


        #endregion

        #region 批量下单
        /// <summary>
        /// Returns true on failure after alerting: coupon mode needs a security, and every mode
        /// needs a group; repayment mode runs without a security.
        /// </summary>
        public bool ValidateControl()
        {
            if (IsDirectCouponChecked && SelectedContractCode == null)
            {
                Alert("请先选择一个代码！");
                return true;
            }
            if (AccountGroupInfo == null)
            {
                Alert("请先选择账户组！");
                return true;
            }
            return false;
        }

        /// <summary>
        /// When true, DoOK skips the confirmation dialog and sends at once; DoOK resets it to false
        /// at the end.
        /// </summary>
        private bool fromrisk = false;

        private ICommand okCommand;

        /// <summary>
        /// Uses the Telerik command type, whose handler receives the command parameter.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                    okCommand = new Telerik.Windows.Controls.DelegateCommand(DoOK);
                return okCommand;
            }
        }


        /// <summary>
        /// Validates, builds one command model per selected account with a non-zero quantity, then
        /// either shows the confirmation dialog for that mode or shuffles the models and sends them
        /// directly.
        /// </summary>
        private void DoOK(object obj)
        {
            // The DirectRepayment app setting equal to "1" blocks the whole send for both modes.
            if (ConfigurationManager.AppSettings["DirectRepayment"] == "1")
            {
                Alert("直接还款还券业务暂不支持！");
                return;
            }
            if (ValidateControl())
            {
                return;
            }
            // When a trader is required but none is chosen, PB mode still lets through accounts
            // whose product has no workflow or workflow type 4. Every other account blocks sending.
            if (ConfigDataCenter.IsCommandNeedTrader && OperatorInfo == null)
            {
                // Outside PB mode a missing operator always blocks sending.
                if (!ConfigDataCenter.IsPBSystem)
                {
                    Alert("请选择交易员！");
                    return;
                }
                else
                {
                    // This check truncates the quantity to a whole number, so an account holding
                    // less than 1 is not checked here, while the build loop below still includes
                    // it.
                    foreach (DirectRepaymentVoucherAccount item in Accounts.Where(p => p.IsSelect && Math.Abs((long)p.OrderQty) > 0))
                    {
                        ProductWorkFlowModel itemWorkFlow = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
                        if (item.IsSelect && itemWorkFlow != null && itemWorkFlow.workflow_type != 4)
                        {
                            Alert("请选择交易员！");
                            return;
                        }
                    }
                }
            }
            // At least one selected account must carry a positive quantity, or nothing is sent.
            if (Accounts.Count(p => p.IsSelect && p.OrderQty > 0) <= 0)
            {
                Alert("指令下单数量为0！");
                return;
            }

            double totalcmdqty = 0;
            double totalcmdamt = 0;
            List<MultiRzrqCommandModel> commandDatasList = new List<MultiRzrqCommandModel>();
            int sendid = 0;
            int batchnowithout = 0;
            //监控后台允许外场用户发起经纪业务，因此下单界面需兼容外场组批号
            int batchnoinvestor = 0;
            // A batch number of 0 is treated as a failed lookup and stops the send.
            DataCenter.Operator currentOperatorInfo = OperatorManager.Instance.GetOperatorInfo();
            if (currentOperatorInfo != null)
            {
                batchnowithout = currentOperatorInfo.GetMaxCommandBatchNo();
                if (batchnowithout == 0)
                {
                    Alert("调用获取批号接口失败");
                    return;
                }
            }
            // Accounts with Exter_Comm_Flag 2 share the normal batch unless the config option asks
            // for a separate one and at least one such account is selected.
            batchnoinvestor = batchnowithout;
            //外场组批次号提前获取
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_exter__comm_batch_order", false))
            {
                if (Accounts.Where(p => p.IsSelect && p.Exter_Comm_Flag == 2).Any())
                {
                    batchnoinvestor = currentOperatorInfo.GetMaxCommandBatchNo();
                    if (batchnoinvestor == 0)
                    {
                        Alert("调用获取批号接口失败");
                        return;
                    }
                }
            }
            int batchno = batchnowithout;
            // The direction follows the mode checked now, not CommandDir.
            int needDir = (IsDirectRepaymentChecked) ? 14 : 15;
            // Any non-zero quantity qualifies here, including fractions below 1.
            foreach (DirectRepaymentVoucherAccount item in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty) > 0))
            {
                if (item.IsSelect)
                {
                    ProductWorkFlowModel pwfModel = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
                    // Reset for each account so a batch number fetched for a previous account does
                    // not carry over.
                    batchno = batchnowithout;
                    //自由交易指令批号处理
                    if (item.Exter_Comm_Flag == 2)
                    {
                        batchno = batchnoinvestor;
                    }
                    // In PB mode every account whose product workflow is type 4 gets its own fresh
                    // batch number.
                    if (ConfigDataCenter.IsPBSystem && pwfModel != null && pwfModel.workflow_type == 4)
                    {
                        batchno = currentOperatorInfo.GetMaxCommandBatchNo();
                        if (batchno == 0)
                        {
                            Alert("调用获取批号接口失败");
                            return;
                        }
                    }
                    // Sequence numbers start at 1 and are later copied into each request's tag.
                    sendid++;
                    MultiRzrqCommandModel model = new MultiRzrqCommandModel();
                    model.SendId = sendid;
                    model.Product_No = item.Product_No;
                    model.Exch_group_No = item.Exch_group_No;
                    model.AssetAccoNo = item.AssetAccoNo;
                    // Repayment mode sends exchange 1 with a fixed code rather than the selected
                    // security.
                    if (IsDirectRepaymentChecked)
                    {
                        model.Exchange_no = 1;
                        model.StockCode = "zjhk01";
                    }
                    else
                    {
                        //没有选择代码，数据为0
                        model.Exchange_no = (SelectedContractCode == null) ? 0 : SelectedContractCode.Exchange_no;
                        model.StockCode = (SelectedContractCode == null) ? "" : SelectedContractCode.StockCode;
                    }

                    model.Command_dir = needDir;
                    model.Batch_no = batchno;
                    // Stored as a positive value; for direction 14 SendCommandInfo sends it as an
                    // amount.
                    model.Command_qty = Math.Abs(item.OrderQty);
                    // Price fields are fixed at 1 for both modes.
                    model.Limit_price = 1;
                    model.LimitActualPrice = 1;
                    model.Product_Name = item.Product_Name;

                    model.Asset_Acco_name = item.AssetAccoName;
                    model.Exch_group_name = item.ExchGroupName;
                    model.StockName = (SelectedContractCode == null) ? "" : SelectedContractCode.StockName;
                    model.OperatorID = item.OperatorID;
                    // Commands carry 0 when no trader is needed or, in PB mode, when the product
                    // has no workflow or a type 4 one; otherwise they carry the chosen operator's
                    // number.
                    model.OperatorNo = ConfigDataCenter.IsCommandNeedTrader
                        ? ConfigDataCenter.IsPBSystem && (pwfModel == null || pwfModel.workflow_type == 4) ? 0 : OperatorInfo.OperatorNo
                        : 0;
                    string dateStr = "0";
                    string timeStr = "0";
                    // The end time is split as yyyyMMdd and HHmmss, so 15:00:00 becomes 150000.
                    dateStr = CommandEndDate.ToString("yyyyMMdd");
                    timeStr = CommandEndDate.ToString("HHmmss");
                    // PB mode always uses the trading init date, ignoring the picked date.
                    model.Command_end_date = ConfigDataCenter.IsPBSystem
                         ? OperatorManager.Instance.GetOperatorInfo().InitDate
                        : int.Parse(dateStr);
                    model.Command_end_time = int.Parse(timeStr);

                    model.OrderMsg = string.Format("指令正在发送中。。。");

                    model.Remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandAccountGroupParamToJSON(AccountGroupInfo.AccountGroupName);

                    // The remark records whether the volume came from a shortcut: with
                    // CurrentDenominator 0.5 it stores "50%" as a ratio, with 0 it stores the raw
                    // volume; AllotTypeInfo must not be null here.
                    model.Comm_Remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSON(AccountGroupInfo.AccountGroupName, item.ToString(), 0, 0, 0, item.Command_available_qty, IsDirectRepaymentChecked ? "直接还款" : "直接还券", CurrentDenominator == 0 ? "绝对数量" : "负债比例", CurrentDenominator == 0 ? Volume.ToString() : CurrentDenominator.ToString("0.##%"), VolumeUnit, AllotTypeInfo.Name_type, 0, 0, 0, null, null);
                    totalcmdqty += model.Command_qty;
                    totalcmdamt += model.Command_amt;
                    commandDatasList.Add(model);
                }
            }
            // Reached only if every candidate was filtered out while building.
            if (commandDatasList.Count == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    Alert("没有可下单的账户！");
                });
                return;
            }
            // The confirmation dialog appears unless skipped by fromrisk or turned off by
            // befor_confirm, which defaults to true; this branch hands the models to the dialog
            // and does not call SendCommandInfo itself.
            if (!fromrisk && ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                bool? result = new bool?(false);
                if (IsDirectRepaymentChecked)
                {
                    DirectRepaymentCommandConfirmViewModel confirmViewModel = new DirectRepaymentCommandConfirmViewModel();
                    confirmViewModel.CommandExecutorName = OperatorInfo == null ? "" : OperatorInfo.Operator_name;
                    // The PB form formats the init date number with a 0000/00/00 pattern, so an
                    // eight-digit value abcdefgh shows as abcd/ef/gh, followed by the end time.
                    confirmViewModel.CommandTime = !ConfigDataCenter.IsPBSystem
                        ? this.CommandEndDate.ToString()
                        : OperatorManager.Instance.GetOperatorInfo().InitDate.ToString("0000/00/00") + " " + CommandEndDate.ToString("HH:mm:ss");
                    confirmViewModel.ShowCommandInfoRsps(commandDatasList);
                    result = ShowDialog<DirectRepaymentCommandConfirmView>(confirmViewModel);
                }
                else
                {
                    DirectVoucherCommandConfirmViewModel confirmViewModel = new DirectVoucherCommandConfirmViewModel();
                    // Coupon mode reaches here only with a security chosen, since ValidateControl
                    // required one.
                    confirmViewModel.StockCode = SelectedContractCode.StockCode;
                    confirmViewModel.StockName = SelectedContractCode.StockName;
                    confirmViewModel.CommandExecutorName = OperatorInfo == null ? "" : OperatorInfo.Operator_name;
                    confirmViewModel.CommandTime = !ConfigDataCenter.IsPBSystem
                        ? this.CommandEndDate.ToString()
                        : OperatorManager.Instance.GetOperatorInfo().InitDate.ToString("0000/00/00") + " " + CommandEndDate.ToString("HH:mm:ss");
                    confirmViewModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.Exchange_no.ToString());
                    confirmViewModel.ShowCommandInfoRsps(commandDatasList);
                    result = ShowDialog<DirectVoucherCommandConfirmView>(confirmViewModel);
                }
                // Only a confirmed dialog clears inputs and quantities; a cancelled one leaves
                // everything for another try.
                if (result == true)
                {
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                    {
                        CodeText = "";
                        SelectedContractCode = null;
                    }
                    foreach (DirectRepaymentVoucherAccount acc in Accounts)
                    {
                        // Each quantity is cleared on the dispatcher because the grid binds to it.
                        this.Dispatcher.Invoke(() =>
                        {
                            acc.OrderQty = 0;
                        });
                    }
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", false))
                    {
                        Volume = 0;
                    }
                    // With the auto recalc option the flags are reset and fresh cash and position
                    // queries go out; their replies drive DoCalcAfterQuery.
                    if (st.ContiAutoCalc)
                    {
                        AutoCalcAfterSendInit();
                        AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqMulitSecuCash(ThisClientType);
                        myDispatachInvoke(() =>
                        {
                            foreach (DirectRepaymentVoucherAccount position in Accounts.Where(p => p.IsSelect))
                            {
                                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPositionAffterOrder(ThisClientType, SelectedContractCode, position.Exch_group_No, position.Product_No);
                            }
                        });
                    }
                }
            }
            else
            {
                // Direct sending shuffles the order by inserting each model at a random position
                // among those already placed; with models A and B, B lands before or after A.
                List<MultiRzrqCommandModel> sendorderinfosex = new List<MultiRzrqCommandModel>();
                Random random = new Random((int)DateTime.Now.Ticks);

                sendorderinfosex.Clear();
                //打乱发送顺序
                foreach (MultiRzrqCommandModel item in commandDatasList)
                {
                    sendorderinfosex.Insert(random.Next(sendorderinfosex.Count + 1), item);
                }

                // Counters are reset before sending because the reply callbacks update them.
                TotalCount = 0;
                FailCount = 0;
                SucessCount = 0;
                ErrorMsg = "";

                SendCommandInfo(sendorderinfosex);
            }
            fromrisk = false;
            // Focus returns to the code box after every path that reaches the end.
            this.Dispatcher.Invoke(() =>
            {
                this.ControlFocusEvent(StockCodeBox);
            });
        }

        /// <summary>
        /// Per-batch counters that CheckSendCompleted compares.
        /// </summary>
        private int TotalCount;
        private int SucessCount;
        private int FailCount;

        /// <summary>
        /// Each model becomes one asynchronous request; a send refused at once counts as a failure
        /// immediately, while an accepted one waits for its callback.
        /// </summary>
        private void SendCommandInfo(List<MultiRzrqCommandModel> sendOrderInfos)
        {
            TotalCount = sendOrderInfos.Count;
            // Cleared so this batch's completion steps can run once.
            sendCompleted = 0;
            DataCenter.Operator op = OperatorManager.Instance.GetOperatorInfo();
            foreach (MultiRzrqCommandModel item in sendOrderInfos)
            {
                var req = new ReqFunctdsecuL_3_66DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.comm_oper_way = "78";
                req.co_no = req.CommonDTO.opor_co_no;
                req.pd_no = item.Product_No;
                req.exch_group_no = item.Exch_group_No;
                req.asset_acco_no = item.AssetAccoNo;
                req.exch_no = item.Exchange_no;
                req.stock_code = item.StockCode;
                req.comm_dir = item.Command_dir;
                // comm_amt is set from the model first and replaced by the quantity for direction
                // 14, which sends the figure as an amount; other directions send it as comm_qty.
                req.comm_amt = item.Command_amt;
                if (item.Command_dir == 14)
                {
                    req.comm_amt = item.Command_qty;
                }
                else
                {
                    req.comm_qty = item.Command_qty;
                }
                req.comm_limit_price = 1;
                req.limit_actual_price = 1;
                req.comm_executor = item.OperatorNo;
                // A begin date and time of 0 are sent with every command.
                req.comm_begin_date = 0;
                req.comm_begin_time = 0;
                req.comm_end_date = item.Command_end_date;
                req.comm_end_time = item.Command_end_time;
                req.comm_batch_no = item.Batch_no;
                req.StrTag = item.SendId.ToString();
                req.remark_info = item.Remark_info;
                req.comm_remark_info = item.Comm_Remark_info;

                string msg = string.Empty;

                if (op.TradeLogic.AsyncSend(req, ref msg, Instance_OnReceviedCallBack))
                {
                }
                else
                {
                    FailCount++;
                    ErrorMsg += "直接还款还券指令下达失败" + msg + Environment.NewLine;
                    LogHelper.Logger.Info("直接还款还券指令下达失败" + msg);
                }
            }
            // Needed for the case where every request failed at once and no callback will ever
            // arrive.
            CheckSendCompleted();
        }

        private int sendCompleted;
        private string ErrorMsg = "";
        private int InitAccountSum;
        private int InitAccountCount;
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself so a request reused later does not call back here twice.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;

            // Each reply adds to success or failure, then completion is checked.
            if (req.IsSuccess)
            {
                SucessCount++;
            }
            else
            {
                FailCount++;
                ErrorMsg += "直接还款还券指令下达失败" + req.ErrorInfo + Environment.NewLine;
                LogHelper.Logger.Info("直接还款还券指令下达失败" + req.ErrorInfo);
            }
            CheckSendCompleted();
        }

        /// <summary>
        /// Runs the completion steps once, after every request has either failed at once or replied.
        /// </summary>
        private void CheckSendCompleted()
        {
            // Returns until every request is accounted for; the atomic exchange lets only the
            // first caller that sees full counts go on. With three requests, the first two replies
            // return, the third continues, and any later call sees 1 and returns.
            if (FailCount + SucessCount != TotalCount || Interlocked.Exchange(ref sendCompleted, 1) == 1)
            {
                return;
            }
            // Accumulated errors are shown once, asynchronously, only when at least one request
            // failed.
            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))//全部回来且有错误
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }));
            }
            if (FailCount + SucessCount == TotalCount)
            {
                // Counts the clean options; the auto recalc below runs only when neither
                // clean_code nor clean_qty is set.
                int needField = 0;
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    needField++;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", false))
                {
                    needField++;
                }
                // Quantities are cleared whether sends succeeded or failed.
                foreach (DirectRepaymentVoucherAccount item in Accounts)
                {
                    Dispatcher.Invoke(() =>
                    {
                        item.OrderQty = 0;
                    });
                }
                // Resets the completion flags, requests cash data, then one position query per
                // selected account, counting them so the position reply handler knows its
                // threshold.
                if (needField == 0 && st.ContiAutoCalc)
                {
                    AutoCalcAfterSendInit();
                    AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqMulitSecuCash(ThisClientType);
                    myDispatachInvoke(() =>
                    {
                        foreach (DirectRepaymentVoucherAccount position in Accounts.Where(p => p.IsSelect))
                        {
                            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPositionAffterOrder(ThisClientType, SelectedContractCode, position.Exch_group_No, position.Product_No);
                            QuerySendCount++;
                        }
                    });
                }

                // Refreshes the command summary after each completed batch.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();

            }
        }

        /// <summary>
        /// Must run before the queries go out, or stale flags could let DoCalcAfterQuery fire too
        /// early.
        /// </summary>
        private void AutoCalcAfterSendInit()
        {
            REQ_CHASH_FIRST = false;
            REQ_CHASH_SECOND = false;
            REQ_POSITION = false;
            CalcAccountCount = 0;
            QuerySendCount = 0;
        }

        #endregion
        #region 自定义列及导出列表
        /// <summary>
        /// Set by the view; filtering, visible rows, column settings and export all need it.
        /// </summary>
        private Telerik.Windows.Controls.RadGridView gridView;
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            this.gridView = grid;
            // The same key is used by DoCustomColumn, so both read and write one saved layout.
            GridFieldManager.InitGridField("DirectRepaymentVoucherCommandViewModel", gridView);
            SubViewingInfos();
        }

        ICommand customColumnsCommand;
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
            // Edits the columns of the attached grid under the shared layout key.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("DirectRepaymentVoucherCommandViewModel", this.gridView);
            this.ShowDialog<GridParamDlgView>(vm);
        }

        ICommand _exportDataCommand;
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
            // Exports the attached grid's contents.
            WELVAVEX.ClientPlugin.GridViewExportHelper helper = new WELVAVEX.ClientPlugin.GridViewExportHelper();
            helper.Export(gridView, this);
        }
        #endregion
        #region 账户组织单元组

        /// <summary>
        /// Loads groups only before Init completes, so later calls return at once;
        /// UpDateAccountGroups handles later changes.
        /// </summary>
        private void InitAccountGroups()
        {
            if (isLoaded)
            {
                return;
            }
            if (this.AccountGroupInfos != null)
            {
                this.AccountGroupInfos.Clear();
            }
            else
            {
                this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
            }
            GetUnitGroupInfos();
        }
        /// <summary>
        /// Builds the group selector from unit data: entries of type 3 are groups whose members are
        /// requested from the server, type 0 entries are single accounts, and selection waits for
        /// every member reply when any group exists.
        /// </summary>
        private void GetUnitGroupInfos()
        {
            List<UnitGroupModel> result = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetUnitInfos();
            // The number of type 3 groups is how many member replies Reqc_OnReceviedCallBack must
            // count before selecting a group.
            InitAccountSum = result.Where(p => p.pd_account_group_type == 3).Count();
            if (result != null && result.Count > 0)
            {
                DataCenter.Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                // OperatorAccount must parse as an int or this throws; an operator without their
                // own type 0 entry gets the all-accounts entry.
                var OpInfo = result.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(operatorInfo.OperatorAccount));
                if (OpInfo == null || OpInfo.Count() == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        this.AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    });
                }
                foreach (UnitGroupModel info in result)
                {
                    if (info.pd_account_group_type == 3)//是组
                    {
                        // The group is added at once with no members; its detail rows arrive in
                        // the reply handler.
                        AccountGroupInfoModel Info = new AccountGroupInfoModel { GroupID = info.group_no, AccountGroupName = info.group_name, OperatorID = info.OperatorID, index = info.Index };
                        Dispatcher.Invoke(() =>
                        {
                            AccountGroupInfos.Add(Info);
                        });
                        ReqFuncpubL_19_72DTO Reqc = new ReqFuncpubL_19_72DTO(operatorInfo.CommonDTO);
                        Reqc.group_no = info.group_no;
                        // Tagged with the group number; the reply handler matches groups through
                        // the returned rows instead.
                        Reqc.StrTag = info.group_no.ToString();
                        string msg = string.Empty;
                        if (operatorInfo.TradeLogic.AsyncSend(Reqc, ref msg, Reqc_OnReceviedCallBack))
                        {

                        }

                    }
                    else if (info.pd_account_group_type == 0)//是账号
                    {
                        Dispatcher.Invoke(() =>
                        {
                            // Single-account entries get GroupID 0, so selecting one loads all
                            // accounts like the all-accounts entry.
                            AccountGroupInfos.Add(new AccountGroupInfoModel() { GroupID = 0, AccountGroupName = info.group_name, OperatorID = info.OperatorID, index = info.Index });
                        });
                    }

                }
                // With no groups to wait for, the selector is sorted and a group chosen right
                // away.
                if (InitAccountSum == 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                        // The saved group name wins; otherwise the first entry is chosen, and
                        // assigning it builds the account list.
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                        if (AccountGroupInfo == null)
                        {
                            AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        }
                    }));
                }
            }
            else
            {
                // Empty unit data still yields the all-accounts entry so a group can be selected.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                    if (AccountGroupInfo == null)
                    {
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    }
                }));
            }
        }

        /// <summary>
        /// Adds each reply's rows to the group whose number matches the first row; after the last
        /// successful reply the selector is sorted and a group chosen. Failed replies are not
        /// counted, so selection from here waits on every group succeeding.
        /// </summary>
        private void Reqc_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Reqc_OnReceviedCallBack;

            if (req.IsSuccess)
            {
                InitAccountCount++;
                List<FuncpubL_19_72Model> results = UserClient.GetFuncpubL_19_72Models(req, unpacker);
                if (results != null && results.Count > 0)
                {
                    List<AccountGroupInfoModel> tempInfos = AccountGroupInfos.Where(o => o.GroupID == results[0].group_no).ToList();
                    if (tempInfos != null && tempInfos.Count > 0)
                    {
                        AccountGroupInfoModel Info = tempInfos[0];
                        foreach (FuncpubL_19_72Model detailResult in results)
                        {
                            UnitGroupDetailModel detail = new UnitGroupDetailModel(detailResult);
                            Info.DetailInfoDatas.Add(detail);
                            //显示产品名称
                            ProductInfoDataModel productinfo = DataToNoMap.Instance.GetProductInfoByNo(detailResult.pd_no);
                            if (productinfo != null)
                            {
                                // Overwritten by each row, so the group ends up named after its
                                // last row's product.
                                Info.Productname = productinfo.pd_name;
                            }
                        }
                    }
                }

                // Compared by equality, so the final sort and selection run once, when the count
                // reaches the group total.
                if (InitAccountCount == InitAccountSum)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                        if (AccountGroupInfo == null)
                        {
                            AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Rebuilds the selector from a published set on the dispatcher and reselects the group
        /// whose GroupID matches the one selected before.
        /// </summary>
        private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)
        {
            Dispatcher.InvokeAsync(() =>
            {
                AccountGroupInfoModel temp = new AccountGroupInfoModel();
                // Copies the old identifiers before the list is cleared so the same group can be
                // found again.
                if (accountGroupInfo != null)
                {
                    temp.AccountGroupName = accountGroupInfo.AccountGroupName;
                    temp.GroupID = accountGroupInfo.GroupID;
                    temp.OperatorID = accountGroupInfo.OperatorID;
                }
                if (AccountGroupInfos != null)
                {
                    this.AccountGroupInfos.Clear();
                }
                else
                {
                    this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
                }
                if (UnitGroupInfos != null)
                {
                    foreach (UnitGroupSetModel info in UnitGroupInfos)
                    {
                        var OpInfo = UnitGroupInfos.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                        if (OpInfo == null || OpInfo.Count() == 0)
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                        }
                        if (info.pd_account_group_type == 3)//是组
                        {
                            AccountGroupInfoModel Info = new AccountGroupInfoModel { GroupID = info.group_no, AccountGroupName = info.GroupName, OperatorID = info.OperatorID, index = info.Index };
                            if (info.DetailInfoDatas != null)
                            {
                                foreach (UnitGroupDetailModel detailResult in info.DetailInfoDatas)
                                {
                                    // Detail rows are taken as published, not requested from the
                                    // server.
                                    Info.DetailInfoDatas.Add(detailResult);

                                }
                            }
                            AccountGroupInfos.Add(Info);
                        }
                        else if (info.pd_account_group_type == 0)//是账号
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel() { GroupID = 0, AccountGroupName = info.GroupName, OperatorID = info.OperatorID, index = info.Index });
                        }
                    }
                    this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                    // GroupID 0 picks the first entry with that ID after sorting, which may be a
                    // single-account entry; no match leaves the selection null, which does not
                    // reload accounts.
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault(o => o.GroupID == temp.GroupID);
                }
            });
        }
        #endregion

        private void do_thread_method(object para)
        {
            // Unboxes the arguments passed to Thread.Start and runs the update on this background
            // thread.
            paraStruct parastru = (paraStruct)para;
            AllDateChange(parastru.allselect, parastru.initiative, parastru.operatorfilter);
        }

        /// <summary>
        /// Holds only the latest thread; earlier ones are not tracked or awaited.
        /// </summary>
        private Thread newThread;
        /// <summary>
        /// 先计算其他数据，最后异步计算订单值和订单数量
        /// </summary>
        /// <param name="allselect"></param>
        /// <param name="initiative"></param>
        /// <param name="operatorfilter"></param>
        public void DoChangeAsync(bool? allselect, bool initiative = true, bool operatorfilter = false)
        {
            //先计算其他数据
            if (initiative)
            {
                // With initiative true each call starts a new background thread that immediately
                // marshals back to the dispatcher; with false the work runs on the calling thread
                // and, inside DoCalcQty, only totals are refreshed, not quantities.
                newThread = new Thread(do_thread_method);
                paraStruct para;
                para.allselect = allselect;
                para.initiative = initiative;
                para.operatorfilter = operatorfilter;
                newThread.Priority = ThreadPriority.Normal;
                newThread.IsBackground = true;
                newThread.Start(para);
            }
            else
            {
                AllDateChange(allselect, initiative, operatorfilter);
            }


        }

        /// <summary>
        /// Bundles the three arguments because Thread.Start accepts a single object.
        /// </summary>
        private struct paraStruct
        {
            public bool? allselect;
            public bool initiative;
            public bool operatorfilter;
        }

        /// <summary>
        /// 计算其他数据
        /// </summary>
        /// <param name="allselect"></param>
        /// <param name="initiative"></param>
        /// <param name="operatorfilter"></param>
        private void AllDateChange(bool? allselect, bool initiative, bool operatorfilter)
        {
            // A null allselect leaves selection alone; true or false applies to the rows still
            // shown after filtering, or to every account when no row is shown or no grid is
            // attached.
            myDispatachInvoke(() =>
            {
                if (allselect.HasValue)
                {
                    if (FiliterAccounts != null)
                    {
                        if (FiliterAccounts.Count > 0)
                        {
                            // Intersect keeps only accounts also present among the visible rows,
                            // so hidden accounts keep their selection.
                            foreach (DirectRepaymentVoucherAccount item in accounts.Intersect(FiliterAccounts))
                            {
                                item.SetIsSelect((bool)allselect);
                            }
                        }
                        else
                        {
                            foreach (DirectRepaymentVoucherAccount item in accounts)
                            {
                                item.SetIsSelect((bool)allselect);
                            }
                        }
                    }
                    else
                    {
                        foreach (DirectRepaymentVoucherAccount item in accounts)
                        {
                            item.SetIsSelect((bool)allselect);
                        }
                    }
                }
                // Quantities are recomputed only when the call came with initiative.
                DoCalcQty(initiative);
            });



        }

        /// <summary>
        /// Order matters: totals are rebuilt first, then SetParameter fixes allot type and
        /// direction, and only then does CalcOneQty read them for each account.
        /// </summary>
        private void DoCalcQty(bool initiative)
        {
            List<DirectRepaymentVoucherAccount> newAccounts = new List<DirectRepaymentVoucherAccount>();
            myDispatachInvoke(() =>
            {
                newAccounts.AddRange(Accounts.ToList());
                Binding_Accounts2StockPositionInfosEx(newAccounts);
                SetParameter();
                if (initiative)
                {
                    foreach (DirectRepaymentVoucherAccount item in newAccounts)
                    {
                        if (!item.IsSelect)
                        {
                            // Unselected accounts are always reset to 0, so they never carry a
                            // stale quantity.
                            item.OrderQty = 0;
                        }
                        else
                        {
                            // Without a security each account's minimum unit is 1.
                            item.OrderOtyMinUnit = (SelectedContractCode == null) ? 1 : SelectedContractCode.MinUnit;
                            item.OrderQty = CalcOneQty(item);
                        }
                    }
                    // Refreshed after quantities, since GetTotalAccountCount inside it rewrites
                    // TotalAccountCount.
                    ReSetAllCheckBox();
                }
            });
        }

        /// <summary>
        /// Without a partial filter every selected account counts; with one, only selected accounts
        /// among the visible rows. For example 5 accounts, 3 visible and 2 of those selected gives
        /// 2.
        /// </summary>
        public int GetTotalAccountCount()
        {
            if (FiliterAccounts.Count == 0 || FiliterAccounts.Count == Accounts.Count)
            {
                TotalAccountCount = this.Accounts == null ? 0 : this.Accounts.Where(p => p.IsSelect).Count();
            }
            else
            {
                TotalAccountCount = this.Accounts == null ? 0 : this.Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts).Count();
            }
            return TotalAccountCount;
        }

        /// <summary>
        /// Checks three cases in order: with a partial filter, all visible accounts selected gives
        /// true; otherwise all accounts selected gives true, none gives false, and anything else
        /// gives null.
        /// </summary>
        public bool? ReSetAllCheckBox()
        {
            if (Accounts == null)
            {
                return false;
            }
            if ((FiliterAccounts.Count != 0) && (FiliterAccounts.Count != Accounts.Count) && (GetTotalAccountCount() == Accounts.Intersect(FiliterAccounts).Count()))
            {
                IsAllSelected = true;
            }
            else
            {
                if (GetTotalAccountCount() == Accounts.Count)
                {
                    IsAllSelected = true;
                }
                else
                {
                    if (GetTotalAccountCount() == 0)
                    {
                        IsAllSelected = false;
                    }
                    else
                    {
                        IsAllSelected = null;
                    }
                }
            }
            return IsAllSelected;
        }

        /// <summary>
        /// Refreshes available quantities and totals without recomputing order quantities; any
        /// exception is logged at debug level and swallowed.
        /// </summary>
        public void DoUpdateData()
        {
            List<DirectRepaymentVoucherAccount> newAccounts = new List<DirectRepaymentVoucherAccount>();
            newAccounts.AddRange(Accounts.ToList());
            try
            {
                Binding_Accounts2StockPositionInfosEx(newAccounts);
            }
            catch (Exception e)
            {
                LogHelper.Logger.Debug(e.Message);
            }
        }

        /// <summary>
        /// Splits the total volume for one account by the current allot type, then caps it by
        /// liability and availability for the current direction; unselected accounts, and coupon
        /// mode without a security, get 0.
        /// </summary>
        private double CalcOneQty(DirectRepaymentVoucherAccount calcAccountInfo, bool IsAutoCalc = true)
        {
            if (IsDirectCouponChecked)
            {
                if (SelectedContractCode == null)
                {
                    return 0;
                }

            }

            //没有选中为0
            if (calcAccountInfo.IsSelect == false)
            {
                return 0;
            }

            // minunit is only refreshed in coupon mode; repayment mode keeps the last value, with
            // 0 treated as 100.
            if (IsDirectCouponChecked)
            {
                minunit = SelectedContractCode.MinUnit;
            }

            // A null volume is treated as 0, which makes every share 0.
            double AmtorQty = !volume.HasValue ? 0 : volume.Value;//总数量/总金额

            if (minunit == 0)
            {
                minunit = 100;
            }

            //最终下单金额/下单数量
            double cmdVolume = 0;
            // An allot type outside 1, 2 and 3 leaves the share at 0.
            switch (intallottype)
            {
                //方式1  平均分配
                case 1:

                    #region 方式1平均分配下单数量计算
                    if (TotalAccountCount > 0)
                    {
                        // Average split: 9000 among 3 selected accounts gives 3000 each.
                        cmdVolume = AmtorQty / TotalAccountCount;
                    }
                    #endregion
                    break;
                //方式2 账户权重
                case 2:
                    #region 方式2账户权重下单数量计算
                    if (TotalWeightRatio != 0)
                    {
                        // Weight split: weights 1 and 2 with volume 900 give 300 and 600.
                        cmdVolume = (calcAccountInfo.WeightRatio / TotalWeightRatio) * AmtorQty;
                    }
                    #endregion
                    break;
                //方式3 负债权重
                case 3:
                    #region 方式3负债权重下单数量计算
                    if (IsDirectRepaymentChecked)
                    {
                        if (TotalAmtForRZRQ != 0)
                        {
                            // Liability split: an account with 1000 of 4000 total liability and a
                            // volume of 2000 gets 500.
                            cmdVolume = AmtorQty * (calcAccountInfo.FinancingLiabilities / TotalAmtForRZRQ);
                        }
                        break;
                    }
                    else
                    {
                        if (TotalQtyForRZRQ != 0)
                        {
                            // Coupon mode splits by margin debt; for example 300 of 1200 shares
                            // owed with a volume of 800 gives 200.
                            cmdVolume = AmtorQty * (calcAccountInfo.MarginDebt / TotalQtyForRZRQ);
                        }
                        break;
                    }
                #endregion
            }

            double maxvalue = 0;
            bool CheckValidCommandCapit = true;
            bool CheckValidCommandPosi = true;
            // The product's settings decide whether the caps below apply; an unknown product
            // leaves both checks on.
            ProductInfoDataModel p = DataToNoMap.Instance.GetProductInfoByNo(calcAccountInfo.Product_No);
            if (p != null)
            {
                DataCenter.Operator operatorinfo = OperatorManager.Instance.GetOperatorInfo();
                CheckValidCommandCapit = p.CheckValidCommandCapit(operatorinfo.Busi_config_str);
                CheckValidCommandPosi = p.CheckValidCommandPosi(operatorinfo.Busi_config_str);
            }
            switch (traderdir)
            {
                case 14:
                    //buy
                    if (calcAccountInfo.FinancingLiabilities < 0.000001)
                    {
                        cmdVolume = 0;
                    }
                    // The cap is the smaller of the liability and the account's available value.
                    maxvalue = calcAccountInfo.FinancingLiabilities;
                    if (maxvalue > calcAccountInfo.Available)
                    {
                        maxvalue = calcAccountInfo.Available;
                    }
                    // Over the cap, config type 1 (the default) clamps and any other type drops
                    // the share to 0; for example 3000 wanted with 2500 owed and 2000 available
                    // becomes 2000.
                    if (cmdVolume > maxvalue && CheckValidCommandCapit)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        {
                            cmdVolume = maxvalue;
                        }
                        else
                        {
                            cmdVolume = 0;
                        }
                    }

                    if (IsDirectCouponChecked)
                    {
                        cmdVolume = (cmdVolume / minunit) * minunit;
                    }
                    //不合法设置为零
                    if (cmdVolume < 0)
                    {
                        cmdVolume = 0;
                    }
                    break;

                case 15:
                    //sell
                    if (calcAccountInfo.MarginDebt < 0.000001)
                    {
                        cmdVolume = 0;
                    }
                    else
                    {

                        // The cap is the smaller of the margin debt and the available quantity.
                        maxvalue = calcAccountInfo.MarginDebt;
                        if (maxvalue > calcAccountInfo.Order_available_qty)
                        {
                            maxvalue = calcAccountInfo.Order_available_qty;
                        }
                        if (cmdVolume > maxvalue && CheckValidCommandPosi)
                        {
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            {
                                cmdVolume = maxvalue;
                            }
                            else
                            {
                                cmdVolume = 0;
                            }
                        }

                        //零股部分与可用数量相同时按余额报，否则按最小单位取整
                        if (cmdVolume % minunit != calcAccountInfo.Order_available_qty % minunit)
                        {
                            cmdVolume = ((long)(cmdVolume / minunit)) * minunit;
                        }

                        //不合法设置为零
                        if (cmdVolume < 0)
                        {
                            cmdVolume = 0;
                        }
                    }
                    break;
            }

            return cmdVolume;
        }

        /// <summary>
        /// Shared totals over the selected accounts, rebuilt by
        /// Binding_Accounts2StockPositionInfosEx and read by CalcOneQty and SetVolumByCheck.
        /// </summary>
        private double TotalAvailableQty = 0;
        private double TotalQtyForRZRQ = 0;
        private double TotalAmtForRZRQ = 0;
        private double TotalWeightRatio = 0;
        /// <summary>
        /// Sets each account's direction and command-available quantity, then sums weight,
        /// available quantity, margin debt and financing liability over selected accounts only, and
        /// publishes them with the selected count.
        /// </summary>
        private void Binding_Accounts2StockPositionInfosEx(List<DirectRepaymentVoucherAccount> newAccounts)
        {
            double totalWeightRatio = 0;
            double totalAvailableQty = 0;
            double totalQtymontageBil = 0;
            double totalAmtmontageBil = 0;
            int count = 0;
            if (newAccounts != null)
            {
                foreach (DirectRepaymentVoucherAccount item in newAccounts)
                {
                    item.Direction = (IsDirectRepaymentChecked) ? 14 : 15;
                    //计算该账户下委托单的可用数量
                    if (SelectedContractCode != null)
                    {
                        StockPositionInfoModel info = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == SelectedContractCode.StockCodeNo && p.Exch_group_No == item.Exch_group_No && p.Product_No == item.Product_No && p.AssetAccoNo == item.AssetAccoNo && p.Exchange_no == SelectedContractCode.Exchange_no && p.Stock_code == SelectedContractCode.StockCode);
                        if (info != null)
                        {
                            // Same three-field sum as in the security setter; without a security
                            // or a matching position it is 0.
                            item.Command_available_qty = info.Command_available_qty + info.Execution_unfrozen_qty + info.Execution_release_qty;
                        }
                        else
                        {
                            item.Command_available_qty = 0;
                        }

                    }
                    else
                    {
                        item.Command_available_qty = 0;
                    }
                    if (item.IsSelect)
                    {
                        totalWeightRatio += (item.WeightRatio);

                        totalAvailableQty += ((item.Order_available_qty));

                        totalQtymontageBil += (item.MarginDebt);

                        totalAmtmontageBil += (item.FinancingLiabilities);

                        count++;
                    }
                }
            }
            // Totals are written only after the loop, so readers never see a partly summed value.
            TotalWeightRatio = totalWeightRatio;
            TotalAvailableQty = totalAvailableQty;
            TotalQtyForRZRQ = totalQtymontageBil;
            TotalAmtForRZRQ = totalAmtmontageBil;
            TotalAccountCount = count;
        }

        /// <summary>
        /// Snapshot of allot type, direction and minimum unit read by CalcOneQty.
        /// </summary>
        private int intallottype;
        private int traderdir;
        private int minunit;
        /// <summary>
        /// With no allot type chosen both values keep their previous settings, including the old
        /// direction.
        /// </summary>
        private void SetParameter()
        {
            if (AllotTypeInfo == null)
            {
                return;
            }
            intallottype = AllotTypeInfo.Qty_type;
            traderdir = (IsDirectRepaymentChecked) ? 14 : 15;
        }
        /// <summary>
        /// Signature of ControlFocusEvent; the argument names the control to focus.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);
    }
}

/*
 * Tracks the state of a multi-account panel: which accounts of the current group pass the filters,
 * which are selected, which operator is chosen, and totals over them. The overrides are hooks for
 * the AccountViewModel base. AccountSetFilter and GroupSetFilter decide what may enter, and
 * OnInsertAccount wires each account's events and its position delegate. OnSetAccounts orders the
 * list, rebuilds the operator list and announces the change. Selection changes, from per-account
 * events or the SetAllCheck/SetOppset methods, go to HoldLinkDisplay, which publishes the selected
 * account keys, and to the public On... callbacks. Layout, group and operator are written back to
 * the shared SetupTemplateModel by SaveConfig, which UnInit calls.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.UI;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Print;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public class MultiAccountViewModel: AccountViewModel
    {
        #region params
        /// <summary>
        /// True while Init runs and false after it, so other code can tell setup-time property
        /// changes from user changes.
        /// </summary>
        public bool IsInit = true;
        public bool IsNoCommandTrader;
        /// <summary>
        /// Created by StartAutoCalcTimer and cleared by StopAutoCalcTimer; null whenever no
        /// recalculation timer is running.
        /// </summary>
        private System.Timers.Timer timer;
        private bool isPdNavTypeSelected;
        /// <summary>
        /// IsNormalAccount, IsMarginAccount and IsAllAccount act as a radio group: at most one is
        /// left true by the setters below.
        /// </summary>
        private bool _isAssetChange;
        private bool _isNormalAccount;
        private bool _isMarginAccount;
        private bool _isAllAccount;
        private Visibility _maxUseMinAmtVisible = Visibility.Collapsed;

        /// <summary>
        /// Set by Init from the view parameters; GroupSetFilter and AccountSetFilter check
        /// membership in these lists.
        /// </summary>
        private List<int> _accountGroupTypeList = new List<int>();
        private List<int> _accountTypeList = new List<int>();
        /// <summary>
        /// Last security code passed to SetCodeInfo, reused by OnInsertAccount so that newly
        /// inserted accounts get a position figure at once.
        /// </summary>
        public int codeNo;
        public int qtyTypeInfo;
        /// <summary>
        /// Shared template given to Init; OperatorInfo writes the chosen operator into it, and
        /// SaveConfig writes layout, group and operator back into it on UnInit.
        /// </summary>
        private SetupTemplateModel _localConfig;
        private bool _BlockIsChecked;
        private bool _ListIsChecked;
        private Visibility _isAccountListBtnVisi;
        private Visibility _isAccountBlockBtnVisi;
        private string _maxUseMinAmtClashStr;
        private double totalOrderQty;
        private double TotalVolumes;
        /// <summary>
        /// Starts from the global command-needs-trader setting, so the operator selector is visible
        /// only when that mode is on.
        /// </summary>
        private Visibility isOperatorVisiable = WELVAVEX.Client.Commom.ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        private OperatorInfoModel _operatorInfo;
        /// <summary>
        /// Invoked at the end of OnSetAccounts with true and the current group once the account
        /// list has been rebuilt.
        /// </summary>
        public Action<bool, LDAccountGroupInfoModel> OnAccountGroupsInfoChanged;
        /// <summary>
        /// Receives a snapshot of all accounts in Accounts, not only the selected ones, each time a
        /// selection changes or DoReCalc runs.
        /// </summary>
        public Action<List<AccountItem>> OnAccountsSelectedChanged;
        public Action<AccountItem> OnAccountParamChanged;
        public Action<AccountItem,long> OnAccountOrderQtyChanged;
        public Action OnPosiOrCapitalChanged;//持久的持仓或资金发生变化时调用（eg:资金查询，持仓查询等）
        #endregion

        public bool IsPdNavTypeSelected
        {
            get { return isPdNavTypeSelected; }
            set
            {
                // The field is stored before SetIsPdNavTypeSelected runs, so that method sees the
                // new value if it reads the property.
                SetProperty(ref isPdNavTypeSelected, value);
                SetIsPdNavTypeSelected(isPdNavTypeSelected);
            }
        }

        public bool IsAssetChange
        {
            get { return _isAssetChange; }
            set { SetProperty(ref _isAssetChange, value); }
        }

        public bool IsNormalAccount
        {
            get { return _isNormalAccount; }
            set
            {
                SetProperty(ref _isNormalAccount, value);
                // Only a true value clears the other two flags; their setters then get false and
                // do nothing more, so there is no recursion. Reloading the group afterwards lets
                // AccountSetFilter apply the new account-type rule.
                if (value)
                {
                    IsMarginAccount = false;
                    IsAllAccount = false;
                    GroupSetAccounts(AccountGroupInfo);
                }
            }
        }

        public bool IsMarginAccount
        {
            get { return _isMarginAccount; }
            set
            {
                SetProperty(ref _isMarginAccount, value);
                if (value)
                {
                    IsNormalAccount = false;
                    IsAllAccount = false;
                    GroupSetAccounts(AccountGroupInfo);
                }
            }
        }

        public bool IsAllAccount
        {
            get { return _isAllAccount; }
            set
            {
                SetProperty(ref _isAllAccount, value);
                if (value)
                {
                    IsNormalAccount = false;
                    IsMarginAccount = false;
                    GroupSetAccounts(AccountGroupInfo);
                }
            }
        }

        public bool IsHK { get; set; }

        public bool BlockIsChecked
        {
            get { return _BlockIsChecked; }
            set
            {
                SetProperty(ref _BlockIsChecked, value);
                // Block and list layouts are two sides of one choice: the checked layout hides its
                // own switch button and shows the button for the other layout.
                if (BlockIsChecked)
                {
                    IsAccountBlockBtnVisi = Visibility.Collapsed;
                    IsAccountListBtnVisi = Visibility.Visible;
                }
            }
        }
        public bool ListIsChecked
        {
            get { return _ListIsChecked; }
            set
            {
                SetProperty(ref _ListIsChecked, value);
                if (ListIsChecked)
                {
                    IsAccountListBtnVisi = Visibility.Collapsed;
                    IsAccountBlockBtnVisi = Visibility.Visible;
                }
            }
        }

        public Visibility IsAccountListBtnVisi
        {
            get { return _isAccountListBtnVisi; }
            set { SetProperty(ref _isAccountListBtnVisi, value); }
        }
        public Visibility IsAccountBlockBtnVisi
        {
            get { return _isAccountBlockBtnVisi; }
            set { SetProperty(ref _isAccountBlockBtnVisi, value); }
        }

        public string MaxUseMinAmtClashStr
        {
            get { return _maxUseMinAmtClashStr; }
            set { SetProperty(ref _maxUseMinAmtClashStr, value); }
        }

        public Visibility MaxUseMinAmtVisible
        {
            get { return _maxUseMinAmtVisible; }
            set { SetProperty(ref _maxUseMinAmtVisible, value); }
        }
        public double TotalOrderQty
        {
            get { return totalOrderQty; }
            set { SetProperty(ref totalOrderQty, value); }
        }

        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value); }
        }
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty(ref operatorInfos, value); }
        }
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                // A null operator, for example when OperatorInfos is empty, only updates the
                // binding. A real operator is saved into the template and used as the key for
                // SetAccounts. Then selection, the count and the quantity total are recomputed for
                // the new account set.
                SetProperty(ref _operatorInfo, value);
                if (value != null)
                {
                    _localConfig.OperatorNo = OperatorInfo.OperatorNo;
                    SetAccounts(_localConfig.OperatorNo.ToString());
                    SetAllCheck(IsAllSelected);
                    GetTotalAccountCount();
                    SumOrderQty();
                }
            }
        }
        #region methods
        public override void OnAccountGroupChanged(LDAccountGroupInfoModel value, bool isChanged)
        {
            // Drops every per-account position delegate before the group changes, because
            // OnInsertAccount adds them again for the accounts of the new group. The elapsed time
            // is logged and recorded in business statistics.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            RemoveSetPositionDelegate();
            sw.Stop();
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("test AccountGroupInfo RemoveSetPositionDelegate" + sw.ElapsedMilliseconds);
            PrintHelper.AddBussinesStatistics("AccountGroupInfo.RemoveSetPositionDelegate", sw.ElapsedMilliseconds);
        }

        private void RemoveSetPositionDelegate()
        {
            if (SetPosition == null)
            {
                return;
            }

            // GetInvocationList returns a copy of the delegate list, so unsubscribing inside the
            // loop is allowed. After the loop SetPosition is null.
            foreach (Action<int, int> item in SetPosition.GetInvocationList())
            {
                SetPosition -= item;
            }
        }

        /// <summary>
        /// Multicast delegate with one entry per inserted account: the HK command handler or the
        /// normal one, chosen in OnInsertAccount.
        /// </summary>
        private Action<int, int> SetPosition;
        /// <summary>
        /// 交易页面刷新自动计算持仓可卖量
        /// </summary>
        /// <param name="CodeNo"></param>
        /// <param name="qtyTypeInfo"></param>
        public void SetCodeInfo(int CodeNo, int qtyTypeInfo)
        {                
            this.codeNo = CodeNo;
            // Fans the code number out to every inserted account at once; when no account is
            // registered the null-conditional call does nothing.
            SetPosition?.Invoke(codeNo, qtyTypeInfo);
        }

        public override void OnSetAccounts(List<AccountItem> templist)
        {
            // A null list leaves the current accounts, operators and totals as they are.
            if (templist == null)
            {
                return;
            }
            string orderType = ConfigCenter.Instance.GetConfigStr(ConfigType.AddCommon, "order_type");
            // When the order type setting is empty or equals "公平交易", accounts keep their incoming
            // order. Otherwise they are sorted by an index stored per account.
            if (string.IsNullOrEmpty(orderType) || orderType.Equals("公平交易"))
            {
                AllAccounts = new ObservableCollection<AccountItem>(templist);
                // Accounts is a separate collection built from AllAccounts, so filtering or
                // replacing Accounts does not change AllAccounts.
                Accounts = new ObservableCollection<AccountItem>(AllAccounts);//(由于有局部使用，Accounts对应自己用来赋值
            }
            else
            {
                //以下两个账号类型以多交易一排序作为字典
                foreach (AccountItem item in templist)
                {
                    // The key joins product, exchange group and asset account numbers with
                    // hyphens; for example product 12, exchange group 3 and asset account 45 give
                    // "12-3-45".
                    string accountNo = item.AccountInfo.ProductNo.ToString() + '-' + item.AccountInfo.ExchGroupNo.ToString() + '-' + item.AccountInfo.AssetAccoNo.ToString();
                    item.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.RiskControl, 0, accountNo);
                }
                // OrderBy is a stable sort, so accounts with equal Index values keep their
                // incoming relative order.
                AllAccounts = new ObservableCollection<AccountItem>(templist.OrderBy(p => p.Index));
                Accounts = new ObservableCollection<AccountItem>(AllAccounts);//(由于有局部使用，Accounts对应自己用来赋值
            }
            CommandOperateAdd(templist);
            // RealAccounts keeps the unsorted input list, while AllAccounts and Accounts hold the
            // ordered view.
            RealAccounts = new List<AccountItem>(templist);

            GetTotalAccountCount();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            HoldLinkDisplay();
            sw.Stop();
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("test AccountGroupInfo.HoldLinkDisplay" + sw.ElapsedMilliseconds);
            PrintHelper.AddBussinesStatistics("AccountGroupInfo.HoldLinkDisplay", sw.ElapsedMilliseconds);

            // The same Stopwatch is started again without a reset, so this reading includes the
            // HoldLinkDisplay time taken above.
            sw.Start();
            OnAccountGroupsInfoChanged?.Invoke(true, AccountGroupInfo);
            sw.Stop();
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("test AccountGroupInfo OnAccountGroupInfoChanged" + sw.ElapsedMilliseconds);
            PrintHelper.AddBussinesStatistics("AccountGroupInfo.OnAccountGroupInfoChanged?.Invoke", sw.ElapsedMilliseconds);
        }

        public void CommandOperateAdd(List<AccountItem> templist)
        {
            // Operators are gathered only on the command side and only when this panel is not
            // flagged as a no-command-trader view; otherwise the existing list and selection are
            // left as they are.
            if (!IsCommand || IsNoCommandTrader)
            {
                return;
            }

            this.OperatorInfos.Clear();
            // Works as a "seeded" flag that is 0 or 1. The first account that has a workflow fills
            // OperatorInfos, and each later account narrows the list down to the operators it
            // shares with it.
            int distinct = 0;
            foreach (AccountItem item in templist)
            {
                if (ConfigDataCenter.IsCommandNeedTrader)
                {
                    if (ConfigDataCenter.IsPBSystem)
                    {
                        // In the PB system each product's workflow decides the operators. For
                        // example, if the first account allows operators {1,2,3} and the next
                        // allows {2,3,4}, the list ends as {2,3}.
                        ProductWorkFlowModel model = DataToNoMap.Instance.GetProductWorkFlowByNo(item.PdNo);//这是委托人
                        if (model != null)
                        {
                            if (distinct == 0)
                            {
                                distinct += 1;
                                // For a 叠加 workflow, the 委托人控制 operator list is looked up under
                                // the key "PdNo-type". Only operators the current user can see are
                                // kept.
                                if (model.workflow_type == (int)ProductWorkflow.ControlTypeEnum.叠加)
                                {
                                    string kk = string.Format("{0}-{1}", item.PdNo, (int)ProductWorkflow.ControlTypeEnum.委托人控制)/*委托人*/;
                                    model = DataToNoMap.Instance.GetProductWorkFlowByStr(kk);
                                    foreach (int item2 in model.opor_noList)
                                    {
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(item2))
                                        {
                                            OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = item2, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(item2) });
                                        }
                                    }
                                }
                                else if (model.workflow_type == (int)ProductWorkflow.ControlTypeEnum.强平审核)
                                {
                                    // A 强平审核 workflow does not seed the list. The flag goes back
                                    // to 0 and the loop moves on, so the next account seeds it
                                    // instead.
                                    distinct -= 1;//强平走下一个判断（交易员人控制）
                                    continue; //判断的是委托人时，记录交易员，下次判断交易员的时候就直接覆盖掉
                                }
                                else//交易员
                                {
                                    string kk = string.Format("{0}-{1}", item.PdNo, (int)ProductWorkflow.ControlTypeEnum.交易员控制)/*交易员*/;
                                    model = DataToNoMap.Instance.GetProductWorkFlowByStr(kk);
                                    foreach (int item2 in model.opor_noList)
                                    {
                                        // For trader-controlled workflows, every listed operator
                                        // is added when the group has a non-zero GroupID. With
                                        // GroupID 0, only visible operators are added.
                                        if (AccountGroupInfo.GroupID != 0 || DataToNoMap.Instance.CanSeeOperatorByOperatorNo(item2))
                                        {
                                            OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = item2, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(item2) });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (model.workflow_type == (int)ProductWorkflow.ControlTypeEnum.叠加)
                                {
                                    string kk = string.Format("{0}-{1}", item.PdNo, (int)ProductWorkflow.ControlTypeEnum.委托人控制)/*委托人*/;
                                    model = DataToNoMap.Instance.GetProductWorkFlowByStr(kk);
                                    // The loop runs backwards so that removing an entry never
                                    // shifts an index that has not been checked yet.
                                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                    {
                                        if (!model.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                        {
                                            OperatorInfos.Remove(OperatorInfos[i]);
                                        }
                                    }
                                }
                                else if (model.workflow_type == (int)ProductWorkflow.ControlTypeEnum.强平审核)
                                { continue; }
                                else//交易员
                                {
                                    string kk = string.Format("{0}-{1}", item.PdNo, (int)ProductWorkflow.ControlTypeEnum.交易员控制)/*交易员*/;
                                    model = DataToNoMap.Instance.GetProductWorkFlowByStr(kk);
                                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                    {
                                        if (!model.opor_noList.Contains(OperatorInfos[i].OperatorNo))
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
                        // Outside the PB system, operators from the account's exchange groups are
                        // unioned across all accounts rather than intersected.
                        OperatorInfosAdd(item);
                    }
                }
            }

            OperatorInfoModel op = new OperatorInfoModel();
            // The saved operator number in the template is preferred. If it is gone, the first
            // operator is chosen. An empty list sets null, and the OperatorInfo setter then skips
            // the account reload.
            op = OperatorInfos.FirstOrDefault(p => p.OperatorNo == _localConfig.OperatorNo);
            if (op != null)
            {
                OperatorInfo = op;
            }
            else
            {
                OperatorInfo = OperatorInfos.FirstOrDefault();
            }
        }

        private void OperatorInfosAdd(AccountItem item)
        {
            // Every exchange group record with the account's exchange group number is scanned, and
            // their operators are merged.
            List<ExchGroupData> exchGroupDataList = DC.AccountDC.Ins.ExchGroupDatas.FindAll(p => p.No == item.ExchGroupNo);

            if (exchGroupDataList.Count > 0)
            {
                foreach (ExchGroupData itemD in exchGroupDataList)
                {
                    foreach (OperInfoData itemOp in itemD.OperatorInfoDatas)
                    {

                        //过滤交易员已添加到OperatorInfos的数据
                        if (OperatorInfos.FirstOrDefault(p => p.OperatorNo == itemOp.No) == null)
                        {
                            OperatorInfoModel operatorInfoModel = new OperatorInfoModel();
                            operatorInfoModel.OperatorNo = itemOp.No;
                            operatorInfoModel.Operator_name = itemOp.Name;
                            OperatorInfos.Add(operatorInfoModel);
                        }
                    }
                }
            }
        }

        #endregion

        #region events
        private void ItemOrderQtyChanged2(object sender, AccountEventArg e)
        {
            AccountItem item = sender as AccountItem;
            if (item != null)
            {
                // Forwards the account's computed order quantity to the owner, which can rebalance
                // from that single account.
                OnAccountOrderQtyChanged?.Invoke(item, item.CalcOrderQty.Value);
            }
        }
        private void ItemIsSelectedChanged(object sender, AccountEventArg e)
        {
            // Every change in an account's selection re-publishes the selected set and hands the
            // owner the full current list, so that quantities and funds can be recalculated.
            var tempLists = (Accounts == null ? null : Accounts.ToList());//当选择账户变化的时候，每次都需要重新计算数量和资金，所以用当前选择账户重新设置一下委托数量
            HoldLinkDisplay();
            OnAccountsSelectedChanged?.Invoke(tempLists);
        }
        /// <summary>
        /// 账户基础数据修改，主要是影响到fixqty的计算
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemQtyParameterChanged(object sender, AccountEventArg e)
        {
            AccountItem item = sender as AccountItem;
            if (item != null)
            {
                // Parameter changes go to the owner before the total is recomputed, so a
                // recalculation caused by the owner is also counted in the total.
                OnAccountParamChanged?.Invoke(item);
            }
            SumOrderQty();
        }

        private void ItemOrderQtyChanged(object sender, AccountEventArg e)
        {
            SumOrderQty();
        }

        public double SumOrderQty()
        {
            // Sums over all accounts, selected or not, each adding its computed order quantity and
            // its OtherExchQty. For example, (100 + 0) and (200 + 50) give 350. A null list gives
            // 0.
            TotalOrderQty = Accounts == null ? 0 : Accounts.Sum(p => p.CalcOrderQty.Value + p.OtherExchQty);
            return TotalOrderQty;
        }
        public void SetViewQty()
        {
            foreach (AccountItem model in Accounts)
            {
                model.SetViewQty();
            }
        }

        public void SetStrikeQty(double values)
        {
            // The value is kept and also pushed to each account, so each account works with the
            // same overall volume.
            TotalVolumes = values;
            foreach (AccountItem model in Accounts)
            {
                model.SetTotalVolumes(values);
            }
        }

        public void SetAllCheck(bool? isChecked)
        {
            if (Accounts == null)
            {
                return;
            }
            foreach (AccountItem account in Accounts)
            {
                // With no filter active the check state goes to every account. With a filter, only
                // accounts that match a filter entry on PdNo, AssetAccoNo and ExchGroupNo are
                // changed. isChecked needs a value whenever there is at least one account.
                if (FilterAccounts == null || FilterAccounts.Count() == 0)
                {
                    account.SetIsSelect(isChecked.Value);
                }
                else if (FilterAccounts.FirstOrDefault(p => p.PdNo == account.PdNo && p.AssetAccoNo == account.AssetAccoNo && p.ExchGroupNo == account.ExchGroupNo) != null)
                {
                    account.SetIsSelect(isChecked.Value);
                }
            }
            // After the bulk change the header check box is synced and the new selection is
            // published once.
            ReSetAllCheckBox();
            HoldLinkDisplay();
        }

        public void SetOppsetAccount(ObservableCollection<AccountItem> filteraccounts)
        {
            // The filter is stored so that later SetAllCheck and SetOppsetAccounts calls act only
            // on these accounts. Here the selection is set to exactly the filtered set.
            FilterAccounts = filteraccounts;
            foreach (AccountItem account in Accounts)
            {
                if (filteraccounts.FirstOrDefault(p => p.PdNo == account.PdNo && p.AssetAccoNo == account.AssetAccoNo && p.ExchGroupNo == account.ExchGroupNo) != null)
                {
                    account.SetIsSelect(true);
                }
                else
                {
                    account.SetIsSelect(false);
                }
            }
            ReSetAllCheckBox();
            HoldLinkDisplay();
        }
        public void SetOppsetAccounts()
        {
            foreach (AccountItem account in Accounts)
            {
                // Inverts the selection of each account, or only of the filtered accounts when a
                // filter is set. For example, with accounts A (selected) and B (unselected) and no
                // filter, the result is A unselected and B selected.
                if (FilterAccounts == null || FilterAccounts.Count() == 0)
                {
                    account.SetIsSelect(!account.IsSelect);
                }
                else if (FilterAccounts.FirstOrDefault(p => p.PdNo == account.PdNo && p.AssetAccoNo == account.AssetAccoNo && p.ExchGroupNo == account.ExchGroupNo) != null)
                {
                    account.SetIsSelect(!account.IsSelect);
                }
            }
            ReSetAllCheckBox();
            HoldLinkDisplay();
        }
        #endregion

        #region 
        public MultiAccountViewModel(AccountViewParam param):base(param)
        {
            IsHK = param.IsHK;
            // Init runs before the account-type flag is set. Setting IsAllAccount afterwards
            // clears the other two flags and reloads the group with the full type list.
            Init(param.Config, param.ClientType, param.Direction, param.AccountGroupTypeList, param.AccountTypeList, param.DefualtGroupName);
            IsAllAccount = true;
        }

        private void Init(SetupTemplateModel config, ClientType clientType, int direction, List<int> accountGroupTypeList, List<int> accountTypeList, string GroupName)
        {
            IsInit = true;
            this.Dir = direction;
            this._localConfig = config;
            this._clientType = clientType;
            IsAllSelected = _localConfig.IsAllSelected;
            // DFKShowType 1 means block layout; any other value gives list layout. SaveConfig
            // writes back 1 or 2 to match.
            BlockIsChecked = config.DFKShowType == 1 ? true : false;
            ListIsChecked = !BlockIsChecked;

            this._accountGroupTypeList = accountGroupTypeList;
            this._accountTypeList = accountTypeList;
            this.DefualtGroupName = GroupName;

            // The flags and lists above are assigned first because group loading calls
            // GroupSetFilter and AccountSetFilter, which read them.
            InitAccountGroup();
            IsInit = false;
        }

        private void GlobalRefresh(GlobalRefreshEvent obj)
        {
            AccountGroupModel.Instance.Refresh();
        }

        public void SaveConfig(SetupTemplateModel LocalConfig)
        {
            if (LocalConfig == null)
            {
                return;
            }
            // The layout is always saved. Group name and ID are saved only when a group is loaded,
            // and the operator only when one is also chosen.
            LocalConfig.DFKShowType = BlockIsChecked == true ? 1 : 2;
            if (AccountGroupInfo != null)
            {
                LocalConfig.AccountGroupName = AccountGroupInfo.AccountGroupName;
                LocalConfig.GroupID = AccountGroupInfo.GroupID;
                if (OperatorInfo != null)
                {
                    LocalConfig.OperatorNo = OperatorInfo.OperatorNo;
                }
            }

        }




        #endregion

        #region 页面绑定计算项

        public double TotalWeightRatio
        {
            get
            {
                // Like the totals below, it counts only selected accounts and gives 0 when
                // Accounts is null.
                return Accounts != null
                    ? Accounts.Where(p => p.IsSelect).Sum(p => p.WeightRatio)
                    : 0;
            }
        }

        public double TotalNAV
        {
            get
            {
                return Accounts != null
                    ? Accounts.Where(p => p.IsSelect).Sum(p => p.AccountInfo.NAV)
                    : 0;
            }
        }

        public double TotalProductNAV
        {
            get
            {
                if (Accounts != null)
                {
                    return Accounts.Where(p => p.IsSelect).Sum(p => p.AccountInfo.ProductNAV);
                }
                return 0;
            }
        }


        public double TotalPosiQty
        {
            get
            {
                // Only positive current quantities are added, so a negative position never lowers
                // the total.
                return Accounts != null
                     ? Accounts.Where(p => p.IsSelect && p.StockPositionInfo.CurrentQty > 0).Sum(p => p.StockPositionInfo.CurrentQty)
                     : 0;
            }
        }

        public double TotalBeginPosiQty
        {
            get
            {
                return Accounts != null
             ? Accounts.Where(p => p.IsSelect && p.StockPositionInfo.BeginQty > 0).Sum(p => p.StockPositionInfo.BeginQty)
             : 0;
            }
        }

        public double TotalAvailableAmt
        {
            get
            {
                if (Accounts == null)
                {
                    return 0;
                }
                // The funds field depends on two flags: command versus trading side, and HK
                // connect versus domestic. The four combinations pick HKCommandAvailable,
                // CommandAvailable, HKAvailable or Available.
                if (IsCommand && IsHK)
                {
                    return Accounts.Where(p => p.IsSelect)
                        .Sum(p => p.AccountInfo.HKCommandAvailable);
                }
                else if (IsCommand && !IsHK)
                {
                    return Accounts.Where(p => p.IsSelect)
                        .Sum(p => p.AccountInfo.CommandAvailable);
                }
                else if (!IsCommand && IsHK)
                {
                    return Accounts.Where(p => p.IsSelect)
                        .Sum(p => p.AccountInfo.HKAvailable);
                }
                else if (!IsCommand && !IsHK)
                {
                    return Accounts.Where(p => p.IsSelect)
                        .Sum(p => p.AccountInfo.Available);
                }
                else
                {
                    return 0;
                }
            }
        }
        public double TotalFreeMargin
        {
            get
            {
                return Accounts != null ? Accounts.Where(p => p.IsSelect).Sum(p => p.FreeMargin) : 0;
            }
        }

        public double TotalBeginAmt
        {
            get
            {
                return Accounts != null
                ? Accounts.Where(p => p.IsSelect).Sum(p => p.AccountInfo.BeginAmt)
                : 0;
            }
        }

        public double TotalAvailableSellQty
        {
            get
            {
                if (Accounts != null)
                {
                    // The trading side sums order-available quantities and the command side sums
                    // command-available quantities, in both cases over selected accounts only.
                    if (!IsCommand)
                    {
                        return Accounts.Where(p => p.IsSelect)
                            .Sum(p => p.StockPositionInfo.OrderAvailableQty);
                    }
                    else
                    {
                        return Accounts.Where(p => p.IsSelect)
                            .Sum(p => p.StockPositionInfo.CommandAvailableQty);
                    }
                }
                return 0;
            }
        }
        #endregion

        public void HoldLinkDisplay()
        {
            if (Accounts == null)
            {
                return;
            }
            // The event carries the client type and the product, exchange group and asset account
            // numbers of each selected account. It is published even when nothing is selected,
            // with an empty list.
            AccountSelectionChangedEventArgs eventArgs = new AccountSelectionChangedEventArgs();
            eventArgs.ClientType = this._clientType;
            eventArgs.AccountInfoList = new List<AccountBaseInfo>();
            foreach (AccountItem model in Accounts.Where(p => p.IsSelect == true))
            {
                AccountBaseInfo baseInfo = new AccountBaseInfo()
                {
                    AssetAccoNo = model.AccountInfo.AssetAccoNo,
                    Exch_group_No = model.AccountInfo.ExchGroupNo,
                    Product_No = model.AccountInfo.ProductNo,
                };
                eventArgs.AccountInfoList.Add(baseInfo);
            }

            EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Publish(eventArgs);
        }

        #region IVMView Members
        //当页面switch时，调用此方法
        public override void UnInit()
        {
            // Position delegates are removed before the panel is switched away, and the current
            // layout, group and operator are saved into the template that was passed to Init.
            base.UnInit();
            RemoveSetPositionDelegate();
            SaveConfig(_localConfig);
        }

        public override void Subscribed()
        {
            // GlobalRefresh refreshes the shared account group model. It is registered here and
            // removed in UnSubscribed, so the two must be called in pairs.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<GlobalRefreshEvent>>().Subscribe(GlobalRefresh);
        }

        public override void UnSubscribed()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<GlobalRefreshEvent>>().Unsubscribe(GlobalRefresh);
        }

        public override void OnAccountPosiOrCapitalChanged()
        {
            // Owners are told first, then the grid aggregates are refreshed so the totals show the
            // new position or capital figures.
            OnPosiOrCapitalChanged?.Invoke();
            //数据显示刷新
            WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, this.PluginID, this);
        }

        public override void OnAccountChanged()
        {
            WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, this.PluginID, this);
        }

        public override void OnAccountGroupsChanged()
        {
        }

        /// <summary>
        /// 所有账户
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tempList"></param>
        public override bool AccountSetFilter(AccountData data, List<AccountItem> tempList)
        {
            //过滤冻结账户
            if (_localConfig.FiliterFreezeAccount)
            {
                // When the freeze filter is on, an account is dropped if its product, exchange
                // group or asset account has status "2".
                if (data.Product.Status == "2" || data.ExchGroup.Status == "2" || data.AssetAccount.Status == "2")
                {
                    return false;
                }
            }
            // The rules run in order and the first failing one rejects the account. An account
            // that passes all of them is accepted.
            if (!_accountTypeList.Contains(data.AssetAccount.Type))
            {
                return false;
            }
            //账户类型过滤
            if (IsNormalAccount && data.AssetAccount.Type != (int)AccountTypeEnum.现货账户)
            {
                return false;
            }
            if (IsMarginAccount && data.AssetAccount.Type != (int)AccountTypeEnum.融资账户)
            {
                return false;
            }

            if (!IsCommand)
            {
                //非管理端只能看见交易端账户
                if (data.AssetAccount.ExterComm_flag == 2)
                {
                    return false;
                }
            }

            if (IsHK)
            {
                //如果在当前页面交易端
                var holdcodeinfo = data.AssetAccount.HoldCodeList.FirstOrDefault(o => (o.ExchNo == (int)ExchangeEnum.沪港通 || o.ExchNo == (int)ExchangeEnum.深港通) && o.Status == ((int)HoldStatus.正常).ToString());
                if (holdcodeinfo == null)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 账户组
        /// </summary>
        /// <param name="data"></param>
        public override bool GroupSetFilter(AccountGroupData data)
        {
            // 普通组 groups are always accepted; other groups only when their type is in the
            // configured list.
            if (_accountGroupTypeList.Contains(data.AccountGroupType) || data.AccountGroupType == (int)AccountGroupTypeEnum.普通组)
            {
                return true;
            }
            return false;
        }
        public override void OnInsertAccount(AccountItem model)
        {
            // Each inserted account reports quantity, selection and parameter changes back to this
            // view model through these handlers.
            model.AddEventHandler(AccountEventType.OrderQtyEvent, ItemOrderQtyChanged);
            model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChanged);
            model.AddEventHandler(AccountEventType.QtyParameterEvent, ItemQtyParameterChanged);
            model.AddEventHandler(AccountEventType.OrderQtyEvent2, ItemOrderQtyChanged2);

            // HK command panels take sellable quantity from the HK command handler; all other
            // panels use the normal SetPosition.
            if (IsCommand && IsHK)//港股通持仓可卖量取值  
            {
                SetPosition += model.SetPositionHKCommand;
            }
            else
            {
                SetPosition += model.SetPosition;
            }
            // Applies the current code and quantity type right away, so a newly inserted account
            // has a sellable figure before the next SetCodeInfo call.
            model.SetPosition(codeNo, qtyTypeInfo);
        }

        public override void OnCheckAll(bool? isSelectedAll)
        {

        }

        public override void DoReCalc()
        {
            // Uses the same path as a change of selection: publish the selected keys, then pass
            // the full account list to the owner for recalculation.
            var tempLists = (Accounts == null ? null : Accounts.ToList());//当选择账户变化的时候，每次都需要重新计算数量和资金，所以用当前选择账户重新设置一下委托数量
            HoldLinkDisplay();
            OnAccountsSelectedChanged?.Invoke(tempLists);
        }

        public double RMBTotalAvailableAmt(int dir)
        {
            if (Accounts == null)
            {
                return 0;
            }
            if (IsCommand && IsHK)
            {
                // HK balances are converted with the rate for the account key, its exchange and
                // the given direction; for example, 10000 available at a rate of 0.9 counts as
                // 9000. Domestic balances are added unchanged.
                return Accounts.Where(p => p.IsSelect)
                    .Sum(p => p.AccountInfo.HKCommandAvailable * HKRateDC.Ins.GetRate(new AccountKey(p.PdNo, p.AssetAccoNo, p.ExchGroupNo), p.ExchangeNo, dir));
            }
            else if (IsCommand && !IsHK)
            {
                return Accounts.Where(p => p.IsSelect)
                    .Sum(p => p.AccountInfo.CommandAvailable);
            }
            else if (!IsCommand && IsHK)
            {
                return Accounts.Where(p => p.IsSelect)
                    .Sum(p => p.AccountInfo.HKAvailable * HKRateDC.Ins.GetRate(new AccountKey(p.PdNo, p.AssetAccoNo, p.ExchGroupNo), p.ExchangeNo, dir));
            }
            else if (!IsCommand && !IsHK)
            {
                return Accounts.Where(p => p.IsSelect)
                    .Sum(p => p.AccountInfo.Available);
            }
            else
            {
                return 0;
            }
        }

        public void StartAutoCalcTimer()
        {
            // Any existing timer is stopped and replaced, so repeated starts never leave two
            // timers running.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            timer = new System.Timers.Timer();
            timer.Elapsed += Timer_Elapsed;
            // Fires every 1000 ms and repeats because AutoReset is true. Elapsed is raised by
            // System.Timers.Timer, not on the dispatcher.
            timer.Interval = 1000;
            timer.AutoReset = true;
            timer.Start();
        }
        public void StopAutoCalcTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // With no accounts loaded, a tick does nothing.
            if (Accounts == null || Accounts.Count <= 0)
            {
                return;
            }
            foreach (AccountItem item in Accounts)
            {
                // Each tick recomputes every account's day profit and loss, selected or not.
                item.CalcTodaySecuTotalPandl();
            }
        }

        #endregion
    }
}

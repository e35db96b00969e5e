/*
 * Builds rebalancing instructions from the buy and sell position lists of the account view model
 * and sends them to the trading service. Init sets the instruction deadline and subscribes
 * PositionsChanged, so the amount totals and blackout dates follow the lists; a change in the
 * account selection rebuilds the trader choice through GetOperInfo. DoOK runs DoOrders, which
 * checks accounts, trader and funds, then takes one of two paths chosen by IsOrderNomalCmd. One
 * path runs a risk dialog and ends in DoSwitchCommand, which sends packed multi-stock requests per
 * account; the other builds one request per position and ends in DoCommand. Counter fields shared
 * with the asynchronous callbacks drive the final feedback alerts.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.Mock;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.TradingInfo;
using System.Windows.Forms;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter.Util;

namespace TradeBase
{
    /// <summary>
    /// 调仓下达
    /// </summary>
    public class LDSwitchCommandViewModel : SwitchListBaseViewModel
    {
        /// <summary>
        /// Built from param.Config in the constructor. Both send paths in DoOrders use it for the
        /// risk calculation, and the dialog path also passes it to itself as the argument that
        /// DoSwitchCommand later receives.
        /// </summary>
        private RiskModel RiskModel;

        /// <summary>
        /// Three-valued switch for feedback wording: true gives basket-buy messages, false gives
        /// basket-sell messages and null gives the generic rebalancing messages in CommandSendOver.
        /// </summary>
        public bool? isbuy;
        #region 交易员属性

        /// <summary>
        /// Starts from the IsCommandNeedTrader setting, and GetOperInfo can change it in the
        /// PB-system branch. When it is Visible, every request carries OperatorInfo.OperatorNo as
        /// executor and DoOrders refuses to run without a selected trader; otherwise the executor
        /// sent is 0.
        /// </summary>
        private Visibility isOperatorVisiable = WELVAVEX.Client.Commom.ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// 交易员是否指定
        /// </summary>
        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value, "IsOperatorVisiable"); }
        }

        /// <summary>
        /// When true, GetOperInfo tries to keep the trader chosen before the list was rebuilt,
        /// matching on the operator number saved in lastoper.
        /// </summary>
        private bool _isLockOperator;
        public bool IsLockOperator
        {
            get { return _isLockOperator; }
            set { SetProperty(ref _isLockOperator, value, "IsLockOperator"); }
        }

        /// <summary>
        /// The trader whose OperatorNo goes into comm_executor. GetOperInfo sets it after each
        /// rebuild, and it is null when the rebuilt list is empty.
        /// </summary>
        private OperatorInfoModel _operatorInfo;
        /// <summary>
        /// 交易员
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set { SetProperty(ref _operatorInfo, value, "OperatorInfo"); }
        }

        /// <summary>
        /// GetOperInfo rebuilds this collection in place with Clear, Add and Remove rather than
        /// replacing it, so anything bound to it sees each change.
        /// </summary>
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        /// <summary>
        /// 交易员
        /// </summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty(ref operatorInfos, value, "OperatorInfos"); }
        }

        #endregion

        #region 时间相关

        /// <summary>
        /// 截止结束时间
        /// </summary>
        private DateTime commandEndDate;
        /// <summary>
        /// Init sets it to the operator's init date at 16:00:00. The send paths format it as
        /// yyyyMMdd for comm_end_date and as HHmmss for comm_end_time; for example, 16:00:00
        /// becomes 160000. On a PB system the date part comes from the operator's InitDate instead.
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value, "CommandEndDate"); }
        }

        /// <summary>
        /// Bindable input mode for the deadline time editor; nothing else in this class reads it.
        /// </summary>
        private Telerik.Windows.Controls.InputMode timeInputMode;
        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value, "TimeInputMode"); }
        }

        #endregion

        #region 金额相关

        /// <summary>
        /// Defaults to true, so BanlanceValue follows the buy total until another choice is made.
        /// Setting this or IsSelectDiffAmt to true copies the matching total into BanlanceValue,
        /// while IsSelectInputAmt copies nothing and leaves BanlanceValue to user input.
        /// </summary>
        private bool isSelectBuyAmt = true;
        /// <summary>
        /// 选择买入金额
        /// </summary>
        public bool IsSelectBuyAmt
        {
            get { return isSelectBuyAmt; }
            set
            {
                SetProperty(ref isSelectBuyAmt, value, "IsSelectBuyAmt");
                // The copy only happens on true; setting the flag to false leaves BanlanceValue as
                // it was.
                if (value)
                {
                    BanlanceValue = BuyBanlance;
                }
            }
        }

        private bool isSelectDiffAmt;
        /// <summary>
        /// 选择轧差金额
        /// </summary>
        public bool IsSelectDiffAmt
        {
            get { return isSelectDiffAmt; }
            set
            {
                SetProperty(ref isSelectDiffAmt, value, "IsSelectDiffAmt");
                // Copies the current net amount, buy total minus sell total, at the moment this
                // choice is made.
                if (value)
                {
                    BanlanceValue = DiffBanlance;
                }
            }
        }

        private bool isSelectInputAmt;
        /// <summary>
        /// 选择输入金额
        /// </summary>
        public bool IsSelectInputAmt
        {
            get { return isSelectInputAmt; }
            set { SetProperty(ref isSelectInputAmt, value, "IsSelectInputAmt"); }
        }

        /// <summary>
        /// Caps the frozen amount in DoSwitchCommand: each account freezes the smaller of its own
        /// buy total and this value. For example, an account buying 500000 with BanlanceValue
        /// 300000 freezes 300000, and one buying 200000 freezes 200000.
        /// </summary>
        private double banlanceValue;
        /// <summary>
        /// 轧差状态下的轧差金额
        /// </summary>
        public double BanlanceValue
        {
            get { return banlanceValue; }
            set { SetProperty(ref banlanceValue, value, "BanlanceValue"); }
        }

        private double diffBanlance;
        /// <summary>
        /// 轧差金额
        /// </summary>
        public double DiffBanlance
        {
            get { return diffBanlance; }
            set
            {
                // Skips the work when the value is unchanged. Otherwise BanlanceValue is refreshed
                // from whichever total is selected, so it follows the lists while the buy or net
                // choice is active and is left alone under input mode.
                if (value != diffBanlance)
                {
                    SetProperty(ref diffBanlance, value, "DiffBanlance");
                    if (IsSelectDiffAmt)
                    {
                        BanlanceValue = DiffBanlance;
                    }
                    else if (IsSelectBuyAmt)
                    {
                        BanlanceValue = BuyBanlance;
                    }
                }
            }
        }

        /// <summary>
        /// 买入金额
        /// </summary>
        public double BuyBanlance { get; set; }

        #endregion

        #region 不交易日期

        private ObservableCollection<DateTime> blackoutDates;
        public ObservableCollection<DateTime> BlackoutDates
        {
            // Before the first assignment, this returns a new empty collection that is not stored,
            // so a binding never receives null, but each such read yields a different instance.
            get
            {
                if (blackoutDates == null)
                {
                    return new ObservableCollection<DateTime>();
                }

                return blackoutDates;
            }
            set { SetProperty(ref blackoutDates, value, "BlackoutDates"); }
        }

        #endregion

        #region 指令备注

        private string _remarkInfo;
        /// <summary>
        /// 指令备注
        /// </summary>
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set { SetProperty(ref _remarkInfo, value, "RemarkInfo"); }
        }

        /// <summary>
        /// Loaded from the "clean_code" config key in Init and again after the settings dialog.
        /// When true, both send paths clear the buy and sell lists once sending has been started.
        /// </summary>
        private bool _isAfterClear;
        /// <summary>
        /// 指令下达后自动清空
        /// </summary>
        public bool IsAfterClear
        {
            get { return _isAfterClear; }
            set { SetProperty(ref _isAfterClear, value, "IsAfterClear"); }
        }

        #endregion

        #region 命令响应

        private ICommand setParamCommand;
        /// <summary>
        /// 设置时参
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (setParamCommand == null)
                {
                    // Created on first access and then reused, so every binding gets the same
                    // command instance.
                    setParamCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSetParam);
                }
                return setParamCommand;
            }
        }

        /// <summary>
        /// Opens the settings dialog for this config type and rereads "clean_code" only when the
        /// dialog returns true; cancelling keeps the current IsAfterClear.
        /// </summary>
        public void DoSetParam()
        {
            var viewModel = new DlgLDSwitchCommandViewModel(this._configType);
            if (ShowDialog<DlgLDSwitchCommandView>(viewModel) == true)
            {
                IsAfterClear = ConfigCenter.Instance.GetConfigBool(this._configType, "clean_code", false);
            }
        }



        #endregion

        /// <summary>
        /// Operator number saved by GetOperInfo before it clears the list, and used to restore the
        /// selection when IsLockOperator is set. It stays 0 until a trader has been selected once.
        /// </summary>
        private int lastoper = 0;

        /// <summary>
        /// Filled by the per-stock path of DoOrders and read by DoCommand after the risk
        /// calculation; it is rebuilt on each run of that path.
        /// </summary>
        private List<RequesttdsecuL_3_70> sendCommInfoList;

        /// <summary>
        /// Collects the ErrorInfo of every failed packed request, one per line. DoSwitchCommand
        /// resets it before sending, and CommandSendOver and DoSwitchCommand show it.
        /// </summary>
        private string ErrorstrMsg = "";

        /// <summary>
        /// Risk rows built by DoOrders. Both paths pass it by ref to CalcRiskBeforeOrder, and
        /// DoCommand looks up each request's row in it by key.
        /// </summary>
        private List<RiskCalcModel> riskList = new List<RiskCalcModel>();

        public LDSwitchCommandViewModel(ViewInitParam param) : base(param)
        {
            // The risk model is created before the base members are used, since DoOrders relies on
            // it for both send paths.
            this.RiskModel = new RiskModel(param.Config);
            IsCommand = true;
            Dir = param.Dir;
        }

        /// <summary>
        /// Called through AccountViewModel.PositionsChangedAction with a flag that tells which list
        /// changed. A buy change recomputes BuyBanlance and then the net amount; a sell change
        /// recomputes only the net amount against the cached BuyBanlance. For example, buys of
        /// 1000000 and sells of 400000 give DiffBanlance 600000.
        /// </summary>
        public void PositionsChanged(bool IsBuy)
        {
            if (IsBuy)
            {
                BuyBanlance = this.AccountViewModel.BuyPositions.Sum(p => p.Amt_RMB);
                DiffBanlance = BuyBanlance - this.AccountViewModel.SellPositions.Sum(p => p.Amt_RMB);

                // Grouping by Exchange_no and taking the first member of each group yields each
                // exchange number once, so blackout dates are looked up once per market. An empty
                // list gives no exchanges and an empty set of blackout dates.
                var exchListA = this.AccountViewModel.BuyPositions.GroupBy(p => p.Exchange_no);
                List<int> exchList = new List<int>();
                foreach (var item in exchListA)
                {
                    exchList.Add(item.FirstOrDefault().Exchange_no);
                }

                // The blackout dates are rebuilt from the exchanges of the buy list only.
                SetNoTradeDate(exchList);
            }
            else
            {
                // BuyBanlance is not recomputed here, so the net amount uses the buy total cached
                // by the last buy-side change.
                DiffBanlance = BuyBanlance - this.AccountViewModel.SellPositions.Sum(p => p.Amt_RMB);

                var exchListA = this.AccountViewModel.SellPositions.GroupBy(p => p.Exchange_no);
                List<int> exchList = new List<int>();
                foreach (var item in exchListA)
                {
                    exchList.Add(item.FirstOrDefault().Exchange_no);
                }

                // The blackout dates are replaced with those of the sell list's exchanges,
                // dropping the ones set by the buy side.
                SetNoTradeDate(exchList);
            }
        }

        public override void Init()
        {
            // The base initialisation runs first, because AccountViewModel, which is used below,
            // comes from the base class.
            base.Init();

            // The init date is expected as an eight-digit yyyyMMdd number: characters 0-3 give the
            // year, 4-5 the month and 6-7 the day. A shorter value makes Substring throw.
            string beginDate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            this.CommandEndDate = new DateTime(int.Parse(beginDate.Substring(0, 4)), int.Parse(beginDate.Substring(4, 2)), int.Parse(beginDate.Substring(6, 2)), 16, 0, 0);

            // Paired with the removal in UnInit, so the account view model does not keep calling
            // this instance after teardown.
            this.AccountViewModel.PositionsChangedAction += this.PositionsChanged;

            this.IsAfterClear = ConfigCenter.Instance.GetConfigBool(this._configType, "clean_code", false);
        }

        /// <summary>
        /// Each change in the account selection rebuilds the trader list, because the allowed
        /// traders depend on the selected accounts.
        /// </summary>
        protected override void AccountSelectedChanged()
        {
            this.GetOperInfo();
        }

        /// <summary>
        /// Concatenates the no-trade dates of every listed exchange without removing duplicates,
        /// then swaps in a new collection so the BlackoutDates binding is notified once.
        /// </summary>
        private void SetNoTradeDate(List<int> exchList)
        {
            List<DateTime> list = new List<DateTime>();

            foreach (var item in exchList)
            {
                List<DateTime> temList = ConfigCenter.Instance.GetNoTradeDateInfos(item);

                list.AddRange(temList);
            }

            this.BlackoutDates = new ObservableCollection<DateTime>(list);
        }

        /// <summary>
        /// 获取操作员合集
        /// </summary>
        private void GetOperInfo()
        {
            // The current trader's number is saved before the list is cleared, because the old
            // OperatorInfo object will not be part of the rebuilt list.
            if (this.OperatorInfo != null)
            {
                lastoper = this.OperatorInfo.OperatorNo;
            }
            OperatorInfos.Clear();

            // The list is only rebuilt when accounts are selected and a trader is required.
            // Otherwise it stays empty and OperatorInfo is left unchanged.
            if (this.AccountViewModel != null && this.AccountViewModel.SelectedAccounts.Count > 0 && WELVAVEX.Client.Commom.ConfigDataCenter.IsCommandNeedTrader)
            {
                // Stays false until the first account that qualifies seeds the list; each later
                // account only removes entries, so the result is the set of traders allowed for
                // every qualifying account. For example, allowed sets {1,2,3} and {2,3,4} leave
                // {2,3}.
                bool isFirst = false;
                if (WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem)
                {
                    // The PB branch only looks at accounts whose IsSelect is true, unlike the
                    // non-PB branch below, which walks all SelectedAccounts.
                    foreach (var accountinfo in this.AccountViewModel.SelectedAccounts.Where(o => o.IsSelect))
                    {
                        ProductWorkFlowModel wfm = DataToNoMap.Instance.GetProductWorkFlowByNo(accountinfo.PdNo);
                        if (wfm != null)
                        {
                            // A PBTWO workflow reads the ProcessPBTwo node, and any type other
                            // than PBTHREE reads the PCmigrationTHREE node. Accounts with a
                            // PBTHREE workflow, or with no workflow found, add nothing and do not
                            // narrow the list.
                            if (wfm.workflow_type == (int)WorkFlowType.PBTWO)
                            {
                                if (isFirst)
                                {
                                    // The workflow lookup key is the product number and the node's
                                    // integer value joined by a hyphen, "PdNo-node".
                                    string str = string.Format("{0}-{1}", accountinfo.PdNo, (int)WorkFlowNodeNameType.ProcessPBTwo);
                                    var wfm2 = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                    // Walks backwards because Remove shifts the later items down
                                    // one index; a forward walk would skip the item that follows
                                    // each removal.
                                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                    {
                                        if (!wfm2.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                        {
                                            OperatorInfos.Remove(OperatorInfos[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    isFirst = true;
                                    // The first qualifying account seeds the list with every
                                    // operator number allowed by its node, each paired with a name
                                    // looked up by that number.
                                    string str = string.Format("{0}-{1}", accountinfo.PdNo, (int)WorkFlowNodeNameType.ProcessPBTwo);
                                    var wfm2 = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                    foreach (var oporno in wfm2.opor_noList)
                                    {
                                        OperatorInfos.Add(new OperatorInfoModel { OperatorNo = oporno, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(oporno) });
                                    }
                                }
                            }
                            else if (wfm.workflow_type != (int)WorkFlowType.PBTHREE)
                            {
                                if (isFirst)
                                {
                                    string str = string.Format("{0}-{1}", accountinfo.PdNo, (int)WorkFlowNodeNameType.PCmigrationTHREE);
                                    var wfm2 = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                    {
                                        if (!wfm2.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                                        {
                                            OperatorInfos.Remove(OperatorInfos[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    isFirst = true;
                                    string str = string.Format("{0}-{1}", accountinfo.PdNo, (int)WorkFlowNodeNameType.PCmigrationTHREE);
                                    var wfm2 = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                                    foreach (var oporno in wfm2.opor_noList)
                                    {
                                        OperatorInfos.Add(new OperatorInfoModel { OperatorNo = oporno, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(oporno) });
                                    }
                                }
                            }
                        }
                    }

                    // On a PB system, the trader picker is shown only when at least one account
                    // seeded the list; the non-PB branch leaves visibility as configured.
                    IsOperatorVisiable = isFirst ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    foreach (var accountInfo in this.AccountViewModel.SelectedAccounts)
                    {
                        // Each exchange group whose number matches the account's group either
                        // seeds the list or narrows it to the operators that the group also lists.
                        foreach (var exchGroups in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
                        {
                            if (exchGroups.exch_group_no == accountInfo.ExchGroupNo)
                            {
                                if (isFirst)
                                {
                                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                                    {
                                        if (exchGroups.OperatorInfoDatas.FirstOrDefault(o => o.OperatorNo == OperatorInfos[i].OperatorNo) == null)
                                        {
                                            OperatorInfos.Remove(OperatorInfos[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (var oper in exchGroups.OperatorInfoDatas)
                                    {
                                        OperatorInfos.Add(new OperatorInfoModel { OperatorNo = oper.OperatorNo, Operator_name = oper.Operator_name });
                                    }

                                    isFirst = true;
                                }
                            }
                        }
                    }
                }

                // Restores the saved trader when it is still allowed. The lookup gives null when
                // it is not, and the fallback below then applies.
                if (IsLockOperator)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault(p => p.OperatorNo == lastoper);
                }

                // Falls back to the first allowed trader; an empty list leaves OperatorInfo null,
                // which DoOrders rejects while the picker is visible.
                if (OperatorInfo == null)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                }
            }
        }

        private ICommand okCommand;
        /// <summary>
        /// 下达指令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Created once on first access, like SetParamCommand.
                    okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }

        public void DoOK()
        {
            this.DoOrders();
        }

        /// <summary>
        /// 调仓指令
        /// </summary>
        private void DoOrders()
        {
            // The checks run in order (accounts, trader, non-empty lists), and the first failure
            // logs, alerts and stops before anything is built or sent.
            if (this.AccountViewModel.Accounts == null || this.AccountViewModel.SelectedAccounts.Count() == 0)
            {
                LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "账户不存在，请先添加！");
                Alert("账户不存在，请先添加！");
                return;
            }

            if (this.OperatorInfo == null && IsOperatorVisiable == Visibility.Visible)
            {
                LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "请选择交易员！");
                Alert("请选择交易员！");
                return;
            }

            if (this.AccountViewModel.SellPositions.Count == 0 && this.AccountViewModel.BuyPositions.Count == 0)
            {
                LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "请先生成买卖清单再操作！");
                Alert("请先生成买卖清单再操作");
                return;
            }

            var buylist = this.AccountViewModel.BuyPositions;
            var selllist = this.AccountViewModel.SellPositions;

            string validstr = "";
            string validstr1 = "";
            // Per-account fund check: the net of buys minus sells is computed twice, once over
            // markets other than Market_HGT and Market_SGT against CommandAvailable and once over
            // those two against HKCommandAvailable. For example, buys of 800000 and sells of
            // 300000 net to 500000, and if CommandAvailable is 450000 the account is listed.
            // Sell-heavy nets of zero or less are not checked.
            foreach (var accountInfo in this.AccountViewModel.SelectedAccounts)
            {
                AccountData accountData = AccountDC.Ins.FastFindFirst(new AccountKey(accountInfo.PdNo, accountInfo.AssetAccoNo, accountInfo.ExchGroupNo));
                // Defaults to true. Only when the account data and its product are found does the
                // product's own check, using the current operator's business config string, decide
                // whether funds are checked.
                bool chackValidCommandCapitl = true;
                if (accountData != null && accountData.Product != null)
                {
                    Operator curretOP = OperatorManager.Instance.GetOperatorInfo();
                    chackValidCommandCapitl = accountData.Product.CheckValidCommandCapitl(curretOP.Busi_config_str);
                }

                var balanceav = (buylist.Where(o => o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo && o.Exchange_no != (int)Market.Market_HGT
                        && o.Exchange_no != (int)Market.Market_SGT).Sum(p => p.Amt_RMB)
                    - selllist.Where(o => o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo && o.Exchange_no != (int)Market.Market_HGT
                        && o.Exchange_no != (int)Market.Market_SGT).Sum(p => p.Amt_RMB));
                if (balanceav > 0 && chackValidCommandCapitl)
                {
                    if (balanceav > accountInfo.AccountInfo.CommandAvailable)
                    {
                        validstr += accountInfo.ToString() + ";";
                        LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "A股可用资金不足,资产账户：" + accountInfo.ToString() + ":" + balanceav + ":" + accountInfo.AccountInfo.CommandAvailable);
                    }
                }

                var balancehk = (buylist.Where(o => o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo && (o.Exchange_no == (int)Market.Market_HGT
                        || o.Exchange_no == (int)Market.Market_SGT)).Sum(p => p.Amt_RMB)
                    - selllist.Where(o => o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo && (o.Exchange_no == (int)Market.Market_HGT
                        || o.Exchange_no == (int)Market.Market_SGT)).Sum(p => p.Amt_RMB));

                if (balancehk > 0)
                {
                    if (chackValidCommandCapitl && balancehk > accountInfo.AccountInfo.HKCommandAvailable)
                    {
                        validstr1 += accountInfo.ToString() + ";";
                        LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "港股可用资金不足,资产账户：" + accountInfo.ToString() + ":" + balancehk + ":" + accountInfo.AccountInfo.HKCommandAvailable);
                    }
                }
            }

            // A shortfall only raises these alerts; the method then goes on to the confirmation
            // step.
            if (validstr != "")
            {
                Alert("指令可用资金不足,资产账户：" + validstr);
            }

            if (validstr1 != "")
            {
                Alert("港股指令可用资金不足,资产账户：" + validstr1);
            }

            // When IsOrderNomalCmd is false, the user confirms first and the risk-dialog path
            // follows. When it is true, the per-stock requests are built first and the
            // confirmation comes afterwards.
            if (!IsOrderNomalCmd)
            {
                // Focus starts on Cancel. A dismissed dialog (null) or a refusal returns before
                // anything is sent.
                bool? tem = this.Confirm("请确认下达此批指令", "指令二次确认", CreateMessageBoxEventArg.DefaultButtonFocus.CANCEL);
                if (tem == null || tem == false)
                {
                    return;
                }
                MultiRiskCalcViewModel hintView = new MultiRiskCalcViewModel(ConfigType.Command_Switch);
                riskList = new List<RiskCalcModel>();

                foreach (var AccountInfo in this.AccountViewModel.SelectedAccounts)
                {
                    // For each account, the sell rows are added before the buy rows, keeping only
                    // positions whose product, asset account and trading unit match that account.
                    foreach (var order in selllist.Where(o => o.Product_No == AccountInfo.PdNo && o.AssetAccoNo == AccountInfo.AssetAccoNo && o.Exch_group_No == AccountInfo.ExchGroupNo))
                    {
                        // A price below 0.0001 counts as missing, and the float price is used
                        // instead. For example, Price 0, FloatPrice 12.5 and Qty 1000 give
                        // LimitPrice 12.5 and OrderAmt 12500, while Comm_Actual_Limit_Price keeps
                        // the raw 0.
                        var dolimit = order.Price < 0.0001 ? order.FloatPrice : order.Price;
                        RiskCalcModel risk = new RiskCalcModel()
                        {
                            Product_No = AccountInfo.PdNo,
                            Product_Name = AccountInfo.ProductName,
                            Exch_group_No = AccountInfo.ExchGroupNo,
                            Exch_group_name = AccountInfo.ExchGroupName,
                            OrderQty = (double)order.Qty,
                            Comm_Actual_Limit_Price = order.Price,
                            AssetAccoNo = AccountInfo.AssetAccoNo,
                            StockCode = order.StockCode,
                            LimitPrice = dolimit,
                            StockName = order.StockName,
                            CurrencyType = order.Exchange_no < 3 ? "CNY" : "HKD",
                            RiskStatus = "风险试算发送中",
                            Exchange_no = order.Exchange_no,
                            Direction = order.OrderDir,
                            OrderAmt = order.Qty * dolimit,
                            Str_Temp = string.Format("{0}-{1}-{2}", AccountInfo.PdNo, AccountInfo.ExchGroupNo, AccountInfo.AssetAccoNo),
                            Comm_Executor = IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0,
                            Trig_Stage_Type = 1
                        };

                        riskList.Add(risk);
                    }

                    foreach (var order in buylist.Where(o => o.Product_No == AccountInfo.PdNo && o.AssetAccoNo == AccountInfo.AssetAccoNo && o.Exch_group_No == AccountInfo.ExchGroupNo))
                    {
                        var dolimit = order.Price < 0.0001 ? order.FloatPrice : order.Price;
                        RiskCalcModel risk = new RiskCalcModel()
                        {
                            Product_No = AccountInfo.PdNo,
                            Product_Name = AccountInfo.ProductName,
                            Exch_group_No = AccountInfo.ExchGroupNo,
                            Exch_group_name = AccountInfo.ExchGroupName,
                            OrderQty = (double)order.Qty,
                            OrderAmt = order.Qty * dolimit,
                            Comm_Actual_Limit_Price = order.Price,
                            AssetAccoNo = AccountInfo.AssetAccoNo,
                            StockCode = order.StockCode,
                            LimitPrice = dolimit,
                            StockName = order.StockName,
                            CurrencyType = order.Exchange_no < 3 ? "CNY" : "HKD",
                            RiskStatus = "风险试算发送中",
                            Exchange_no = order.Exchange_no,
                            Direction = order.OrderDir,
                            Str_Temp = string.Format("{0}-{1}-{2}", AccountInfo.PdNo, AccountInfo.ExchGroupNo, AccountInfo.AssetAccoNo),
                            Comm_Executor = IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0,
                            Trig_Stage_Type = 1
                        };

                        riskList.Add(risk);
                    }
                }

                // One command batch number covers the whole risk run. CalcRiskBeforeOrder receives
                // DoSwitchCommand as the step to continue with.
                int temBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.CommandBizBatchNo);
                LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "调仓风控计算：" + riskList.Count + ":" + temBatchNo);
                RiskModel.CalcRiskBeforeOrder(ref riskList, temBatchNo, DoSwitchCommand, RiskModel);
            }
            else
            {
                Operator curOperator = OperatorManager.Instance.GetOperatorInfo();

                sendCommInfoList = new List<RequesttdsecuL_3_70>();
                riskList = new List<RiskCalcModel>();
                // Each distinct stock in the sell list gets its own batch number, shared by every
                // account's position in that stock; buy stocks get separate numbers even when the
                // same stock is also sold.
                foreach (var stock in selllist.Select(o => o.StockCodeNo).Distinct())
                {
                    int temBatchNo = 0;

                    temBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.GeneralCommandBatch);
                    // A batch number of 0 counts as a failed call. It ends the whole method, so
                    // none of the requests built so far is sent.
                    if (temBatchNo == 0)
                    {
                        Alert("调用获取批号接口失败");
                        return;
                    }

                    foreach (var order in selllist.Where(o => o.StockCodeNo == stock))
                    {
                        RequesttdsecuL_3_70 req = new RequesttdsecuL_3_70(curOperator.CommonDTO);
                        // The menu number is looked up from the request's own function code, so it
                        // matches whatever function this request type carries.
                        req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                        req.comm_oper_way = "11";
                        req.comm_batch_no = temBatchNo;
                        req.co_no = req.CommonDTO.opor_co_no; //柜组号
                        req.pd_no = order.Product_No;//产品
                        req.exch_group_no = order.Exch_group_No;//交易单元
                        req.asset_acco_no = order.AssetAccoNo;//资产账户
                        req.exch_no = order.Exchange_no;//市场编号 
                        req.stock_code = order.StockCode; // 证券代码
                        req.comm_dir = order.OrderDir; //订单方向,买入/卖出
                        req.comm_qty = order.Qty; //指令数量
                        // The price is rounded to the position's precision; for example, 12.3456
                        // at precision 2 is sent as 12.35.
                        req.comm_limit_price = Math.Round(order.Price, order.Precision);//订单价格
                        req.comm_executor = IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0;//指令执行人
                        req.comm_amt = order.Amt;// 指令金额
                        req.comm_begin_date = 0;//指令开始日期
                        req.comm_begin_time = 0;// 指令开始时间  
                        // On a PB system the end date is the operator's init date rather than the
                        // date picked in CommandEndDate; the end time always comes from
                        // CommandEndDate.
                        req.comm_end_date = WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd"));// 指令截至日期
                        req.comm_end_time = int.Parse(CommandEndDate.ToString("HHmmss")); //指令截至时间 10:00:00,有效时间默认 16:00:00
                        // Sell requests carry the raw remark, while buy requests below prefix it
                        // with the user name and today's date.
                        req.remark_info = this.RemarkInfo;

                        // The direction text is 买入 for 1, 卖出 for 2 and 混合 otherwise. Missing
                        // quantity-type fields fall back to 绝对数量, the quantity itself and 股.
                        req.comm_remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSON(this.AccountViewModel.AccountGroupInfo.AccountGroupName, this.AccountViewModel.Account?.ToAccouString(), order.ProductNAV, order.PositionQty,0, order.Availableamt, order.OrderDir == 1 ? "买入" : (order.OrderDir == 2 ? "卖出" : "混合"), order.QtyTypeName ?? "绝对数量", order.QtyTypeValue ?? order.Qty.ToString(), order.QtyTypeUnit ?? "股", order.AllotType, req.comm_limit_price, order.Last_price, 0, order.OtherStr, order.BasketName);
                        sendCommInfoList.Add(req);
                        // Logging is wrapped so that a formatting or logging exception cannot stop
                        // the requests from being built; NAV and position quantity are logged as
                        // literal zeros.
                        try
                        {
                            var infoTemp = String.Format(req.comm_oper_way + "调仓卖出普通指令，账户：{0}，净值:{1},持仓数量{2},数量参数：{3} ,订单数量{4},最新价{5},订单价格{6},市场编号：{7},证券代码：{8},订单方向：{9},指令执行人：{10},指令金额：{11}",
                                req.pd_no + "_" + req.asset_acco_no + "_" + req.exch_group_no, 0, 0, order.Qty, order.Qty, order.Last_price, req.comm_limit_price, order.Exchange_no, order.StockCode
                                , order.OrderDir, req.comm_executor, req.comm_amt);
                            LogHelper.Logger.Debug(infoTemp);
                        }
                        catch { }
                        
                        // One risk row per request, keyed by the same product, asset account,
                        // trading unit, market, stock and direction that DoCommand later matches
                        // on. This path tags every row CNY, whatever the market.
                        riskList.Add(new RiskCalcModel() { Product_No = order.Product_No, Exchange_no = order.Exchange_no, AssetAccoNo = order.AssetAccoNo, StockCode = order.StockCode, StockName = order.StockName, Exch_group_No = order.Exch_group_No, StockType = order.StockType, CurrencyType = "CNY", Direction = order.OrderDir, OrderQty = (double)order.Qty, OrderAmt = req.comm_amt, LimitPrice = Math.Round(order.Price, order.Precision), Comm_Actual_Limit_Price = order.Price, Comm_Executor = IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0 });
                    }
                }
                foreach (var stock in buylist.Select(o => o.StockCodeNo).Distinct())
                {
                    int temBatchNo = 0;

                    temBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.GeneralCommandBatch);
                    if (temBatchNo == 0)
                    {
                        Alert("调用获取批号接口失败");
                        return;
                    }

                    // Combo info is read once per buy stock, and only buy requests carry
                    // combo_code, which is empty when there is no combo.
                    var baspo = WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().GetComboInfoData(_clientType);
                    foreach (var order in buylist.Where(o => o.StockCodeNo == stock))
                    {
                        RequesttdsecuL_3_70 req = new RequesttdsecuL_3_70(curOperator.CommonDTO);
                        req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                        req.comm_oper_way = "11";
                        req.co_no = req.CommonDTO.opor_co_no; //柜组号
                        req.pd_no = order.Product_No;//产品
                        req.exch_group_no = order.Exch_group_No;//交易单元
                        req.asset_acco_no = order.AssetAccoNo;//资产账户

                        req.comm_batch_no = temBatchNo;
                        req.exch_no = order.Exchange_no;//市场编号 
                        req.combo_code = baspo == null ? "" : baspo.ComboCode;
                        req.stock_code = order.StockCode; // 证券代码
                        req.comm_dir = order.OrderDir; //订单方向,买入/卖出
                        req.comm_qty = order.Qty; //指令数量
                        req.comm_limit_price = Math.Round(order.Price, order.Precision);//订单价格
                        req.comm_executor = IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0;//指令执行人

                        req.comm_amt = order.Amt;// 指令金额
                        req.comm_begin_date = 0;//指令开始日期
                        req.comm_begin_time = 0;// 指令开始时间
                        req.comm_end_date = WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd"));// 指令截至日期
                        req.comm_end_time = int.Parse(CommandEndDate.ToString("HHmmss")); //指令截至时间 10:00:00,有效时间默认 16:00:00

                        // A blank remark is sent as an empty string; otherwise the user name and
                        // today's yyyyMMdd date are put in front, and a semicolon and a newline
                        // are added after it.
                        string remarkInfotemp = string.IsNullOrWhiteSpace(this.RemarkInfo) ? "" : WELVAVEX.Client.Commom.ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + this.RemarkInfo + ";" + Environment.NewLine;
                        req.remark_info = remarkInfotemp;

                        req.comm_remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSON(this.AccountViewModel.AccountGroupInfo.AccountGroupName, this.AccountViewModel.Account?.ToAccouString(), order.ProductNAV, order.PositionQty,0, order.Availableamt, order.OrderDir == 1 ? "买入" : (order.OrderDir == 2 ? "卖出" : "混合") , order.QtyTypeName ?? "绝对数量", order.QtyTypeValue ?? order.Qty.ToString(), order.QtyTypeUnit ?? "股", order.AllotType, req.comm_limit_price, order.Last_price, 0, order.OtherStr, order.BasketName);
                        sendCommInfoList.Add(req);
                        try
                        {
                            var infoTemp = String.Format(req.comm_oper_way + "调仓买入普通指令，账户：{0}，净值:{1},持仓数量{2},数量参数：{3} ,订单数量{4},最新价{5},订单价格{6},证券代码：{7},订单方向：{8},指令执行人：{9},指令金额：{10}",
                                order.Product_No + "_" + order.Exch_group_No + "_" + order.AssetAccoNo, 0, 0, order.Qty, order.Qty, order.Last_price, req.comm_limit_price, order.StockCode
                                , order.OrderDir, req.comm_executor, req.comm_amt);
                            LogHelper.Logger.Debug(infoTemp);
                        }
                        catch { }
                        
                        // Same key fields as the sell rows, so DoCommand can find each buy
                        // request's row.
                        riskList.Add(new RiskCalcModel() { Product_No = order.Product_No, Exchange_no = order.Exchange_no, AssetAccoNo = order.AssetAccoNo, StockCode = order.StockCode, StockName = order.StockName, Exch_group_No = order.Exch_group_No, StockType = order.StockType, CurrencyType = "CNY", Direction = order.OrderDir, OrderQty = (double)order.Qty, OrderAmt = req.comm_amt, LimitPrice = Math.Round(order.Price, order.Precision), Comm_Actual_Limit_Price = order.Price, Comm_Executor = IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0 });
                    }
                }

                // The user confirms after all requests are built. A refusal leaves
                // sendCommInfoList filled, but nothing reads it until the next run rebuilds it.
                bool? tem = this.Confirm("请确认下达此批指令", "指令二次确认", CreateMessageBoxEventArg.DefaultButtonFocus.CANCEL);
                if (tem == null || tem == false)
                {
                    return;
                }

                // The risk calculation runs only when something was built, and DoCommand is passed
                // in to send the requests once the risk results are in.
                if (sendCommInfoList != null && sendCommInfoList.Count > 0)
                {
                    var tempBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.CommandBizBatchNo);
                    LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "调仓普通风控计算：" + riskList.Count + ":" + tempBatchNo);
                    RiskModel.CalcRiskBeforeOrder(ref riskList, tempBatchNo, DoCommand, 1, null);
                }
            }
        }

        /// <summary>
        /// Counters for DoCommand: totalCount is the number of requests, and each request ends as
        /// exactly one success or one failure.
        /// </summary>
        private int totalCount = 0;

        private int successCount = 0;

        private int failedCount = 0;

        /// <summary>
        /// Builders for the semicolon-separated parallel fields of a packed request; position i
        /// appears at slot i of each one. DoSwitchCommand resets them per account and after each
        /// full chunk.
        /// </summary>
        private StringBuilder exch_no_str;

        private StringBuilder stock_code_str;

        private StringBuilder comm_dir_str;

        private StringBuilder limit_price_str;

        private StringBuilder comm_qty_str;

        private StringBuilder comm_amt_str;

        /// <summary>
        /// Counters for the packed requests of DoSwitchCommand. The total grows as each request is
        /// sent and the callbacks update the other two, which CommandSendOver compares against the
        /// total.
        /// </summary>
        private int SwitchTotalCount;

        private int SwitchSuccessCount;

        private int SwitchFailedCount;

        /// <summary>
        /// Sends each prepared request whose risk row passed and counts the rest as failures. It
        /// then waits until every request is settled and reports the result once.
        /// </summary>
        private void DoCommand(List<RiskCalcModel> sendList)
        {
            if (this.sendCommInfoList == null || this.sendCommInfoList.Count == 0)
            {
                return;
            }

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            // The total includes requests that are never sent, because the else branch below
            // counts those as failures, so the wait can still finish.
            this.totalCount = sendCommInfoList.Count;
            this.successCount = 0;
            this.failedCount = 0;
            // A ConcurrentQueue lets the response callbacks add feedback entries without a
            // separate lock.
            var errmsg = new ConcurrentQueue<StockCommandInfoRsp>();
            foreach (var item in this.sendCommInfoList)
            {
                // Matches a risk row by product, asset account, trading unit, market, stock and
                // direction, so each order is decided by its own risk row.
                var m = riskList.FirstOrDefault(p => p.AssetAccoNo == item.asset_acco_no && p.Exch_group_No == item.exch_group_no && p.Product_No == item.pd_no && p.Exchange_no == item.exch_no && p.StockCode == item.stock_code && p.Direction == item.comm_dir);
                // Only a request whose risk row passed is sent. A request with no matching row is
                // counted as failed but adds no feedback entry, while a request that failed risk
                // adds one carrying its risk message.
                if (m != null && m.bRiskStatus)
                {
                    // The request travels with the call, so the callback can take it back from
                    // result.OrigAttachObj to build the feedback row.
                    item.OrigAttachObj = item;
                    CommServiceHelper.Ins[Channel.Default].AsyncExecute<ResponsetdsecuL_3_70>(item, result =>
                    {
                        if (result.IsSuccess)
                        {
                            this.successCount++;
                        }
                        else
                        {
                            this.failedCount++;
                            var req = (RequesttdsecuL_3_70)result.OrigAttachObj;
                            StockCommandInfoRsp s = new StockCommandInfoRsp(req);
                            s.OrderMsg = result.ErrorInfo;
                            errmsg.Enqueue(s);
                            try
                            {
                                // The error log reads NAV and order-available quantity from the
                                // current account view, not from the request.
                                var infoTemp = String.Format(req.comm_oper_way + "调仓买入普通指令执行错误，账户：{0}，净值:{1},持仓数量{2},数量参数：{3} ,订单数量{4},订单价格{5},市场编号：{6},证券代码：{7},订单方向：{8},指令执行人：{9},指令金额：{10},错误信息：{11}",
                                req.pd_no + "_" + req.asset_acco_no + "_" + req.exch_group_no, this.AccountViewModel.Account?.AccountInfo.NAV, this.AccountViewModel.Account?.StockPositionInfo == null ? 0 : this.AccountViewModel.Account.StockPositionInfo.OrderAvailableQty, req.comm_qty, req.comm_qty, req.comm_limit_price, req.exch_no, req.stock_code
                                , req.comm_dir, req.comm_executor, req.comm_amt, result.ErrorInfo);
                                LogHelper.Logger.Debug(infoTemp);
                            }
                            catch { }
                            
                        }
                    }, 10000);
                }
                else
                {
                    this.failedCount++;

                    if (m != null)
                    {
                        var orderResult = new StockCommandInfoRsp(item);
                        orderResult.OrderMsg = m.RiskDetailMsg;
                        errmsg.Enqueue(orderResult);
                    }
                }
            }

            // Pumps Windows Forms messages until successes plus failures reach totalCount, which
            // requires every sent request to end in a callback.
            while (this.totalCount != (this.successCount + this.failedCount))
            {
                System.Windows.Forms.Application.DoEvents();
            }
            // The feedback is queued on the dispatcher: any failure entries open a dialog listing
            // them with both counts, and otherwise a success alert shows the counts.
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (errmsg != null && errmsg.Count > 0)
                {
                    NewStockOrderHintViewModel hintView = new NewStockOrderHintViewModel(false);
                    hintView.TitilText = "篮子指令发送反馈";
                    hintView.ShowCommandInfoRsps(errmsg.ToList(), successCount, failedCount, hintView);
                    ShowDialog<CommandHintView>(hintView);
                    hintView = null;
                }
                else
                {
                    this.Alert("篮子指令发送成功!\n" + "成功:" + successCount + "条；失败:" + failedCount + "条！");
                    LogHelper.Logger.Debug("调仓下达 " + _clientType.ToString() + "篮子指令发送成功!\n" + "成功:" + successCount + "条；失败:" + failedCount + "条！");
                }

                // Clearing the lists raises the usual position-change handling, which recomputes
                // the totals from the now empty lists.
                if (IsAfterClear)
                {
                    this.AccountViewModel.BuyPositions.Clear();
                    this.AccountViewModel.SellPositions.Clear();
                }
            }), "DoCommand");

            // Published regardless of how many requests succeeded, telling listeners for this
            // client type that the accounts have been sent.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<AccountClearEventArg>>().Publish(new AccountClearEventArg() { ClientType = (int)_clientType });
        }

        /// <summary>
        /// 调仓指令
        /// </summary>
        private void DoSwitchCommand(RiskModel hintView)
        {
            // Shows the risk results. Only an accepted dialog goes on, and a single failed risk
            // row stops the whole batch, so nothing is sent until every row passes.
            if (this.ShowDialog<MultiRiskCalcView>(hintView) == true)
            {
                int failedCountRisk = hintView.StockOrderHints.Count(p => !p.bRiskStatus);
                if (failedCountRisk > 0)
                {
                    this.AlertError("风险试算存在失败指令，请剔除失败重试!", 13);
                    MessageLogCenter.Instance.AddErrorMessage("风险试算存在失败指令，请剔除失败重试");
                    return;
                }

                //调仓下达表
                SwitchTotalCount = 0;
                // The counters and error text are reset before any request is sent, so
                // CommandSendOver only sees this run's results.
                SwitchSuccessCount = 0;
                SwitchFailedCount = 0;
                ErrorstrMsg = "";
                var comboinfodata = WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().GetComboInfoData(_clientType);
                foreach (var accountInfo in this.AccountViewModel.SelectedAccounts)
                {
                    // This account's buy total. comm_frozen_amt takes the smaller of this value
                    // and BanlanceValue, for example min(500000, 300000) = 300000.
                    double temBalance = this.AccountViewModel.BuyPositions.Where(o => o.Product_No == accountInfo.PdNo && o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo).Sum(p => p.Amt_RMB);
                    #region 卖出初始化参数
                    // Every request for this account shares one batch number, taken from the
                    // operator's maximum; it stays 0 when no operator is available.
                    int commandBatchNo = 0;
                    Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
                    if (opInfo != null)
                    {
                        commandBatchNo = opInfo.GetMaxCommandBatchNo();
                    }

                    int PriceKind = 0;
                    int CtrlType = 0;
                    string comm_remark = " ";
                    int BeginDate = 0;
                    int EndDate = WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd"));
                    int BeginTime = 0;
                    int EndTime = int.Parse(CommandEndDate.ToString("HHmmss"));
                    ulong baseket = 0;
                    ulong external_no = 0;
                    string comm_oper_way = "24";
                    Operator curOperator = OperatorManager.Instance.GetOperatorInfo();

                    // Reset per account, so no packed request mixes positions of two accounts.
                    this.exch_no_str = new StringBuilder("");
                    this.stock_code_str = new StringBuilder("");
                    this.comm_dir_str = new StringBuilder("");
                    this.limit_price_str = new StringBuilder("");
                    this.comm_qty_str = new StringBuilder("");
                    this.comm_amt_str = new StringBuilder("");
                    // Each value is appended with its own trailing semicolon; for example, sells
                    // on markets 1 and 2 give "1;2;" in exch_no_str, and the other builders hold
                    // the matching entries in the same order.
                    string str_temp = "{0};";
                    int temdata = 0;
                    #endregion
                    // Sells are appended before buys, and both share the temdata counter, so a
                    // single chunk can hold both directions.
                    foreach (var order in this.AccountViewModel.SellPositions.Where(o => o.Product_No == accountInfo.PdNo && o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo))
                    {
                        exch_no_str.AppendFormat(str_temp, order.Exchange_no);
                        stock_code_str.AppendFormat(str_temp, order.StockCode);
                        comm_dir_str.AppendFormat(str_temp, order.OrderDir.ToString());
                        limit_price_str.AppendFormat(str_temp, Math.Round(order.Price, order.Precision));
                        comm_qty_str.AppendFormat(str_temp, order.Qty);
                        comm_amt_str.AppendFormat(str_temp, order.Amt);
                        temdata++;
                        // Every 100 entries the chunk is sent and the builders are reset. For
                        // example, 230 positions give two chunks of 100 and a final request of 30;
                        // exactly 200 give two chunks and no final request, because the builders
                        // are then empty.
                        if (temdata >= 100)
                        {
                            temdata = 0;
                            SwitchTotalCount++;
                            try
                            {
                                string strTems = String.Format(comm_oper_way + "调仓卖出指令，账户：{0},订单数量{1},订单价格{2},订单金额{3},订单冻结金额{4},市场编号：{5},证券代码：{6},订单方向：{7},价格方式：{8},控制方式：{9},指令执行人：{10},组合代码：{11},篮子序号：{12}",
                                accountInfo.PdNo + "_" + accountInfo.AssetAccoNo + "_" + accountInfo.ExchGroupNo, comm_qty_str.ToString(), limit_price_str.ToString(), comm_amt_str.ToString(), temBalance >= this.BanlanceValue ? BanlanceValue : temBalance
                                , exch_no_str.ToString(), stock_code_str.ToString(), comm_dir_str.ToString(), PriceKind, CtrlType, IsOperatorVisiable == Visibility.Visible ? (this.OperatorInfo == null ? 0 : this.OperatorInfo.OperatorNo) : 0, comboinfodata != null ? comboinfodata.ComboCode : " ", baseket);
                                LogHelper.Logger.Debug(strTems);
                            }
                            catch { }
                            
                            RequesttdsecuL_3_8 req = new RequesttdsecuL_3_8(curOperator.CommonDTO)
                            {
                                co_no = curOperator.CommonDTO.opor_co_no, //柜组号
                                exch_group_no = accountInfo.ExchGroupNo,//交易单元
                                asset_acco_no = accountInfo.AssetAccoNo,//资产账户
                                exch_no_str = this.exch_no_str.ToString(), // 市场编号串
                                stock_code_str = this.stock_code_str.ToString(), // 证券代码串
                                comm_batch_no = commandBatchNo, //批次号
                                comm_executor = IsOperatorVisiable == Visibility.Visible ? (this.OperatorInfo == null ? 0 : this.OperatorInfo.OperatorNo) : 0,//指令执行人
                                combo_code = comboinfodata != null ? comboinfodata.ComboCode : " ", // 组合代码
                                comm_dir_str = this.comm_dir_str.ToString(), // 买卖方向串
                                price_kind = PriceKind,//价格方式
                                ctrl_type = CtrlType,//控制方式 - -指令金额
                                limit_price_str = this.limit_price_str.ToString(), // 订单价格
                                comm_qty_str = this.comm_qty_str.ToString(), // 订单数量 -
                                comm_amt_str = this.comm_amt_str.ToString(), // 订单金额
                                comm_remark = comm_remark,//指令备注
                                comm_begin_date = BeginDate,//指令开始日期
                                comm_end_date = EndDate,//指令截至日期
                                comm_begin_time = BeginTime,// 指令开始时间 - 可传空
                                comm_end_time = EndTime, // 指令截至时间
                                basket_id = baseket,//篮子编号
                                external_no = external_no,//外部编号
                                comm_oper_way = comm_oper_way,
                                comm_frozen_amt = temBalance >= this.BanlanceValue ? BanlanceValue : temBalance,
                                remark_info = this.RemarkInfo
                            };
                            // A chunk's remark JSON is built from the position that completed it,
                            // and that position's last price is passed for both price arguments.
                            req.comm_remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSON(this.AccountViewModel.AccountGroupInfo?.AccountGroupName, this.AccountViewModel.Account?.ToAccouString(), order.ProductNAV, order.PositionQty,0, order.Availableamt, (order.QtyTypeName ?? "").Contains("目标") ? "目标" : order.OrderDir.ToString(), order.QtyTypeName, order.QtyTypeValue, order.QtyTypeUnit, order.AllotType, order.Last_price, order.Last_price, 0, order.OtherStr, order.BasketName);

                            this.exch_no_str = new StringBuilder("");
                            this.stock_code_str = new StringBuilder("");
                            this.comm_dir_str = new StringBuilder("");
                            this.limit_price_str = new StringBuilder("");
                            this.comm_qty_str = new StringBuilder("");
                            this.comm_amt_str = new StringBuilder("");
                            // Each callback counts its result and then calls CommandSendOver,
                            // which decides whether the run is finished and which alert to show.
                            CommServiceHelper.Ins[Channel.Default].AsyncExecute<ResponsetdsecuL_3_8>(req, result =>
                            {
                                if (result.IsSuccess)
                                {
                                    this.SwitchSuccessCount++;
                                }
                                else
                                {
                                    this.SwitchFailedCount++;//失败次数
                                    ErrorstrMsg += result.ErrorInfo + "\n";

                                    try
                                    {
                                        string strTem = String.Format(comm_oper_way + "调仓卖出指令失败，账户：{0},订单数量{1},订单价格{2},订单金额{3},订单冻结金额{4},市场编号：{5},证券代码：{6},订单方向：{7},价格方式：{8},控制方式：{9},指令执行人：{10},组合代码：{11},篮子序号：{12},错误信息{13}",
                                        req.asset_acco_no + "_" + req.exch_group_no, req.comm_qty_str, req.limit_price_str, req.comm_amt_str, req.comm_frozen_amt
                                        , req.exch_no_str, req.stock_code_str, req.comm_dir_str, req.price_kind, req.ctrl_type, req.comm_executor, req.combo_code, req.basket_id, result.ErrorInfo);
                                        LogHelper.Logger.Debug(strTem);
                                    }
                                    catch { }
                                }
                                this.CommandSendOver();
                            }, 10000);
                            // Blocks the calling thread for one second after each full chunk is
                            // handed off, before the next position is appended.
                            System.Threading.Thread.Sleep(1000);
                        }
                    }

                    // Buys keep filling the same builders and counter left by the sells, so a
                    // chunk that holds sells can be completed by buys.
                    foreach (var order in this.AccountViewModel.BuyPositions.Where(o => o.Product_No == accountInfo.PdNo && o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo))
                    {
                        exch_no_str.AppendFormat(str_temp, order.Exchange_no);
                        stock_code_str.AppendFormat(str_temp, order.StockCode);
                        comm_dir_str.AppendFormat(str_temp, order.OrderDir.ToString());
                        limit_price_str.AppendFormat(str_temp, Math.Round(order.Price, order.Precision));
                        comm_qty_str.AppendFormat(str_temp, order.Qty);
                        comm_amt_str.AppendFormat(str_temp, order.Amt);
                        temdata++;
                        if (temdata >= 100)
                        {
                            temdata = 0;
                            //指令总数
                            SwitchTotalCount++;
                            try
                            {
                                string strTems = String.Format(comm_oper_way + "调仓卖出指令，账户：{0},订单数量{1},订单价格{2},订单金额{3},订单冻结金额{4},市场编号：{5},证券代码：{6},订单方向：{7},价格方式：{8},控制方式：{9},指令执行人：{10},组合代码：{11},篮子序号：{12}",
                                order.Product_No + "_" + order.AssetAccoNo + "_" + order.Exch_group_No, comm_qty_str.ToString(), limit_price_str.ToString(), comm_amt_str.ToString(), temBalance >= this.BanlanceValue ? BanlanceValue : temBalance
                                , exch_no_str.ToString(), stock_code_str.ToString(), comm_dir_str.ToString(), PriceKind, CtrlType, IsOperatorVisiable == Visibility.Visible ? (this.OperatorInfo == null ? 0 : this.OperatorInfo.OperatorNo) : 0, comboinfodata != null ? comboinfodata.ComboCode : " ", baseket);
                                LogHelper.Logger.Debug(strTems);
                            }
                            catch { }
                            
                            RequesttdsecuL_3_8 order1 = new RequesttdsecuL_3_8(curOperator.CommonDTO)
                            {
                                co_no = curOperator.CommonDTO.opor_co_no, //柜组号
                                exch_group_no = accountInfo.ExchGroupNo,//交易单元
                                asset_acco_no = accountInfo.AssetAccoNo,//资产账户
                                exch_no_str = this.exch_no_str.ToString(), // 市场编号串
                                stock_code_str = this.stock_code_str.ToString(), // 证券代码串
                                comm_batch_no = commandBatchNo, //批次号
                                comm_executor = IsOperatorVisiable == Visibility.Visible ? (this.OperatorInfo == null ? 0 : this.OperatorInfo.OperatorNo) : 0,//指令执行人
                                combo_code = comboinfodata != null ? comboinfodata.ComboCode : " ", // 组合代码
                                comm_dir_str = this.comm_dir_str.ToString(), // 买卖方向串
                                price_kind = PriceKind,//价格方式
                                ctrl_type = CtrlType,//控制方式 - -指令金额
                                limit_price_str = this.limit_price_str.ToString(), // 订单价格
                                comm_qty_str = this.comm_qty_str.ToString(), // 订单数量 -
                                comm_amt_str = this.comm_amt_str.ToString(), // 订单金额
                                comm_remark = comm_remark,//指令备注
                                comm_begin_date = BeginDate,//指令开始日期
                                comm_end_date = EndDate,//指令截至日期
                                comm_begin_time = BeginTime,// 指令开始时间 - 可传空
                                comm_end_time = EndTime, // 指令截至时间
                                basket_id = baseket,//篮子编号
                                external_no = external_no,//外部编号
                                comm_oper_way = comm_oper_way,
                                comm_frozen_amt = temBalance >= this.BanlanceValue ? BanlanceValue : temBalance,
                                remark_info = this.RemarkInfo
                            };
                            // As with sell chunks, the remark JSON comes from the buy position
                            // that completed the chunk.
                            order1.comm_remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSON(this.AccountViewModel.AccountGroupInfo?.AccountGroupName, this.AccountViewModel.Account?.ToAccouString(), order.ProductNAV, order.PositionQty,0, order.Availableamt, (order.QtyTypeName ?? "").Contains("目标") ? "目标" : order.OrderDir.ToString(), order.QtyTypeName, order.QtyTypeValue, order.QtyTypeUnit, order.AllotType, order.Last_price, order.Last_price, 0, order.OtherStr, order.BasketName);

                            this.exch_no_str = new StringBuilder("");
                            this.stock_code_str = new StringBuilder("");
                            this.comm_dir_str = new StringBuilder("");
                            this.limit_price_str = new StringBuilder("");
                            this.comm_qty_str = new StringBuilder("");
                            this.comm_amt_str = new StringBuilder("");
                            // The buy-chunk callback counts the same way as the sell one and also
                            // calls CommandSendOver.
                            CommServiceHelper.Ins[Channel.Default].AsyncExecute<ResponsetdsecuL_3_8>(order1, result =>
                            {
                                if (result.IsSuccess)
                                {
                                    this.SwitchSuccessCount++;
                                }
                                else
                                {
                                    this.SwitchFailedCount++;//失败次数
                                    ErrorstrMsg += result.ErrorInfo + "\n";

                                    try
                                    {
                                        string stri = String.Format(comm_oper_way + "调仓卖出指令失败，账户：{0},订单数量{1},订单价格{2},订单金额{3},订单冻结金额{4},市场编号：{5},证券代码：{6},订单方向：{7},价格方式：{8},控制方式：{9},指令执行人：{10},组合代码：{11},篮子序号：{12},错误信息{13}",
                                        order1.asset_acco_no + "_" + order1.exch_group_no, order1.comm_qty_str, order1.limit_price_str, order1.comm_amt_str, order1.comm_frozen_amt
                                        , order1.exch_no_str, order1.stock_code_str, order1.comm_dir_str, order1.price_kind, order1.ctrl_type, order1.comm_executor, order1.combo_code, order1.basket_id, result.ErrorInfo);
                                        LogHelper.Logger.Debug(stri);
                                    }
                                    catch { }
                                }
                                this.CommandSendOver();
                            }, 10000);
                            System.Threading.Thread.Sleep(1000);
                        }
                    }

                    // Whatever is left after the full chunks is sent as one final request. When
                    // nothing is left, the account adds no further request.
                    if (!String.IsNullOrWhiteSpace(exch_no_str.ToString()))
                    {
                        //指令总数
                        SwitchTotalCount++;
                        // The final request uses the prefixed remark (user name, date, text,
                        // semicolon, newline), while the full chunks above send the raw
                        // RemarkInfo.
                        string remarkInfo = string.IsNullOrWhiteSpace(this.RemarkInfo) ? "" : WELVAVEX.Client.Commom.ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + this.RemarkInfo + ";" + Environment.NewLine;
                        RequesttdsecuL_3_8 order = new RequesttdsecuL_3_8(curOperator.CommonDTO)
                        {
                            co_no = curOperator.CommonDTO.opor_co_no, //柜组号
                            exch_group_no = accountInfo.ExchGroupNo,//交易单元
                            asset_acco_no = accountInfo.AssetAccoNo,//资产账户
                            exch_no_str = this.exch_no_str.ToString(), // 市场编号串
                            stock_code_str = this.stock_code_str.ToString(), // 证券代码串
                            comm_batch_no = commandBatchNo, //批次号
                            comm_executor = IsOperatorVisiable == Visibility.Visible ? (this.OperatorInfo == null ? 0 : this.OperatorInfo.OperatorNo) : 0,//指令执行人
                            combo_code = comboinfodata != null ? comboinfodata.ComboCode : " ", // 组合代码
                            comm_dir_str = this.comm_dir_str.ToString(), // 买卖方向串
                            price_kind = PriceKind,//价格方式
                            ctrl_type = CtrlType,//控制方式 - -指令金额
                            limit_price_str = this.limit_price_str.ToString(), // 订单价格
                            comm_qty_str = this.comm_qty_str.ToString(), // 订单数量 -
                            comm_amt_str = this.comm_amt_str.ToString(), // 订单金额
                            comm_remark = comm_remark,//指令备注
                            comm_begin_date = BeginDate,//指令开始日期
                            comm_end_date = EndDate,//指令截至日期
                            comm_begin_time = BeginTime,// 指令开始时间 - 可传空
                            comm_end_time = EndTime, // 指令截至时间
                            basket_id = baseket,//篮子编号
                            external_no = external_no,//外部编号
                            comm_oper_way = comm_oper_way,
                            comm_frozen_amt = temBalance >= this.BanlanceValue ? BanlanceValue : temBalance,
                            comm_remark_info = isbuy == null ? WELVAVEX.Client.Commom.Helper.JSONHelper.CommandAccountGroupParamToJSON(this.AccountViewModel.AccountGroupInfo?.AccountGroupName) ?? "" : (isbuy == true ? "buy" : "sell"),
                            remark_info = remarkInfo
                        };

                        // These filters reuse the account's keys, so the summary below describes
                        // only the positions of this account.
                        var selllistFit = this.AccountViewModel.SellPositions.Where(o => o.Product_No == accountInfo.PdNo && o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo);
                        var buylistFit = this.AccountViewModel.BuyPositions.Where(o => o.Product_No == accountInfo.PdNo && o.AssetAccoNo == accountInfo.AssetAccoNo && o.Exch_group_No == accountInfo.ExchGroupNo);

                        List<string> typenotes = selllistFit.Select(o => o.QtyTypeName).Union(buylistFit.Select(o => o.QtyTypeName)).Distinct().ToList();
                        List<string> qtyTypeValues = selllistFit.Select(o => o.QtyTypeValue).Union(buylistFit.Select(o => o.QtyTypeValue)).Distinct().ToList();
                        List<string> qtyTypeUnits = selllistFit.Select(o => o.QtyTypeUnit).Union(buylistFit.Select(o => o.QtyTypeUnit)).Distinct().ToList();
                        // If the account's positions disagree on quantity-type name, value or
                        // unit, the remark is just "/"; otherwise a JSON summary is built below.
                        if (typenotes.Count != 1 || qtyTypeValues.Count != 1 || qtyTypeUnits.Count != 1)
                        {
                            order.comm_remark_info = "/";
                        }
                        else
                        {
                            // Each attribute is passed only when every position agrees on it, and
                            // otherwise becomes 0 or null. For example, NAVs of 1.2 and 1.3 give
                            // 0.
                            List<double> productNAVs = selllistFit.Select(o => o.ProductNAV).Union(buylistFit.Select(o => o.ProductNAV)).Distinct().ToList();
                            List<double> positionQtys = selllistFit.Select(o => o.PositionQty).Union(buylistFit.Select(o => o.PositionQty)).Distinct().ToList();
                            List<double> availableamts = selllistFit.Select(o => o.Availableamt).Union(buylistFit.Select(o => o.Availableamt)).Distinct().ToList();
                            List<string> allotTypes = selllistFit.Select(o => o.AllotType).Union(buylistFit.Select(o => o.AllotType)).Distinct().ToList();
                            List<string> basketNames = selllistFit.Select(o => o.BasketName).Union(buylistFit.Select(o => o.BasketName)).Distinct().ToList();
                            List<int> dirs = selllistFit.Select(o => o.OrderDir).Union(buylistFit.Select(o => o.OrderDir)).Distinct().ToList();
                            // The type is 目标 when the quantity-type name contains it; otherwise it
                            // is the single shared direction as text, or empty when both
                            // directions are present.
                            var type = (typenotes.FirstOrDefault() ?? "").Contains("目标") ? "目标" : (dirs.Count == 1 ? dirs.First().ToString() : string.Empty);
                            string otherstr = string.Empty;
                            var otherList = selllistFit.Select(o => o.OtherStr).Union(buylistFit.Select(o => o.OtherStr)).Distinct().ToList();
                            // When any position carries the liquidate-non-basket text, that text
                            // is kept even if the positions disagree; otherwise only a value
                            // shared by all positions is kept, and null is used when they differ.
                            if (otherList.Where(o => o != null).Any(o => o.Contains("清仓非本篮子的股票持仓")))
                            {
                                otherstr = otherList.Count == 1 ? otherList.First() : "清仓非本篮子的股票持仓";
                            }
                            else
                            {
                                otherstr = otherList.Count == 1 ? otherList.First() : null;
                            }

                            order.comm_remark_info = WELVAVEX.Client.Commom.Helper.JSONHelper.CommandParamToJSON(this.AccountViewModel.AccountGroupInfo?.AccountGroupName, this.AccountViewModel.Account?.ToAccouString(), productNAVs.Count == 1 ? productNAVs.First() : 0, positionQtys.Count == 1 ? positionQtys.First() : 0, 0, availableamts.Count == 1 ? availableamts.First() : 0, type, typenotes.FirstOrDefault(), qtyTypeValues.FirstOrDefault(), qtyTypeUnits.FirstOrDefault(), allotTypes.Count == 1 ? allotTypes.First() : null, 0, 0, 0, otherstr, basketNames.Count == 1 ? basketNames.FirstOrDefault() : null);
                        }
                        try
                        {
                            string strTems = String.Format(comm_oper_way + "调仓卖出指令，账户：{0},指令数量{1},指令限价{2},指令金额{3},指令冻结金额{4},市场编号：{5},证券代码：{6},订单方向：{7},价格方式：{8},控制方式：{9},指令执行人：{10},组合代码：{11},篮子序号：{12}",
                                order.asset_acco_no + "_" + order.exch_group_no, order.comm_qty_str, order.limit_price_str, order.comm_amt_str, order.comm_frozen_amt, order.exch_no_str, order.stock_code_str, order.comm_dir_str, order.price_kind, order.ctrl_type, order.comm_executor, order.combo_code, order.basket_id);
                            LogHelper.Logger.Debug(strTems);
                        }
                        catch { }
                        
                        // The final request's callback updates the same counters and error text as
                        // the chunk callbacks and ends in CommandSendOver.
                        CommServiceHelper.Ins[Channel.Default].AsyncExecute<ResponsetdsecuL_3_8>(order, result =>
                        {
                            if (result.IsSuccess)
                            {
                                this.SwitchSuccessCount++;
                            }
                            else
                            {
                                this.SwitchFailedCount++;//失败次数
                                ErrorstrMsg += result.ErrorInfo + "\n";

                                try
                                {
                                    string strTem = String.Format(comm_oper_way + "调仓卖出指令失败，账户：{0},订单数量{1},订单价格{2},订单金额{3},订单冻结金额{4},市场编号：{5},证券代码：{6},订单方向：{7},价格方式：{8},控制方式：{9},指令执行人：{10},组合代码：{11},篮子序号：{12},错误信息{13}",
                                    order.asset_acco_no + "_" + order.exch_group_no, order.comm_qty_str, order.limit_price_str, order.comm_amt_str, order.comm_frozen_amt
                                    , order.exch_no_str, order.stock_code_str, order.comm_dir_str, order.price_kind, order.ctrl_type, order.comm_executor, order.combo_code, order.basket_id, result.ErrorInfo);
                                    LogHelper.Logger.Debug(strTem);
                                }
                                catch { }
                            }
                            this.CommandSendOver();
                        }, 10000);
                    }
                }

                // Shows the errors gathered by callbacks that have already returned by this point;
                // CommandSendOver reports the ones that arrive later.
                if (!string.IsNullOrWhiteSpace(ErrorstrMsg))
                {
                    this.AlertError(ErrorstrMsg, 13);
                }

                // The lists are cleared after every request has been handed off, without waiting
                // for the responses.
                if (IsAfterClear)
                {
                    this.AccountViewModel.BuyPositions.Clear();
                    this.AccountViewModel.SellPositions.Clear();
                }
            }
        }

        /// <summary>
        /// Runs after each response and sorts the run by its counters: all failed, all settled with
        /// some failures (partial), or all settled with none. For example, a total of 3 with 1
        /// failure and 2 successes gives the partial message. Each alert is queued on the
        /// dispatcher.
        /// </summary>
        private void CommandSendOver()
        {
            if (SwitchFailedCount == SwitchTotalCount)
            {
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // isbuy only picks the wording: basket buy, basket sell, or rebalancing when
                    // it is null.
                    if (isbuy == true)
                    {
                        this.AlertError("篮子买入指令发送失败!\n" + ErrorstrMsg, 13);
                    }
                    else if (isbuy == false)
                    {
                        this.AlertError("篮子卖出指令发送失败!\n" + ErrorstrMsg, 13);
                    }
                    else
                    {
                        this.AlertError("调仓指令发送失败!\n" + ErrorstrMsg, 13);
                    }
                }), "CommandSendOver");
            }
            else if ((SwitchFailedCount + SwitchSuccessCount) == SwitchTotalCount && SwitchFailedCount > 0)
            {
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (isbuy == true)
                    {
                        this.AlertError("篮子买入指令部分发送成功!\n" + ErrorstrMsg, 13);
                    }
                    else if (isbuy == false)
                    {
                        this.AlertError("篮子卖出指令部分发送成功!\n" + ErrorstrMsg, 13);
                    }
                    else
                    {
                        this.AlertError("调仓指令部分发送成功!\n" + ErrorstrMsg, 13);
                    }
                }), "CommandSendOver");
            }
            else
            {
                // Until successes plus failures reach the total, this branch shows nothing, so
                // only the last response produces the success alert.
                if ((SwitchFailedCount + SwitchSuccessCount) == SwitchTotalCount)
                {
                    base.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (isbuy == true)
                        {
                            this.Alert("篮子买入指令发送成功!\n");
                        }
                        else if (isbuy == false)
                        {
                            this.Alert("篮子卖出指令发送成功!\n");
                        }
                        else
                        {
                            this.Alert("调仓指令发送成功!\n");
                        }
                    }), "CommandSendOver");
                }

                // A second alert shows any collected error text alongside the success message once
                // all requests are settled.
                if ((SwitchFailedCount + SwitchSuccessCount) == SwitchTotalCount && !string.IsNullOrWhiteSpace(ErrorstrMsg))
                {
                    base.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.AlertError(ErrorstrMsg, 13);
                    }), "CommandSendOver");
                }
            }
        }

        public override void UnInit()
        {
            base.UnInit();
            // Detaches the handler that Init attached, so later position changes no longer reach
            // this instance.
            this.AccountViewModel.PositionsChangedAction -= this.PositionsChanged;
        }
    }
}

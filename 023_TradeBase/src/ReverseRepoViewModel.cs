/*
 * Runs a reverse-repo order screen that spreads one order over many selected accounts. It loads
 * the accounts of the chosen account group and works out each account's amount from a quantity
 * rule. It then checks funds and fees and sends one order per account slice. Subscriptions to
 * group, product, account and capital changes keep NAV, funds and running totals current. Price,
 * volume, rule, filter and selection changes all end in DoCalcQty, which counts only accounts that
 * are selected and also visible in the grid. Ordering runs DoOK, sometimes after DoRiskCalc, then
 * a confirm dialog, a pre-order risk check, DoSendOrder and SendOrderInfo, with replies counted in
 * Instance_OnReceviedCallBack.
 */
namespace TradeBase
{
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.Enums;
    using WELVAVEX.Client.Commom.EventArgs;
    using WELVAVEX.Client.Commom.Exceptions;
    using WELVAVEX.Client.Commom.Extensions;
    using WELVAVEX.Client.Commom.Helper;
    using WELVAVEX.Client.Commom.Model;
    using WELVAVEX.Client.Commom.UI;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.Contract.Enums;
    using WELVAVEX.Client.Contract.NewRequest;
    using WELVAVEX.Client.Contract.NewResponse;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.CommunicationCenter;
    using WELVAVEX.Client.DataCenter.Data;
    using WELVAVEX.Client.DataCenter.DC;
    using WELVAVEX.Client.DataCenter.Helper;
    using WELVAVEX.Client.DataCenter.Info;
    using WELVAVEX.Client.DataCenter.Model;
    using WELVAVEX.Client.DataCenter.Threading;
    using WELVAVEX.Client.DataCenter.PubSubAggregator;
    using WELVAVEX.Client.MessageManager;
    using WELVAVEX.Client.SetParamDlg;
    using WELVAVEX.Client.TradingInfo;
    using WELVAVEX.Client.Util;
    using WELVAVEX.Client.Util.Converters;
    using LDsdkDefineEx;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.PubSubEvents;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using DictSubEntryConverter = WELVAVEX.Client.DataCenter.DictSubEntryConverter;

    /// <summary>
    /// 股票逆回购
    /// </summary>
    public class ReverseRepoViewModel : TradeBaseViewModel
    {
        #region 字段
        /// <summary>
        /// This token and the next three are returned by DataChangedHelper.Subscribe in Subscribe
        /// and handed back in UnSubscribe. Each one pairs with one data type: exchange group,
        /// product, account or capital.
        /// </summary>
        private SubscriptionToken ExchGroupToken;

        private SubscriptionToken ProductToken;

        private SubscriptionToken AccountToken;

        private SubscriptionToken CapitToken;
        /// <summary>
        /// Stays false while Init is loading. Until it turns true, ValidateControl and
        /// ValidateControl_SetVolumByCheck skip their checks and DoCalcQty does nothing, so the
        /// setup steps can set code, price and volume without alerts or recalculation.
        /// </summary>
        private bool _inited = false;

        /// <summary>
        /// Filled by DoOK with one entry per account slice and shown in the confirmation dialog. It
        /// is cleared and refilled on every DoOK run and is created in Init, so DoOK needs Init to
        /// have run.
        /// </summary>
        private List<OrderInfoRsp> orderConfirmInfos;
        /// <summary>
        /// Holds the same entries as orderConfirmInfos in shuffled order. DoSendOrder and
        /// SendOrderInfo walk this list, and the reply handler finds entries in it by Str_Temp.
        /// </summary>
        private List<OrderInfoRsp> sendOrderInfos;

        /// <summary>
        /// Rebuilt by DoOK with one risk record per account that yields an order. DoSendOrder looks
        /// up each order's account here and drops orders whose record has bRiskStatus false.
        /// </summary>
        List<RiskCalcModel> riskList = new List<RiskCalcModel>();

        private ObservableCollection<AccountGroupInfoModel> _accountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();

        /// <summary>
        /// Holds the chosen group. GroupID 0 means every eligible stock account rather than a fixed
        /// member list, as handled in GroupSetAccounts.
        /// </summary>
        private AccountGroupInfoModel _accountGroupInfo;

        #region 账户信息

        /// <summary>
        /// Tri-state header check: true when all counted accounts are selected, false when none
        /// are, and null when only some are.
        /// </summary>
        private bool? isAllSelected = true;


        /// <summary>
        /// 账户
        /// </summary>
        private ObservableCollection<AccountExpand> _accounts;

        /// <summary>
        /// 账户过滤
        /// </summary>
        private ObservableCollection<AccountExpand> _accountsFiliter;

        /// <summary>
        /// 配对转债拆分资产按钮
        /// </summary>
        private bool _pdChangeAssetVisibility = false;

        /// <summary>
        /// 选择账户数
        /// </summary>
        private int _sumAccountCount;

        /// <summary>
        /// 总可用资金
        /// </summary>
        private double _totalAvailableAmt;

        /// <summary>
        /// 总数量
        /// </summary>
        private double _sumOrderAmt;

        /// <summary>
        /// 总利息
        /// </summary>
        private double _sumBondInterestAmt;
        #endregion

        #region 数量条件
        /// <summary>
        /// Visible only for the three product-level quantity rules, which are the rules where the
        /// allocation weighting in AllotTypeInfo is used.
        /// </summary>
        private Visibility _allotTypeVisibility = Visibility.Collapsed;

        #endregion

        /// <summary>
        /// Number of groups with pd_account_group_type 1 found by GetUnitGroupInfos. Each of these
        /// groups gets its own detail request.
        /// </summary>
        private int InitAccountSum = 0;

        /// <summary>
        /// Number of successful detail replies so far. When it reaches InitAccountSum, the group
        /// list is sorted and the saved group is selected again.
        /// </summary>
        private int InitAccountCount = 0;
        #endregion

        /// <summary>
        /// The client and config types key every ConfigCenter lookup and the saved settings for
        /// this screen.
        /// </summary>
        public ReverseRepoViewModel()
        {
            _clientType = ClientType.Stock;
            _configType = ConfigType.ReverseRepo;
        }

        #region 绑定字段
        /// <summary>
        /// 交易组合集合
        /// </summary>
        public ObservableCollection<AccountGroupInfoModel> AccountGroupInfos
        {
            get { return _accountGroupInfos; }
            set
            {
                SetProperty(ref _accountGroupInfos, value);
            }
        }

        /// <summary>
        /// 交易组合信息
        /// </summary>
        public AccountGroupInfoModel AccountGroupInfo
        {
            get { return _accountGroupInfo; }
            set
            {
                SetProperty(ref _accountGroupInfo, value);
                // The setter calls GroupSetAccounts for every non-null value, including the one
                // already held. Assigning the same group again, as OnStockCodeChanged does,
                // therefore rebuilds the account list.
                if (value != null)
                {
                    GroupSetAccounts(value);
                }
            }
        }

        /// <summary>
        /// 是否为全选
        /// </summary>
        public bool? IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                SetProperty(ref isAllSelected, value);
            }
        }
        /// <summary>
        /// 账户
        /// </summary>
        public ObservableCollection<AccountExpand> Accounts
        {
            get { return _accounts; }
            set
            {
                SetProperty(ref _accounts, value);
            }
        }

        /// <summary>
        /// 账户
        /// </summary>
        public ObservableCollection<AccountExpand> AccountsFiliter
        {
            get { return _accountsFiliter; }
            set
            {
                SetProperty(ref _accountsFiliter, value);
            }
        }

        /// <summary>
        /// 交易组合账户
        /// </summary>
        public void GroupSetAccounts(AccountGroupInfoModel value)
        {
            #region 取消账户状态变化监控
            // Handlers on the previous rows are detached first, so old rows stop triggering
            // recalculation once the list is replaced.
            if (Accounts != null)
            {
                foreach (var item in Accounts)
                {
                    item.OnSelected -= OnAccountSelected;
                }
            }
            #endregion

            // The all-selected default is read from config again on every group change, so
            // switching groups restores the saved state. AllSelect applies it at the end.
            _localConfig.IsAllSelected = ConfigCenter.Instance.GetConfigBool(this._configType, "IsAllSelected", true);
            this.IsAllSelected = _localConfig.IsAllSelected;

            List<AccountExpand> templist = new List<AccountExpand>();
            IList<AccountData> accounts = AccountDC.Ins.AllStockAccount();
            // The branch tests the stored _accountGroupInfo, which the setter has already updated.
            // GroupID 0 takes every stock account that is open to outside trading and passes the
            // product filter and FilterAccountVaild, in AccountDC order.
            if (_accountGroupInfo.GroupID == 0)
            {
                foreach (var account in accounts)
                {
                    if (account.AssetAccount.ExterComm_flag == (int)Ildm_icenter_ExterComm_flag.支持对外交易 && FilterAccountHelper.filterOrderAccountByPdNo(account.Product.No) && this.FilterAccountVaild(account))
                    {
                        var accountExpnad = new AccountExpand(account);
                        accountExpnad.OnSelected += OnAccountSelected;
                        templist.Add(accountExpnad);
                    }
                }
            }
            else
            {
                // For a fixed group, members follow the detail Index order. Each detail row is
                // matched to a live account on exchange group, product and asset account numbers
                // plus the outside-trading flag, and rows without a match are skipped.
                foreach (var detailUnit in AccountGroupInfo.DetailInfoDatas.OrderBy(p => p.Index))
                {
                    AccountData account = accounts.FirstOrDefault(
                        o => detailUnit.exch_group_no.CompareTo(o.ExchGroup.No) == 0
                        && detailUnit.pd_no.CompareTo(o.Product.No) == 0
                        && detailUnit.asset_acco_no == o.AssetAccount.No
                        && o.AssetAccount.ExterComm_flag == (int)Ildm_icenter_ExterComm_flag.支持对外交易);
                    if (account != null && FilterAccountHelper.filterOrderAccountByPdNo(account.Product.No) && this.FilterAccountVaild(account))
                    {
                        var accountExpnad = new AccountExpand(account, detailUnit);
                        accountExpnad.OnSelected += OnAccountSelected;
                        templist.Add(accountExpnad);
                    }
                }
            }

            // Replacing the lists and the follow-up steps run through Dispatcher.Invoke because
            // they change bound collections. Invoke also means the new rows exist before this
            // method returns.
            Dispatcher.Invoke(() =>
            {
                // Only accounts with AssetAccoType 1 are shown. Accounts and AccountsFiliter start
                // as two separate collections holding the same rows.
                this.Accounts = new ObservableCollection<AccountExpand>(templist.Where(p => p.AccountInfo.AssetAccoType == 1));
                this.AccountsFiliter = new ObservableCollection<AccountExpand>(templist.Where(p => p.AccountInfo.AssetAccoType == 1));
                DoSetAccountIndex();

                // The weighting choice survives the reload. The previous Qty_type is kept, or the
                // configured Allot_Qty_type when none was set (0), and if neither is in
                // AllotTypeInfos the first entry is used.
                int oldtypevalue = AllotTypeInfo == null ? 0 : AllotTypeInfo.Qty_type;
                this.AllotTypeInfo = this.AllotTypeInfos.FirstOrDefault(p => p.Qty_type == ((oldtypevalue == 0) ? _localConfig.Allot_Qty_type : oldtypevalue));
                if (AllotTypeInfo == null)
                {
                    this.AllotTypeInfo = this.AllotTypeInfos.FirstOrDefault();
                }

                this.AllSelect();
            });
        }

        /// <summary>
        /// 账户过滤
        /// </summary>
        /// <param name="accountData"></param>
        /// <returns></returns>
        private bool FilterAccountVaild(AccountData accountData)
        {
            // Returns false as soon as any hold code is found where the code has the
            // business-limit flag "3" on the selected code's exchange, or where the asset account
            // itself has "3". Otherwise the account is accepted.
            foreach (HoldCode code in accountData.AssetAccount.HoldCodeList)
            {
                if ((code.BusiLimitStr.Contains("3") && SelectedContractCode != null && (code.ExchNo == SelectedContractCode.ExchangeNo))
                    || (accountData.AssetAccount.BusiLimitStr.Contains("3")))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 设置账户下单优先级
        /// </summary>
        private void DoSetAccountIndex()
        {
            foreach (var item in Accounts)
            {
                // Each row's priority comes from ConfigCenter under a product, exchange group and
                // asset account key at product level, for example "12-3-45".
                var key = item.AccountInfo.Product_No.ToString() + "-" + item.AccountInfo.Exch_group_No.ToString() + "-" + item.AccountInfo.AssetAccoNo.ToString();
                item.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Product, 0, key);
            }

            // Rows are copied out first so that both bound collections can be cleared and refilled
            // in place. This keeps the same collection instances the view is bound to.
            List<AccountExpand> templist = new List<AccountExpand>();
            foreach (var item in Accounts)
            {
                templist.Add(item);
            }

            Accounts.Clear();
            AccountsFiliter.Clear();
            string strOrderType = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderSetup, "order_type");
            // With no order_type, or with the fair-trading value "公平交易", the load order is kept.
            // Any other value sorts by the priority just read, and OrderBy keeps rows with equal
            // priority in their load order.
            if (string.IsNullOrEmpty(strOrderType) || strOrderType.Equals("公平交易"))
            {
                foreach (var item in templist)
                {
                    Accounts.Add(item);
                    AccountsFiliter.Add(item);
                }
            }
            else
            {
                foreach (var item in templist.OrderBy(p => p.Index))
                {
                    Accounts.Add(item);
                    AccountsFiliter.Add(item);
                }
            }

            templist.Clear();
        }

        /// <summary>
        /// 过滤账户列表
        /// </summary>
        public List<AccountExpand> FiliterAccounts
        {
            get
            {
                // Gives the grid's rows after its own filtering. It is empty when SetRadGridView
                // has not been called or no row is visible, and then every Intersect with it
                // yields nothing, so DoCalcQty stops at its zero-count check.
                List<AccountExpand> filiterAccounts = new List<AccountExpand>();
                if (gridView != null && gridView.Items != null && gridView.Items.Count > 0)
                {
                    foreach (var item in gridView.Items)
                    {
                        filiterAccounts.Add((AccountExpand)item);
                    }
                }

                return filiterAccounts;
            }
        }

        /// <summary>
        /// 设置账户表格
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            // Must be called with the account grid before filtering or quantity calculation can
            // see any accounts. It also hooks the Filtered event, which UnSubViewingInfos removes
            // in UnInit.
            gridView = grid;
            SubViewingInfos();
        }

        /// <summary>
        /// 订阅界面信息
        /// </summary>
        public void SubViewingInfos()
        {
            gridView.Filtered += GridView_Filtered;
        }

        /// <summary>
        /// 退订界面信息
        /// </summary>
        public void UnSubViewingInfos()
        {
            gridView.Filtered -= GridView_Filtered;
        }

        private void GridView_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            // Selected accounts that the new grid filter hides are deselected so they cannot be
            // ordered while out of view. When the filter hides every row, nothing is deselected.
            // The header checkbox and the amounts are then recomputed.
            if (FiliterAccounts != null && FiliterAccounts.Count > 0)
            {
                foreach (var accountexpnad in this.Accounts)
                {
                    if (!FiliterAccounts.Contains(accountexpnad))
                    {
                        accountexpnad.SetSelect(false);
                    }
                }
            }

            ReSetAllCheckBox();
            this.DoCalcQty();
        }

        /// <summary>
        /// 订单数量条件变动
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="qtytype"></param>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            // IsNeedShow goes back to "3" on every rule change and is set to "1" only for the 可用比例
            // rule.
            this.IsNeedShow = "3";
            if (qtytype != null)
            {
                // Allocation weighting applies to the three product-level rules, which
                // CalcOneQtyByPd handles. PdChangeAssetVisibility is true only for 产品调整资产比例预留.
                if (qtytype.Qty_type == (int)EnSellAmtType.产品净值比例预留
                    || qtytype.Qty_type == (int)EnSellAmtType.产品调整资产比例预留 || qtytype.Qty_type == (int)EnSellAmtType.产品净值比例)
                {
                    AllotTypeVisibility = Visibility.Visible;
                }
                else
                {
                    AllotTypeVisibility = Visibility.Collapsed;
                }

                if (qtytype.Qty_type == (int)EnSellAmtType.产品调整资产比例预留)
                {
                    PdChangeAssetVisibility = true;
                }
                else
                {
                    PdChangeAssetVisibility = false;
                }

                // 可用比例 and the net-value ratio rules take a percentage from 0 to 100 in steps of
                // 1. Every other rule takes an amount in 万元 with no upper bound in steps of 0.1.
                // All rules use two decimals.
                VolumeStepValue = 1;
                VolumeDecimal = 2;
                if ((int)EnSellAmtType.可用比例 == qtytype.Qty_type)
                {
                    VolumeMaxnum = 100;
                    VolumeUnit = "%";

                    this.IsNeedShow = "1";

                    // All shortcut denominators are unchecked for 可用比例, so an earlier shortcut
                    // choice does not stay checked under the percentage rule.
                    this.IsSelectKJQ1 = this.IsSelectKJQ2 = this.IsSelectKJQ3 = this.IsSelectKJQ4 = this.IsSelectKJQ5 = false;
                }
                else if ((int)EnSellAmtType.交易组净值比例预留 == qtytype.Qty_type || qtytype.Qty_type == (int)EnSellAmtType.产品净值比例预留
                    || qtytype.Qty_type == (int)EnSellAmtType.产品调整资产比例预留 || qtytype.Qty_type == (int)EnSellAmtType.交易组净值比例 || qtytype.Qty_type == (int)EnSellAmtType.产品净值比例)
                {
                    VolumeMaxnum = 100;
                    VolumeUnit = "%";
                }
                else
                {
                    VolumeMaxnum = long.MaxValue;
                    VolumeUnit = "万元";
                    VolumeStepValue = 0.1;
                }

                _localConfig.SellAmountType = QtyTypeInfo.Qty_type;
                // Volume is reset to 0 after a rule change, so a value entered for one unit
                // (percent or 万元) is not reused under another.
                this.Volume = 0;
            }
        }

        /// <summary>
        /// 配售比例预留
        /// </summary>
        public Visibility AllotTypeVisibility
        {
            get { return _allotTypeVisibility; }
            set
            {
                SetProperty(ref _allotTypeVisibility, value);
            }
        }

        /// <summary>
        /// 配对转债拆分资产按钮是否出发
        /// </summary>
        public bool PdChangeAssetVisibility
        {
            get { return _pdChangeAssetVisibility; }
            set
            {
                SetProperty(ref _pdChangeAssetVisibility, value);
            }
        }

        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            // Asks for the latest quote and calls SelectAmountType before the account list is
            // rebuilt for the new code.
            ReqLastQuotation();
            SelectAmountType();

            if (code != null)
            {
                CrossButtonVisibility = Visibility.Hidden;
            }
            else
            {
                CrossButtonVisibility = Visibility.Hidden;
            }

            // Assigning the current group again rebuilds the account list when a group is set.
            // This matters because FilterAccountVaild depends on the selected code's exchange.
            this.AccountGroupInfo = _accountGroupInfo;

            // Runs after the synchronous rebuild, so the loop sees the new rows. Each row gets the
            // first fee entry that matches its asset account, code, code number and exchange. It
            // gets null when no code is selected, the fee table is empty or nothing matches, and
            // DoCalcQty uses this to price FrozenAmt.
            Dispatcher.BeginInvoke(()=> {
                //改变各账户的费率信息
                var fee = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetReverseFeeFactor();
                foreach (var item in Accounts)
                {
                    if (fee != null && fee.Count > 0 && code != null)
                    {
                        item.ReverseFeeInfo = fee.FirstOrDefault(p => p.asset_acco_no == item.AccountInfo.AssetAccoNo
                                                     && p.stock_code == code.Code && p.stock_code_no == code.CodeNo
                                                     && p.exch_no == code.ExchangeNo);
                    }
                    else
                    {
                        item.ReverseFeeInfo = null;
                    }
                }
            });
        }

        /// <summary>
        /// 选中账户个数
        /// </summary>
        public int SumAccountCount
        {
            get { return _sumAccountCount; }
            set
            {
                SetProperty(ref _sumAccountCount, value);
            }
        }

        /// <summary>
        /// 总可用资金
        /// </summary>
        public double TotalAvailableAmt
        {
            get { return _totalAvailableAmt; }
            set
            {
                SetProperty(ref _totalAvailableAmt, value);
            }
        }

        /// <summary>
        /// 总数量
        /// </summary>
        public double SumOrderAmt
        {
            get { return _sumOrderAmt; }
            set
            {
                SetProperty(ref _sumOrderAmt, value);
            }
        }

        /// <summary>
        /// 总利息
        /// </summary>
        public double SumBondInterestAmt
        {
            get { return _sumBondInterestAmt; }
            set
            {
                SetProperty(ref _sumBondInterestAmt, value);
            }
        }

        /// <summary>
        /// 当前分母值
        /// </summary>
        private double CurrentDenominator = 1;

        #region 事件处理
        /// <summary>
        /// 价格属性发生变化
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="value"></param>
        public override void OnPriceChanged(bool isChanged, double value)
        {
            // Price is the rate used for BondInterest, so only a real change triggers DoCalcQty.
            if (isChanged)
            {
                this.DoCalcQty();
            }
        }

        /// <summary>
        /// 数量属性发生变化
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="value"></param>
        public override void OnVolumeChanged(bool isChanged, double value)
        {
            LogHelper.Logger.Debug("value=" + value + ",ischanged=" + isChanged);
            if (isChanged)
            {
                // Clears _notCalc and then recalculates every account's amount for the new volume.
                _notCalc = false;
                this.DoCalcQty();
            }
        }
        #endregion
        /// <summary>
        /// Index (0 to 4) of the shortcut denominator that SetVolumByCheck applied last.
        /// </summary>
        private int oldIndex = -1;

       
        /// <summary>
        /// 一键设置分母
        /// </summary>
        private bool ValidateControl_SetVolumByCheck()
        {
            // Returns true when the shortcut cannot be applied. Once Init has finished, a selected
            // code with a non-empty stock code is required.
            if (_inited)
            {
                if ((SelectedContractCode == null || SelectedContractCode.StockCode == null ||
                     SelectedContractCode.StockCode.Length == 0))
                {
                    Alert("请先选择一个证券代码！");
                    return true;
                }
            }

            return false;
        }

     
        /// <summary>
        /// 一键设置分母
        /// </summary>
        public void SetVolumByCheck()
        {
            // On invalid input every shortcut box is unchecked, so the screen never shows a
            // denominator that was not applied.
            if (ValidateControl_SetVolumByCheck())
            {
                this.IsSelectKJQ1 = this.IsSelectKJQ2 = this.IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                return;
            }

            // A set price below 0.00001 counts as missing. A null price passes this check.
            if (Price != null &&  Price < 0.00001)
            {
                this.IsSelectKJQ1 = this.IsSelectKJQ2 = this.IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                Alert("请输入订单价格！");
                return;
            }

            // Takes the first checked shortcut, and the index stays 0 when none is checked, so
            // KJQty1 is used. For example, with only IsSelectKJQ3 checked the index is 2 and
            // Volume becomes KJQty3.
            int ii = 0;
            bool[] aa = { IsSelectKJQ1, IsSelectKJQ2, IsSelectKJQ3, IsSelectKJQ4, IsSelectKJQ5 };
            for (int i = 0; i < 5; i++)
            {
                if (aa[i])
                {
                    ii = i; break;
                }
            }

            oldIndex = ii;

            double[] bb = { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };

            this.CurrentDenominator = bb[oldIndex];
            this.Volume = CurrentDenominator;
        }

        /// <summary>
        /// 查询资金账户信息---格式开始--------------
        /// </summary>
        public void QueryAccountInfo()
        {
            CapitalDC.Secu.Refresh();
        }

        /// <summary>
        /// 根据价格和数量计算下单金额
        /// </summary>
        public override void DoCalcQty()
        {
            // Stops before Init finishes or when input is invalid: no code or no price (both
            // alert) or no quantity rule. The totals are zeroed first, so with no selected visible
            // account they stay at 0 while each row keeps its last figures.
            if (ValidateControl(false) || !_inited)
            {
                return;
            }
            this.TotalAvailableAmt = 0d;
            this.SumOrderAmt = 0d;
            this.SumBondInterestAmt = 0d;

            // Only accounts that are both selected and visible in the grid take part. The same set
            // is used for every loop below.
            int nCount = Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts).Count();
            if (nCount == 0)
            {
                return;
            }

            foreach (AccountExpand account in Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts))
            {
                // TotalAvailableAmt is in units of 10,000, like every amount whose name ends in W.
                // ExchGroupDataChanged shows this scale by deriving NAVW as NavAsset / 10000.
                TotalAvailableAmt += account.AvailableAmtW;
            }

            LogHelper.Logger.Error("逆回购开始计算---------------------");
            LogHelper.Logger.Error(string.Format("所选账户总可用资金:{0}",TotalAvailableAmt));

            // The repo data for the code supplies CashCaptDays for the interest. When no data is
            // found, BondInterest keeps its earlier value.
            ReverseRepoData reverseRepoData = ReverseRepoDC.Ins.FastFindFirst(SelectedContractCode.CodeNo);
            foreach (AccountExpand account in Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts))
            {
                bool judge = true;
                double orderAmt = 0;
                // Product-level rules go through CalcOneQtyByPd, which shares a product-wide
                // amount among that product's accounts. The other rules go through CalcOneQty, one
                // account at a time. Both return 万 units rounded down to a multiple of 0.1 (1,000
                // yuan) and may clear judge.
                if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.产品净值比例预留 || QtyTypeInfo.Qty_type == (int)EnSellAmtType.产品调整资产比例预留 || QtyTypeInfo.Qty_type == (int)EnSellAmtType.产品净值比例)
                {
                    orderAmt = CalcOneQtyByPd(account, ref judge);
                }
                else
                {
                    orderAmt = CalcOneQty(account, nCount, ref judge);
                }

                // An amount above the account's available funds is cut to those funds rounded down
                // to 1,000 yuan. For example, AvailableAmtW 3.4567 (34,567 yuan) becomes 34 * 1000
                // / 10000.0 = 3.4. Accounts with no positive available funds are not capped at
                // this step.
                if (orderAmt > account.AvailableAmtW &&  account.AvailableAmtW>0)
                {
                    orderAmt = (long)(account.AvailableAmtW * 10000 / 1000) * 1000 / 10000.0;
                    if (orderAmt <= 0)
                    {
                        judge = false;
                    }
                }

                account.OrderAmt = orderAmt;

                long qty = 0;
                // qty counts units of 100 yuan after rounding down to 1,000 yuan. For example,
                // OrderAmt 12.3456 is 123,456 yuan, then 123 thousands, then 1,230 units.
                qty = (long)(account.OrderAmt * 10000 / 1000) * 1000 / 100;

                if (account.AccountInfo != null)
                {
                    LogHelper.Logger.Error(string.Format("账户{0}数量策略{1},数量参数{2},",account.AccountInfo.AccountString,QtyTypeInfo.Qty_type,Volume )
                        + string.Format("计算下单数量{0}, 当前可用{1},交易组净值{2},产品净值{3} ", orderAmt, account.AvailableAmtW, account.AccountInfo.NAV, account.AccountInfo.Pd_Nav));
                }

                // Under 可用比例, CalcMaxFeeQty may lower the units, and the result is rounded again
                // to a multiple of 10 units. For example, a cap of 1,234 becomes 123,400 yuan,
                // then 123 thousands, then 1,230 units, and OrderAmt follows from it.
                if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.可用比例)
                {
                    qty = CalcMaxFeeQty(account, qty);
                    qty = (long)(qty * 100 / 10000.0 * 10000 / 1000) * 1000 / 100;
                    orderAmt = qty * 100 / 10000.0;
                    account.OrderAmt = orderAmt;

                    if (!judge && Volume != 0)
                    {
                        account.Comment = "计算出的可用资金不足，无法下单";
                    }
                }
                else
                {
                    // Other rules repeat the same 1,000-yuan rounding, which leaves an already
                    // rounded qty unchanged, and then work out the fee.
                    qty = (long)(qty * 100 / 10000.0 * 10000 / 1000) * 1000 / 100;
                    orderAmt = qty * 100 / 10000.0;
                    account.OrderAmt = orderAmt;

                    double fee = 0;
                    // A fee applies only from 10 units up and only when fee data exists: amt_ratio
                    // * qty * par_value + amt_value. It is raised to min_fee when min_fee >= 0 and
                    // the fee is below it, otherwise lowered to max_fee when max_fee > 0 and the
                    // fee exceeds it. For example, ratio 0.00001, 1,000 units, par 100 and fixed 0
                    // give 1.0, which a min_fee of 5 lifts to 5.
                    if (qty >= 10 && account.ReverseFeeInfo != null)
                    {
                        fee = account.ReverseFeeInfo.amt_ratio * qty * account.ReverseFeeInfo.par_value + account.ReverseFeeInfo.amt_value;
                        if (account.ReverseFeeInfo.min_fee >= 0 && fee < account.ReverseFeeInfo.min_fee)
                        {
                            fee = account.ReverseFeeInfo.min_fee;
                        }
                        else if (account.ReverseFeeInfo.max_fee > 0 && fee > account.ReverseFeeInfo.max_fee)
                        {
                            fee = account.ReverseFeeInfo.max_fee;
                        }
                    }
                    // FrozenAmt is in yuan: the order amount times 10,000 plus the fee. An account
                    // whose available yuan falls below it gets the shortage comment, and
                    // DoRiskCalc and DoOK both leave it out.
                    account.FrozenAmt = orderAmt * 10000 + fee;

                    account.Comment = account.AvailableAmtW * 10000 >= account.FrozenAmt ? "" : "可用资金不足，无法下单";
                    // When the amount itself came out as zero (judge false) and a volume was
                    // entered, the calculated-shortage comment replaces the empty one.
                    if (!judge && account.Comment == "" && Volume != 0)
                    {
                        account.Comment = "计算出的可用资金不足，无法下单";
                    }

                    LogHelper.Logger.Error(string.Format("费用{0},费用金额{1}, Comment:{2}, ", fee, account.FrozenAmt,account.Comment));
                }

                if (reverseRepoData != null)
                {
                    // Interest in yuan treats Price as an annual percentage over a 365-day year
                    // for CashCaptDays days, rounded to cents. For example, 100 (1,000,000 yuan)
                    // at 2.5 for 1 day gives 1,000,000 * 2.5 / 100 / 365 = 68.49.
                    account.BondInterest = Math.Round((orderAmt * 10000) * Price.Value / 100 / 365 * reverseRepoData.CashCaptDays, 2);
                }
                // Totals use the same 万 units as OrderAmt. The account and capital change handlers
                // later move them by differences instead of recomputing them.
                SumOrderAmt += account.OrderAmt;
                SumBondInterestAmt += account.BondInterest;
            }
        }

        /// <summary>
        /// 计算订单数量--------
        /// </summary>
        private double CalcOneQty(AccountExpand calcAccountInfo, int nCount, ref bool judge)
        {
            // Returns the account's amount in 万 units, rounded down to a multiple of 0.1. It
            // returns 0 when the account or the rule is missing or the rounded result is negative,
            // and judge starts as true for every call.
            judge = true;
            if (calcAccountInfo == null || QtyTypeInfo == null)
            {
                return 0;
            }

            double orderAmt = 0;

            //可用比例
            if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.可用比例)
            {
                // 可用比例 takes Volume percent of the available funds. For example, 30 on an account
                // with 50 available gives 15.
                orderAmt = ((double)Volume.Value / 100) * calcAccountInfo.AvailableAmtW;
            }
            else if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.单账户金额)
            {
                //单账户金额
                orderAmt = (double)Volume.Value;
            }
            else if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.交易组净值比例)
            {
                //交易组净值比例
                LogHelper.Logger.Debug(calcAccountInfo.AccountInfo + "账户可用金额为：" + calcAccountInfo.AvailableAmtW + "万，数量参数为：" + Volume + "，交易组净值为：" + calcAccountInfo.AccountInfo.NAV);
                // NAV is in yuan, so NAV * Volume / 100 is in yuan and a further division by
                // 10,000 gives 万. For example, NAV 20,000,000 with Volume 10 gives 200.
                orderAmt = calcAccountInfo.AccountInfo.NAV * (double)Volume.Value / 1000000;
            }
            else if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.预留金额)
            {
                //预留金额
                orderAmt = (double)(calcAccountInfo.AvailableAmtW - (double)Volume.Value);
            }
            else if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.交易组净值比例预留)
            {
                //交易组净值比例预留
                orderAmt = (double)(calcAccountInfo.AvailableAmtW - calcAccountInfo.AccountInfo.NAV * (double)Volume.Value / 1000000);
            }

            // The amount is converted to yuan and rounded down to 1,000 yuan. For example, 5.67891
            // is 56,789.1 yuan, then 56,000, then 5.6. A reserve above the available funds makes
            // the value negative, which clears judge and returns 0.
            long qty = (long)(orderAmt * 10000 / 1000) * 1000;
            if (qty <= 0)
            {
                judge = false;
            }

            orderAmt = qty / 10000.0;
            if (orderAmt < 0)
            {
                return 0.0;
            }
           

            return orderAmt;
        }

        /// <summary>
        /// 计算订单数量--------
        /// </summary>
        private double CalcOneQtyByPd(AccountExpand calcAccountInfo, ref bool judge)
        {
            // Unlike CalcOneQty, judge is left as the caller set it unless the rounded amount is
            // zero or less.
            if (calcAccountInfo == null || QtyTypeInfo == null)
            {
                return 0;
            }

            double orderAmt = 0;
            double changeValue = 0;
            // changeValue is the product amount to hold back: Pd_Nav times Volume percent for
            // 产品净值比例预留, or the product's asset-change value times Volume percent for 产品调整资产比例预留.
            // 产品净值比例 instead uses Pd_Nav times Volume percent directly as the amount to share out.
            if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.产品净值比例预留)
            {
                changeValue = calcAccountInfo.AccountInfo.Pd_Nav * (double)Volume.Value / 100;
            }
            else if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.产品调整资产比例预留)
            {
                changeValue = ProductAssetChangeDC.Ins.GetChangeValueByProductNo(calcAccountInfo.AccountInfo.Product_No) * (double)Volume.Value / 100;
            }
            else if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.产品净值比例)
            {
                changeValue = 0;
                orderAmt = calcAccountInfo.AccountInfo.Pd_Nav * (double)Volume.Value / 100;
            }

            // Product funds are the summed Capital.Available of every ASSETTYPE_pub account of the
            // same product in AccountDC, not just the rows on screen.
            double pdNetAssets = AccountDC.Ins.FindAll(o => o.Product.No == calcAccountInfo.AccountInfo.Product_No && o.AssetAccount.Type == (int)AssetacTypeConst.ASSETTYPE_pub).ToList().Sum(o => o.Capital.Available);
            // For the two reserve rules, an account whose product funds are below the amount held
            // back gets 0 at once.
            if (pdNetAssets < changeValue && QtyTypeInfo.Qty_type != (int)EnSellAmtType.产品净值比例)
            {
                return 0;
            }

            double netAmt = (double)(pdNetAssets - changeValue);
            if (QtyTypeInfo.Qty_type == (int)EnSellAmtType.产品净值比例)
            {
                netAmt = orderAmt;
            }

            // cep is this account's share of the product amount among the selected visible
            // accounts of the same product. The share is by available funds under the 可用比例
            // weighting, otherwise by WeightRatio. When the WeightRatio total is about zero the
            // share stays 0. For example, accounts with 30 and 70 available get 0.3 and 0.7.
            double cep = 0;
            if (AllotTypeInfo.Qty_type == (int)EnSellAmtType.可用比例)
            {
                cep = calcAccountInfo.AvailableAmtW / Accounts.Where(p => p.IsSelect && p.AccountInfo.Product_No == calcAccountInfo.AccountInfo.Product_No).Intersect(FiliterAccounts).Sum(o => o.AvailableAmtW);
            }
            else
            {
                if (Accounts.Where(p => p.IsSelect && p.AccountInfo.Product_No == calcAccountInfo.AccountInfo.Product_No).Intersect(FiliterAccounts).Sum(o => o.WeightRatio) > 0.000001)
                {
                    cep = calcAccountInfo.WeightRatio / Accounts.Where(p => p.IsSelect && p.AccountInfo.Product_No == calcAccountInfo.AccountInfo.Product_No).Intersect(FiliterAccounts).Sum(o => o.WeightRatio);
                }
            }
           
            // netAmt becomes a whole number, is integer-divided by 100 and then divided by 100.0.
            // This gives 万 units cut to two decimals: 1,234,567 becomes 12,345 and then 123.45.
            // The share of that amount is then rounded down to 1,000 yuan as in CalcOneQty.
            orderAmt = cep * ((CalculateHelper.ConvertToInt64(netAmt)/100) / 100.0);
            long qty = (long)(orderAmt * 10000 / 1000) * 1000;
            if (qty <= 0)
            {
                judge = false;
            }
            orderAmt = qty / 10000.0;
            if (orderAmt < 0)
            {
                return 0.0;
            }
            return orderAmt;
        }

        /// <summary>
        /// 计算差是否可以买入
        /// </summary>
        /// <param name="account"></param>
        /// <param name="qty"></param>
        /// <param name="price"></param>
        private long CalcMaxFeeQty(AccountExpand account, long qty,double price = 100)
        {
            // Below 10 units the quantity is returned unchanged. Otherwise the budget is Volume
            // percent of the available funds in yuan. qty is capped at what
            // TradingFeeDC.CalcSecuBondMaxQty returns for that budget, this asset account and the
            // selected code, with a test quantity of 10.
            if (qty < 10)
            {
                return qty;
            }
            long testQty = 10;
            double NetAssets = ((double)Volume.Value) / 100 * account.AvailableAmtW * 10000;
            long maxQty = (long)TradingFeeDC.Ins.CalcSecuBondMaxQty(account.AccountInfo.AssetAccoNo, SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode, NetAssets, testQty);
            if (qty > maxQty)
            {
                return maxQty;
            }
            return qty;
        }

        /// <summary>
        /// 获取选择的账户数
        /// </summary>
        /// <returns></returns>
        public int GetTotalAccountCount()
        {
            // When the grid shows a subset, only selected visible accounts are counted. When the
            // counts match, all selected accounts are counted. The result is also stored in
            // SumAccountCount for display.
            if(FiliterAccounts.Count != Accounts.Count)
            {
                SumAccountCount = Accounts == null ? 0 : Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts).Count();
            }
            else
            {
                SumAccountCount = Accounts == null ? 0 : Accounts.Where(p => p.IsSelect).Count();
            }  
            
            return SumAccountCount;
        }

        /// <summary>
        /// 过滤账户
        /// </summary>
        /// <param name="text"></param>
        public void AccountsFilter(string text)
        {
            // Runs on the UI dispatcher. Blank text restores every account to AccountsFiliter.
            // Otherwise only accounts whose AccountString contains the text are kept, using
            // string.Contains, which is ordinal and case-sensitive. The method then recounts and
            // recalculates.
            Dispatcher.BeginInvoke(() =>
            {
                if (Accounts == null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(text))
                {
                    AccountsFiliter = new ObservableCollection<AccountExpand>(Accounts);
                }
                else
                {
                    AccountsFiliter = new ObservableCollection<AccountExpand>(Accounts.Where(o => o.AccountInfo.AccountString.Contains(text)));
                }

                GetTotalAccountCount();

                this.SelectedAccountCalc();
            });
        }

        /// <summary>
        /// 重置全部选择的状态
        /// </summary>
        public bool? ReSetAllCheckBox()
        {
            if (Accounts == null)
            {
                return false;
            }

            // The header is fully checked when the grid shows a subset and every visible account
            // is selected, or when every account is selected. It is false when none is selected
            // and null otherwise. The method returns false when there is no account list.
            if (FiliterAccounts.Count != 0 && FiliterAccounts.Count != Accounts.Count && GetTotalAccountCount() == Accounts.Intersect(FiliterAccounts).Count())
            {
                this.IsAllSelected = true;
            }
            else if (GetTotalAccountCount() == Accounts.Count)
            {
                 this.IsAllSelected = true;
            }
            else if(GetTotalAccountCount() == 0)
            {
                this.IsAllSelected = false;
            }
            else
            {
                this.IsAllSelected = null;
            }

            return this.IsAllSelected;
        }
        #endregion

        #region 页面快捷键
        /// <summary>
        /// 设置订单参数
        /// </summary>
        public override void DoSetParam()
        {
            // Config and shortcut keys are reloaded only when the parameter dialog returns true.
            StockBondParamDlgViewModel viewModel = new StockBondParamDlgViewModel();
            var result = ShowDialog<StockBondParamDlgView>(viewModel);
            if (result == true)
            {
                LoadConfig(_configType);
                ShortCutKeyInit();
            }
        }

        /// <summary>
        /// 订单合法性验证
        /// </summary>
        /// <param name="isOrder"></param>
        /// <returns></returns>
        private bool ValidateControl(bool isOrder = false)
        {
            // Returns true when the order must not go ahead, and every check is skipped before
            // Init finishes. A missing code or price shows an alert, while a missing rule fails
            // silently. The 0.005 price step is enforced only when isOrder is set.
            if (_inited == false)
            {
                return false;
            }

            if (SelectedContractCode == null)
            {
                Alert("请先选择一个代码！"); return true;
            }
            else if (Price == null)
            {
                Alert("请先输入价格！"); return true;
            }
            else if (QtyTypeInfo == null)
            {
                return true;
            }

            OnPropertyChanged("Price");
            if (isOrder)
            {
                if (SmallChangeRule())
                {
                    Alert("不符合最小价差规则，最小价差为0.005");
                return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 最小价差规则
        /// </summary>
        private bool SmallChangeRule()
        {
            // Price times 1,000, as a whole number, must be divisible by 5. For example, 2.345
            // gives 2345 and passes, while 2.347 gives 2347 with remainder 2 and fails.
            return CalculateHelper.ConvertToInt(Price.Value * 1000) % 5 > 0;
        }

        /// <summary>
        /// Risk model shared across calls, filled and shown by DoRiskCalc and built for
        /// ConfigType.ALL.
        /// </summary>
        private RiskModel RiskModel = new RiskModel(ConfigType.ALL);

        /// <summary>
        /// 风控试算
        /// </summary>
        public override void DoRiskCalc()
        {
            // Runs the order checks, including the price-step rule.
            if (ValidateControl(true))
            { return; }

            #region 生成下单数据
            long TotalQty = 0;
            List<RiskCalcModel> riskList = new List<RiskCalcModel>();

            // Candidates are selected, visible accounts with a positive OrderAmt whose available
            // yuan covers FrozenAmt. DoOK uses the same filter, and both skip rows under 10 units.
            if (Accounts.Intersect(Accounts.Where(p => p.IsSelect)).Intersect(FiliterAccounts).Where(p => p.OrderAmt > 0 && p.AvailableAmtW * 10000 >= p.FrozenAmt).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }

            foreach (AccountExpand account in Accounts.Intersect(Accounts.Where(p => p.IsSelect)).Intersect(FiliterAccounts).Where(p => p.OrderAmt > 0 && p.AvailableAmtW * 10000 >= p.FrozenAmt))
            {
                long qty = 0;
                // Units of 100 yuan rounded down to 1,000 yuan, the same formula DoCalcQty uses.
                qty = (long)(account.OrderAmt * 10000 / 1000) * 1000 / 100;

                if (qty < 10)
                {
                    continue;
                }

                RiskCalcModel risk = new RiskCalcModel();
                risk.OperatorID = account.AccountInfo.OperatorID;
                risk.Product_No = account.AccountInfo.Product_No;
                risk.Exch_group_No = account.AccountInfo.Exch_group_No;
                risk.Product_Name = account.AccountInfo.Product_Name;
                risk.Exch_group_name = account.AccountInfo.ExchGroupName;
                risk.StockCode = SelectedContractCode.StockCode;
                risk.StockName = SelectedContractCode.StockName;
                risk.Exchange_no = SelectedContractCode.ExchangeNo;
                risk.StockType = SelectedContractCode.StockType;

                // The stock account comes from the account's hold code on the order exchange. When
                // the account has no such hold code, the field is left unset.
                HoldCode holdCode = account.AccountInfo.HoldCodes.FirstOrDefault(p => p.ExchNo == SelectedContractCode.ExchangeNo);
                if (holdCode != null)
                {
                    risk.StockAccount = holdCode.StockAcco;
                }
                risk.AssetAccoNo = account.AccountInfo.AssetAccoNo;
                // Direction and trigger stage use the same values as the records DoOK builds.
                risk.Direction = 4;
                risk.LimitPrice = (double)Price.Value;
                risk.OrderQty = qty;
                risk.OrderAmt = account.OrderAmt * 10000;
                risk.CurrencyType = "CNY";
                risk.Trig_Stage_Type = 2;

                TotalQty += qty;

                riskList.Add(risk);

            }
            #endregion
            // When the risk dialog returns true, FromRisk is set around the DoOK call. That call
            // then skips the redirect back to this method and the confirmation dialog, and
            // FromRisk is cleared afterwards.
            RiskModel.ShowCommandInfoRsps(riskList, 0, 2, true, true);
            var result = ShowDialog<MultiRiskCalcView>(RiskModel);

            if (result == true)
            {
                FromRisk = true;
                DoOK();

                FromRisk = false;
            }

        }

        /// <summary>
        /// 订单确认
        /// </summary>
        public override void DoOK()
        {
            // With befor_order_dorisk set, an ordinary call goes through DoRiskCalc first, which
            // calls back here with FromRisk true.
            var befor_order_dorisk = ConfigCenter.Instance.GetConfigBool(_configType, "befor_order_dorisk", false);
            if (!FromRisk  && befor_order_dorisk)
            {
                DoRiskCalc();
                return;
            }

            //验证
            if (ValidateControl(true))
            { return; }

            int direction = 4;
            long totalQty = 0;

            //逆回购试算

            orderConfirmInfos.Clear();

            int j = 0;
            // riskList is rebuilt with one record per ordering account. DoSendOrder reads it later
            // to match risk results to orders.
            riskList = new List<RiskCalcModel>();
            foreach (AccountExpand account in Accounts.Intersect(Accounts.Where(p => p.IsSelect)).Intersect(FiliterAccounts).Where(p => p.OrderAmt > 0 && p.AvailableAmtW*10000>= p.FrozenAmt))
            {
                long qty = 0;
                qty = (long)(account.OrderAmt * 10000 / 1000) * 1000 / 100;

                if (qty < 10)
                {
                    continue;
                }

                RiskCalcModel risk = new RiskCalcModel();
                risk.OperatorID = account.AccountInfo.OperatorID;
                risk.Product_No = account.AccountInfo.Product_No;
                risk.Exch_group_No = account.AccountInfo.Exch_group_No;
                risk.Product_Name = account.AccountInfo.Product_Name;
                risk.Exch_group_name = account.AccountInfo.ExchGroupName;
                risk.StockCode = SelectedContractCode.StockCode;
                risk.StockName = SelectedContractCode.StockName;
                risk.Exchange_no = SelectedContractCode.ExchangeNo;
                risk.StockType = SelectedContractCode.StockType;

                HoldCode holdCode = account.AccountInfo.HoldCodes.FirstOrDefault(p => p.ExchNo == SelectedContractCode.ExchangeNo);
                if (holdCode != null)
                {
                    risk.StockAccount = holdCode.StockAcco;
                }
                risk.AssetAccoNo = account.AccountInfo.AssetAccoNo;
                risk.Direction = 4;
                risk.LimitPrice = (double)Price.Value;
                risk.OrderQty = qty;
                risk.OrderAmt = account.OrderAmt * 10000;
                risk.CurrencyType = "CNY";
                risk.Trig_Stage_Type = 2;

                riskList.Add(risk);

                // A MaxQty of zero means 1,000,000 units per order. count is the ceiling of qty /
                // maxQty.
                double maxQty = SelectedContractCode.MaxQty == 0 ? 1000000 : SelectedContractCode.MaxQty;

                //一个账户大于最大下单量拆单
                long count = qty % (long)maxQty > 0 ? qty / (long)maxQty + 1 : qty / (long)maxQty;
                // Each pass sends the smaller of the units left and maxQty. For example, 2,500,000
                // with a limit of 1,000,000 gives slices of 1,000,000, 1,000,000 and 500,000.
                // account.OrderQty ends up holding the last slice's size.
                for (int i = 0; i < count; i++)
                {
                    j++;
                    OrderInfoRsp rsp = new OrderInfoRsp();

                    // j keeps counting across all accounts, so SendID is unique within this batch.
                    rsp.SendID = j;
                    account.OrderQty = (int)(qty >= maxQty ? maxQty : qty);
                    rsp.Product_No = account.AccountInfo.Product_No;
                    rsp.Exchange_no = SelectedContractCode.ExchangeNo;
                    if (holdCode != null)
                    {
                        rsp.StockAccount = holdCode.StockAcco;
                    }
                    rsp.StockCode = SelectedContractCode.StockCode;
                    rsp.Direction = direction;
                    rsp.Exch_group_No = account.AccountInfo.Exch_group_No;
                    rsp.Asset_account_No = account.AccountInfo.AssetAccoNo;
                    rsp.VolumeTotalOriginal = Math.Abs(account.OrderQty);
                    rsp.LimitPrice = Price.Value;
                    // The execution amount is the units times 100 yuan.
                    rsp.Execution_amt = rsp.VolumeTotalOriginal * 100;
                    rsp.Product_Name = account.AccountInfo.Product_Name;
                    rsp.Exch_Group_Name = account.AccountInfo.ExchGroupName;
                    rsp.StockName = SelectedContractCode.StockName;
                    rsp.OperatorID = account.AccountInfo.OperatorID;
                    // Str_Temp joins product, exchange group and asset account with hyphens and
                    // appends j directly. SendOrderInfo copies it into the request's StrTag, and
                    // the reply handler finds the entry by it.
                    rsp.Str_Temp = account.AccountInfo.Product_No + "-" +
                                   account.AccountInfo.Exch_group_No + "-" +
                                   account.AccountInfo.AssetAccoNo + j;
                    totalQty += account.OrderQty;
                    orderConfirmInfos.Add(rsp);
                    qty = qty - (long)maxQty;
                }
            }

            //无账户下单判断
            if (orderConfirmInfos.Count == 0)
            {
                Alert("没有符合下单条件的账户或订单金额为0！");
                return;
            }

            // befor_confirm (default true) shows the confirmation dialog unless the call comes
            // from the risk dialog, and cancelling ends the order. Before the dialog, Price is
            // rounded to the code's precision, which also changes the price on screen.
            if (!FromRisk && ConfigCenter.Instance.GetConfigBool(_configType, "befor_confirm", true))
            {
                OrderConfirmViewModel viewModel = new OrderConfirmViewModel(false);
                Price = Math.Round((double)Price, SelectedContractCode.Precision);
                viewModel.OrderPrice = Price.ToString();
                viewModel.StockCode = SelectedContractCode.StockCode;
                viewModel.StockName = SelectedContractCode.StockName;
                viewModel.OrderQty = totalQty;
                viewModel.IsFutu = false;
                viewModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.ExchangeNo.ToString());
                // Total amount in yuan at 100 yuan per unit.
                viewModel.OrderAmt = 100 * totalQty ; 
                viewModel.CallType = _configType;
                viewModel.ShowOrderInfoRsps(orderConfirmInfos, 0, 0);
                var result = ShowDialog<OrderConfirmView>(viewModel);
                if (result != true)
                {
                    return;
                }
            }
            //打乱列表
            var r = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (var item in orderConfirmInfos)
            {
                sendOrderInfos.Insert(r.Next(sendOrderInfos.Count + 1), item);
            }

            // A batch number is taken here for the pre-order risk check. SendOrderInfo takes its
            // own batch number for the orders.
            int Batckno = 0;
            Operator orInfo = OperatorManager.Instance.GetOperatorInfo();
            if (orInfo != null)
            {
                Batckno = orInfo.GetOrderBatchNo();
            }

            var viewModel2 = new MultiRiskCalcViewModel();
            // Runs the risk check on riskList, which is passed by reference, with DoSendOrder as
            // the follow-up action. The last callback turns IsOrderEnable back on.
            viewModel2.CalcRiskBeforeOrder(ref riskList, Batckno, DoSendOrder, 2, () => { IsOrderEnable = true; });
        }

        /// <summary>
        /// 发送订单
        /// </summary>
        public void DoSendOrder()
        {
            // The counters restart for each batch. The reply handler compares them to tell when
            // every order has answered.
            this.TotalSendCount = 0;
            this.FailCount = 0;
            this.SuccessCount = 0;
            foreach (var item in sendOrderInfos)
            {
                // Orders are matched to risk records by asset account, product and exchange group,
                // so every slice of an account shares that account's result. Rejected slices are
                // marked not to send and counted as both sent and failed, with the first risk
                // remark as the message.
                RiskCalcModel riskTemp = riskList.FirstOrDefault(p => p.AssetAccoNo == item.Asset_account_No
                            && p.Product_No == item.Product_No && p.Exch_group_No == item.Exch_group_No);
                if (riskTemp != null)
                {
                    //风控没通过的直接丢弃
                    if (!riskTemp.bRiskStatus)
                    {
                        FailCount++;
                        TotalSendCount++;
                        item.ReturnFlag = false;
                        item.NeedSend = false;
                        var riskInfo = riskTemp.RiskList.FirstOrDefault();
                        item.OrderMsg = riskInfo == null ? "" : riskInfo.remark_info;
                    }
                }
            }

            // after_confirm (default true) sends through the feedback dialog, which raises
            // OnSendOrderInfo. Otherwise orders go out directly. The handler is detached once
            // ShowDialog returns.
            if (ConfigCenter.Instance.GetConfigBool(_configType, "after_confirm", true))
            {
                NewStockOrderHintViewModel newStockOrderViewModel = new NewStockOrderHintViewModel(false);
                newStockOrderViewModel.OnSendOrderInfo += SendOrderInfo;
                newStockOrderViewModel.TitilText = "订单下达反馈";
                newStockOrderViewModel.ShowOrderInfoRsps(sendOrderInfos, SuccessCount, FailCount, newStockOrderViewModel);
                ShowDialog<NewStockOrderHintView>(newStockOrderViewModel,null);
                newStockOrderViewModel.OnSendOrderInfo -= SendOrderInfo;
                newStockOrderViewModel = null;
            }
            else
            {
                this.SendOrderInfo(sendOrderInfos);
            }
        }

        /// <summary>
        /// 发送下单指令
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        /// <param name="HintViewModel"></param>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            // HintViewModel, when given, is attached to each request so the replies can be passed
            // on to the feedback dialog.
            int Batckno = 0;
            Operator orInfo = OperatorManager.Instance.GetOperatorInfo();
            if (orInfo != null)
            {
                Batckno = orInfo.GetOrderBatchNo();
            }

            #region 生成指令
            TotalSendCount += sendOrderInfos.Count(p => p.NeedSend);
            foreach (OrderInfoRsp rsp in sendOrderInfos)
            {
                if (rsp.NeedSend)
                {
                    // Each request takes the operator's common fields and the menu number for its
                    // function code. Exchange and stock code come from the currently selected
                    // code, not from the entry.
                    Operator optor = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_4_11DTO req = new ReqFunctdsecuL_4_11DTO(optor.CommonDTO);
                    req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code); 
                    req.exch_no = SelectedContractCode.ExchangeNo;
                    req.order_oper_way = ((int)OrderOperateWayConstant.Back_Opera_Enter).ToString();
                    req.exch_group_no = rsp.Exch_group_No;
                    req.asset_acco_no = rsp.Asset_account_No;
                    req.stock_code = SelectedContractCode.StockCode;
                    req.order_dir = rsp.Direction;
                    req.order_qty = rsp.VolumeTotalOriginal;
                    req.order_price = rsp.LimitPrice;
                    req.order_batch_no = Batckno;
                    req.StrTag = rsp.Str_Temp;
                    if (HintViewModel != null)
                    {
                        req.HintViewModel = HintViewModel;
                    }
                    string errorMessage;
                    // Sent asynchronously with a 5,000 ms timeout. The count of sent orders is
                    // raised before sending, and the reply handler compares it with successes plus
                    // failures to tell when the batch is finished.
                    optor.TradeLogic.AsyncSend(req, out errorMessage, Instance_OnReceviedCallBack, 5000);
                }
            }
            #endregion
        }

        /// <summary>
        /// 回调事件
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request first, so each request's reply is
            // handled once.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;

            // after_confirm is read again here. When it is set, the request's HintViewModel
            // updates the dialog. Otherwise the matching sendOrderInfos entry gets a success text
            // or the error message, and failures are also logged to MessageLogCenter.
            if (ConfigCenter.Instance.GetConfigBool(_configType, "after_confirm", true))
            {
                NewStockOrderHintViewModel newStockOrderHintViewModel = req.HintViewModel as NewStockOrderHintViewModel;
                if (newStockOrderHintViewModel != null)
                {
                    newStockOrderHintViewModel.Instance_OnReceviedCallBack(req, unpacker);
                }
            }
            else
            {
                OrderInfoRsp rsp = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (rsp != null)
                {
                    rsp.ReturnFlag = req.IsSuccess;
                    rsp.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess)
                    {
                        rsp.OrderMsg = "订单下达成功";
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0);
                    }
                }
            }

            if (req.IsSuccess)
            {
                SuccessCount++;
            }
            else
            {
                FailCount++;
            }

            // Once every sent order has replied, the volume and each account's order figures are
            // cleared on the UI thread. Orders dropped by the risk check are counted in both
            // FailCount and TotalSendCount.
            if (FailCount + SuccessCount == TotalSendCount)
            {
                Dispatcher.Invoke(() =>
                {
                    this.Volume = 0;
                    CleanInfo();
                });
            }
        }
        #endregion

        #region 页面功能
        /// <summary>
        /// 页面初始化
        /// </summary>
        public void Init()
        {
            // The order of steps matters. _inited is false so the later steps do no calculation
            // and raise no alerts. The order lists exist before anything can call DoOK.
            // Subscriptions start only after the model and config are loaded.
            this._inited = false;
            IsSelectBuy   = false;
            IsSelectSell = true;

            Init(this._configType);
            this.orderConfirmInfos = new List<OrderInfoRsp>();
            this.sendOrderInfos = new List<OrderInfoRsp>();
            InitModel();
            LoadConfig(this._configType);
            IntSetConfig();
            ShortCutKeyInit();
            this.Subscribe();
            this._inited = true;
        }
        #endregion
        #region 枚举集合
        /// <summary>
        /// 初始化账户组
        /// </summary>
        private void InitAccountGroups()
        {
            // Empties or creates the group list before GetUnitGroupInfos fills it.
            if (AccountGroupInfos != null)
            {
                AccountGroupInfos.Clear();
            }
            else
            {
                AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
            }
            GetUnitGroupInfos();
        }
        #endregion

        #region 事件订阅
        /// <summary>
        /// 订阅消息
        /// </summary>
        protected override void Subscribe()
        {
            // Data subscriptions are keyed by the plugin id. The event-aggregator subscriptions
            // handle the stop-work event (saving settings), code selection, account re-sorting and
            // group updates. UnSubscribe must mirror each one.
            ExchGroupToken = DataChangedHelper.Subscribe<ExchGroupData>(FilterData.PluginID, ExchGroupDataChanged);
            ProductToken = DataChangedHelper.Subscribe<ProductData>(FilterData.PluginID, ProductDataChanged);
            AccountToken = DataChangedHelper.Subscribe<AccountData>(FilterData.PluginID, AccountDataChanged);
            CapitToken = DataChangedHelper.Subscribe<CapitalData>(FilterData.PluginID, CapitalDataChanged);
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            this.EventAggregator.GetEvent<PubSubEvent<SelectReverseRepoInfoEventArgs>>().Subscribe(ChangeCodeByArgs);
            this.EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Subscribe(SortAccounts);
            this.EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Subscribe(UpDateAccountGroups);
        }

        /// <summary>
        /// 取消消息订阅
        /// </summary>
        protected override void UnSubscribe()
        {
            DataChangedHelper.Unsubscribe<ExchGroupData>(ExchGroupToken);
            DataChangedHelper.Unsubscribe<ProductData>(ProductToken);
            DataChangedHelper.Unsubscribe<AccountData>(AccountToken);
            DataChangedHelper.Unsubscribe<CapitalData>(CapitToken);
            // Also drops this view model's quotation subscription.
            QuotationDC.Instance.RemoveSubQuotation(this);
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            this.EventAggregator.GetEvent<PubSubEvent<SelectReverseRepoInfoEventArgs>>().Unsubscribe(ChangeCodeByArgs);
            this.EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Unsubscribe(SortAccounts);
            this.EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Unsubscribe(UpDateAccountGroups);
        }

        #region  保存页面配置
        /// <summary>
        /// 初始化配置信息
        /// </summary>
        private void IntSetConfig()
        {
            if (_localConfig != null)
            {
                // Applies the saved locks and rebuilds the quantity rules. An empty saved group
                // name defaults to the all-accounts entry "全部账号".
                this.IsLockQtyType = _localConfig.IsLockQtyType;
                this.IsLockAccount = _localConfig.IsLockAccount;

                QtyInfosInit();
                SelectAmountType();
                if (string.IsNullOrEmpty(_localConfig.AccountGroupName))
                {
                    _localConfig.AccountGroupName = "全部账号";
                }
            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        public void SaveSetConfig()
        {
            // Saves the locks and the current group name to the server. It is called on stop-work
            // through ForceToSave and from UnInit.
            _localConfig.IsLockQtyType = this.IsLockQtyType;
            _localConfig.IsLockAccount = this.IsLockAccount;
            if (this.AccountGroupInfo != null)
            {
                _localConfig.AccountGroupName = this.AccountGroupInfo.AccountGroupName;
            }
            SetupTemplateHelper.SaveToServer(_localConfig, _configType);
        }

        /// <summary>
        /// 强制保存最后的设置数据
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }
        #endregion

        /// <summary>
        /// 数量条件枚举
        /// </summary>
        private void QtyInfosInit()
        {
            // Five rules are always offered. 产品调整资产比例预留, 交易组净值比例 and 产品净值比例 are added only when
            // TradeStrategySetList has the matching strategy.
            List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();

            //可用比例
            list.Add(new OrderQtyTypeInfo("可用比例", (int)EnSellAmtType.可用比例));
            //单账户金额
            list.Add(new OrderQtyTypeInfo("单账户金额", (int)EnSellAmtType.单账户金额));
            //预留金额
            list.Add(new OrderQtyTypeInfo("预留金额", (int)EnSellAmtType.预留金额));
            //交易组净值比例预留
            list.Add(new OrderQtyTypeInfo("交易组净值比例预留", (int)EnSellAmtType.交易组净值比例预留));
            //产品算净值比例预留
            list.Add(new OrderQtyTypeInfo("产品净值比例预留", (int)EnSellAmtType.产品净值比例预留));
            if (SystemFunctionCenter.Instance.TradeStrategySetList.Contains((int)TradeStrategy_Type.产品调整资产比例))
            {
                list.Add(new OrderQtyTypeInfo("产品调整资产比例预留", (int)EnSellAmtType.产品调整资产比例预留));
            }
            //交易组净值比例
            if (SystemFunctionCenter.Instance.TradeStrategySetList.Contains((int)TradeStrategy_Type.净资产比例))
            {
                list.Add(new OrderQtyTypeInfo("交易组净值比例", (int)EnSellAmtType.交易组净值比例));
            }
            if (SystemFunctionCenter.Instance.TradeStrategySetList.Contains((int)TradeStrategy_Type.产品净值比例))
            {
                list.Add(new OrderQtyTypeInfo("产品净值比例", (int)EnSellAmtType.产品净值比例));
            }

            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
        }

        private void AllotTypeInit()
        {
            // The two weightings reuse EnSellAmtType values as ids. CalcOneQtyByPd weights by
            // available funds for 可用比例 and by WeightRatio for the other value.
            List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();

            //可用分单权重
            list.Add(new OrderQtyTypeInfo("可用权重", (int)EnSellAmtType.可用比例));
            //账户分单权重
            list.Add(new OrderQtyTypeInfo("账户权重", (int)EnSellAmtType.单账户金额));

            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// 初始化所有组件值
        /// </summary>
        public void InitModel()
        {
            // Loads groups, rules and weightings, then selects a default code by the same path as
            // an incoming code event.
            InitAccountGroups();
            QtyInfosInit();
            AllotTypeInit();
            SelectAmountType();
            this.ChangeCodeByArgs(new SelectReverseRepoInfoEventArgs { StockCode = "204001", ExchangeNo = 1});
        }

        /// <summary>
        /// 更新账户组信息
        /// </summary>
        /// <param name="UnitGroupInfos"></param>
        private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)
        {
            // Rebuilds the group list on the UI dispatcher after a group update. The current
            // group's GroupID is remembered so the same group can be selected again.
            Dispatcher.InvokeAsync(() =>
            {
                AccountGroupInfoModel temp = new AccountGroupInfoModel();
                if (_accountGroupInfo != null)
                {
                    temp.AccountGroupName = _accountGroupInfo.AccountGroupName;
                    temp.GroupID = _accountGroupInfo.GroupID;
                    temp.OperatorID = _accountGroupInfo.OperatorID;
                }

                if (this.AccountGroupInfos != null)
                {
                    AccountGroupInfos.Clear();
                }
                else
                {
                    AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
                }

                if (UnitGroupInfos != null)
                {
                    // When the operator owns no type-0 group, an all-accounts entry with GroupID 0
                    // is added. Type-1 groups bring their detail rows, and type-0 groups map to
                    // GroupID 0. Int32.Parse throws if OperatorAccount is not a whole number.
                    var value = UnitGroupInfos.Where(p => p.pd_account_group_type == 0 && p.opor_no == Int32.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                    if (value == null || value.Count() == 0)
                    {
                        AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    }
                    foreach (var info in UnitGroupInfos)
                    {
                        if (info.pd_account_group_type == 1)
                        {
                            AccountGroupInfoModel AccountGroup = new AccountGroupInfoModel()
                            {
                                GroupID = info.group_no,
                                AccountGroupName = info.GroupName,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            };

                            if (info.DetailInfoDatas != null)
                            {
                                //需要给AccountGroup增加detail数据
                                foreach (var detailInfo in info.DetailInfoDatas)
                                {
                                    AccountGroup.DetailInfoDatas.Add(detailInfo);
                                }
                            }

                            AccountGroupInfos.Add(AccountGroup);
                        }
                        else if (info.pd_account_group_type == 0)
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel()
                            {
                                GroupID = 0,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            });
                        }
                    }

                    // The list is sorted by index and the group is selected again by the
                    // remembered GroupID. Several entries can carry GroupID 0, so the first one in
                    // sorted order wins, and the setter rebuilds the accounts.
                    AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(this.AccountGroupInfos.OrderBy(p => p.index));
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault(o => o.GroupID == temp.GroupID);
                }
            });
        }

        /// <summary>
        /// 获取交易组信息
        /// </summary>
        public void GetUnitGroupInfos()
        {
            // Fills AccountGroupInfos from the trading data center. Each type-1 group also starts
            // a detail request, and its reply adds the member rows in Reqc_OnReceviedCallBack.
            List<UnitGroupModel> infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetUnitInfos();

            if (infos != null && infos.Count > 0)
            {
                InitAccountSum = (from p in infos where p.pd_account_group_type == 1 select p).Count();

                Operator Optor = OperatorManager.Instance.GetOperatorInfo();
                var value = from p in infos where p.pd_account_group_type == 0 && p.opor_no == Int32.Parse(Optor.OperatorAccount) select p;
                // Adds the all-accounts entry when the operator owns no type-0 group, as
                // UpDateAccountGroups does.
                if (value == null || value.Count() == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    });
                }

                foreach (var info in infos)
                {
                    if (info.pd_account_group_type == 1)
                    {
                        // Each add goes through Dispatcher.Invoke because the collection is bound
                        // to the view.
                        Dispatcher.Invoke(() =>
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel()
                            {
                                GroupID = info.group_no,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            });
                        });

                        RequestpubL_19_72 request = new RequestpubL_19_72(Optor.CommonDTO);
                        request.group_no = info.group_no;
                        // Detail requests are asynchronous with a 10,000 ms timeout, so replies
                        // can arrive after the selection below and in any order.
                        CommServiceHelper.Ins[Channel.TraderAPI_LD].AsyncExecute<ResponsepubL_19_72>(request, result =>
                        {
                            Reqc_OnReceviedCallBack(result);
                        }, 10000);
                    }
                    else if (info.pd_account_group_type == 0)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel() { GroupID = 0, AccountGroupName = info.group_name, OperatorID = info.OperatorID, index = info.Index });
                        });
                    }
                }

                // Selects the saved group name, or the first entry when it is not found. Fixed
                // groups may not have their detail rows yet, and the final selection happens once
                // all replies are in.
                Dispatcher.BeginInvoke(() =>
                {
                    this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == _localConfig.AccountGroupName);
                    if (AccountGroupInfo == null)
                    {
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    }
                });
            }
            else
            {
                // With no groups at all, only the all-accounts entry is offered.
                Dispatcher.BeginInvoke(() =>
                {
                    AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });

                    this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == _localConfig.AccountGroupName);
                    if (AccountGroupInfo == null)
                    {
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    }
                });
            }
        }

        private void Reqc_OnReceviedCallBack(BaseResponse result)
        {
            // Only successful replies are counted. Detail rows go to the first group whose GroupID
            // equals the first row's group_no. That group's Productname becomes the name of the
            // last product found.
            if (result.IsSuccess)
            {
                InitAccountCount++;
               
                ResponsepubL_19_72 reqc = result as ResponsepubL_19_72;
                List<FuncpubL_19_72Model> results = reqc.DataList;

                if (results != null && results.Count > 0)
                {
                    List<AccountGroupInfoModel> info = _accountGroupInfos.Where(o => o.GroupID == results[0].group_no).ToList();
                    if (info != null && info.Count > 0)
                    {
                        AccountGroupInfoModel tem_accountGroupInfoModel = info[0]; 

                        foreach (FuncpubL_19_72Model resultInfo in results)
                        {
                            UnitGroupDetailModel detailInfo = new UnitGroupDetailModel(resultInfo);
                            tem_accountGroupInfoModel.DetailInfoDatas.Add(detailInfo);
                            
                            ProductInfoDataModel model = DataToNoMap.Instance.GetProductInfoByNo(resultInfo.pd_no);
                            if (model != null)
                            {
                                tem_accountGroupInfoModel.Productname = model.pd_name;
                            }
                        }

                        Dispatcher.BeginInvoke(() =>
                        {
                            this.AccountGroupInfos = _accountGroupInfos;
                        });
                    }
                }

                // Once every type-1 group has answered, the list is sorted by index and the saved
                // group name is selected again. This rebuilds the accounts with the detail rows in
                // place.
                if (InitAccountCount == InitAccountSum)
                {

                    Dispatcher.BeginInvoke(() =>
                    {
                        AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(this.AccountGroupInfos.OrderBy(p => p.index));
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == _localConfig.AccountGroupName);
                        if (AccountGroupInfo == null)
                        {
                            AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 通过通道方式进行证券代码的切换
        /// </summary>
        public void ChangeCodeByArgs(SelectReverseRepoInfoEventArgs args)
        {
            // Null args are ignored, and the code text is always set. An unknown code clears the
            // quote subscription and the real-time data instead of changing SelectedContractCode.
            if (args != null)
            {
                
                this.CodeText = args.StockCode;
                CodeInfo codeInfo = CodeDC.Ins.FastFindFirst(args.ExchangeNo,args.StockCode)?.CodeInfo;
                if (codeInfo != null)
                {
                    this.SelectedContractCode = codeInfo;
                }
                else
                {
                    QuotationDC.Instance.RemoveSubQuotation(this);
                    this.RealTimeData = null;
                }
            }
        }

        /// <summary>
        /// 对账户进行排序
        /// </summary>
        /// <param name="arg"></param>
        private void SortAccounts(SortAccount arg)
        {
            // Reloads account priorities and rebuilds the current group's list, so
            // DoSetAccountIndex applies the new order.
            ConfigCenter.Instance.SetAccountIndex();
            GroupSetAccounts(this.AccountGroupInfo);
        }
        #endregion

        #region 实时行情
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="obj"></param>
        protected override void UpdateQuotation( QuotationData obj, string StockCode, int ExchangeNo)
        {
            // The real-time display is refreshed on every quote.
            var stock = obj.stockData;

            RealTimeData = new StockRealTime(SelectedContractCode.CodeNo, SelectedContractCode.StockName, stock, null, 0);
            
            // Only the first quote after _autoPrice is set fills the price: the last price divided
            // by PriceUnit, or by 1,000 when PriceUnit is zero. The previous close is used when
            // the last price is 0. For example, 2,350 / 1,000 = 2.35.
            if (_autoPrice)
            {
                var granuity = stock.PriceUnit == 0
                    ? 1000
                    : stock.PriceUnit;
                int value = stock.NewPrice;
                if (value == 0)
                {
                    value = value = stock.NewPrice;
                    if (value == 0)
                    {
                        value = value = stock.PrevClose;
                    }
                }

                Price = value / (double)granuity;
                _autoPrice = false;
            }
        }
        #endregion

        #region 账户行情状态监控
        /// <summary>
        /// 交易所交易组数据发生变化
        /// </summary>
        /// <param name="exchGroupData"></param>
        private void ExchGroupDataChanged(DataChangedEventArgs<ExchGroupData> exchGroupData)
        {
            Dispatcher.BeginInvoke(() =>
            {
                // On the UI dispatcher, each account's group NAV is refreshed from the matching
                // exchange group, with NAVW in 万 units. Amounts are not recalculated here.
                if (Accounts == null || exchGroupData == null || exchGroupData.Datas == null) { return; }
                foreach (AccountExpand account in Accounts)
                {
                    ExchGroupData exchGroup = exchGroupData.Datas.FirstOrDefault(p => p.PdNo == account.AccountInfo.Product_No && p.No == account.AccountInfo.Exch_group_No);
                    if (exchGroup != null)
                    {
                        account.AccountInfo.NAV = exchGroup.NavAsset;
                        account.NAVW = exchGroup.NavAsset / 10000;
                    }
                }
            });
        }

        /// <summary>
        /// 产品数据发生变化
        /// </summary>
        /// <param name="productData"></param>
        private void ProductDataChanged(DataChangedEventArgs<ProductData> productData)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (Accounts == null) { return; }
                foreach (AccountExpand account in Accounts)
                {
                    ProductData product = productData.Datas.FirstOrDefault(p => p.No == account.AccountInfo.Product_No);
                    if (product != null)
                    {
                        // Refreshes the product NAV and the product asset-change value, both also
                        // stored in 万 units.
                        account.AccountInfo.Pd_Nav = product.NavAsset;
                        account.PdNAVW = product.NavAsset / 10000;
                        account.PdChangeAssetW = ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.AccountInfo.Product_No) / 10000;
                    }
                }
            });
        }

        /// <summary>
        /// 账户状态数据变化
        /// </summary>
        /// <param name="accountData"></param>
        private void AccountDataChanged(DataChangedEventArgs<AccountData> accountData)
        {
            // Runs on the plugin's work dispatcher. Only public asset accounts that pass the
            // product filter and are open to outside trading are considered.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                foreach (AccountData account in accountData.Datas)
                {
                    if (!FilterAccountHelper.filterOrderAccountByPdNo(account.Product.No))
                    {
                        // An account that fails a filter is skipped, and the rest of the batch is
                        // still processed.
                        continue;//非本功能模块参与的账户
                    }

                    if (account.AssetAccount.Type != (int)AssetacTypeConst.ASSETTYPE_pub)
                    {
                        continue;
                    }

                    if (account.AssetAccount.ExterComm_flag != (int)Ildm_icenter_ExterComm_flag.支持对外交易)
                    {
                        continue;
                    }

                    AccountExpand item = Accounts.FirstOrDefault(p => p.AccountInfo.Product_No == account.Product.No
                                                                                 && p.AccountInfo.Exch_group_No == account.ExchGroup.No
                                                                                 && p.AccountInfo.AssetAccoNo == account.AssetAccount.No);

                    // An unknown account is added only while the all-accounts group is shown and
                    // the account passes FilterAccountVaild. The add goes through
                    // Dispatcher.Invoke because the collections are bound.
                    if (item == null)
                    {
                        //新增账户                        
                        if (AccountGroupInfo != null && AccountGroupInfo.GroupID == 0 && FilterAccountVaild(account))
                        {
                            AccountExpand t = new AccountExpand(account);
                            Dispatcher.Invoke(() =>
                            {
                                this.Accounts.Add(t);
                                this.AccountsFiliter.Add(t);
                            });
                        }
                    }
                    else
                    {
                        //旧账户改变
                        double oldAv = item.AvailableAmtW;

                        //订单资金
                        double oldOamt = item.OrderAmt;

                        //利息资金
                        double oldBamt = item.BondInterest;

                        item.UpDateInfo(account);

                        if (item.IsSelect)
                        {
                            TotalAvailableAmt += item.AvailableAmtW - oldAv;

                            SumOrderAmt += item.OrderAmt - oldOamt;

                            SumBondInterestAmt += item.BondInterest - oldBamt;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 账户资金数据状态数据变化
        /// </summary>
        /// <param name="capitData"></param>
        private void CapitalDataChanged(DataChangedEventArgs<CapitalData> capitData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () => {
                foreach (var capit in capitData.Datas)
                {
                    // Uses the same delta update as AccountDataChanged, driven by capital changes.
                    // Accounts that are not in the list are ignored.
                    var item = Accounts.FirstOrDefault(p => p.AccountInfo.Product_No == capit.Account.Product.No 
                    && p.AccountInfo.Exch_group_No == capit.Account.ExchGroup.No 
                    && p.AccountInfo.AssetAccoNo == capit.Account.AssetAccount.No);

                    if (item != null)
                    {
                        //旧账户改变
                        double oldAv = item.AvailableAmtW;

                        //订单资金
                        double oldOamt = item.OrderAmt;

                        //利息资金
                        double oldBamt = item.BondInterest;

                        item.UpDataInfo(capit);

                        if (item.IsSelect)
                        {
                            TotalAvailableAmt += item.AvailableAmtW - oldAv;

                            SumOrderAmt += item.OrderAmt - oldOamt;

                            SumBondInterestAmt += item.BondInterest - oldBamt;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 清空账户信息
        /// </summary>
        private void CleanInfo()
        {
            // Called once every reply has arrived. It clears the per-account order figures but
            // leaves the fees, comments and interest.
            foreach (AccountExpand ainfo in Accounts)
            {
                ainfo.OrderQty = 0;
                ainfo.OrderAmt = 0;
            }
        }
        #endregion

        #region 全选状态变化其他操作
        private ICommand _allSelectedCommand;
        public ICommand AllSelectedCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (_allSelectedCommand == null)
                {
                    _allSelectedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(AllSelect);
                }

                return _allSelectedCommand;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void AllSelect()
        {
            // Applies the header state to visible accounts only. IsAllSelected must hold true or
            // false when this runs, because .Value is read.
            foreach (AccountExpand account in Accounts.Intersect(FiliterAccounts))
            {
                account.SetSelect(this.IsAllSelected.Value);
            }

            this.SelectedAccountCalc();
        }

        /// <summary>
        /// 窗体加载后 IsAllSelected 无法触发 AllSelect 方法，重写此方法
        /// </summary>
        public void InitAllSelect()
        {
            // Applies the saved selection to every account, including rows the grid hides, then
            // recalculates.
            this.IsAllSelected = _localConfig != null && _localConfig.IsAllSelected;
            foreach (AccountExpand account in Accounts)
            {
                account.SetSelect(this.IsAllSelected.Value);
            }

            this.SelectedAccountCalc();
        }

        /// <summary>
        /// 账户选择状态变化
        /// </summary>
        private void OnAccountSelected()
        {
            // Attached to each row's OnSelected in GroupSetAccounts and detached there and in
            // UnInit.
            if (Accounts == null)
            {
                return;
            }
            this.SelectedAccountCalc();
        }

        /// <summary>
        /// 选择的账户变化
        /// </summary>
        private void SelectedAccountCalc()
        {
            // Runs on the UI dispatcher. Rows that are no longer selected lose their amount,
            // interest, frozen amount and comment, so the grid shows no stale figures.
            Dispatcher.BeginInvoke(() =>
            {
                if (Accounts != null)
                {
                    foreach (AccountExpand t in Accounts)
                    {
                        if (Accounts.Where(p => p.IsSelect).FirstOrDefault(o => o.AccountInfo.AssetAccoNo == t.AccountInfo.AssetAccoNo && o.AccountInfo.Exch_group_No == t.AccountInfo.Exch_group_No && o.AccountInfo.Product_No == t.AccountInfo.Product_No) == null)
                        {
                            t.OrderAmt = 0;
                            t.BondInterest = 0;
                            t.FrozenAmt = 0;
                            t.Comment = "";
                        }
                    }

                    if (Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts).Count() >= 0)
                    {
                        // The header state follows the counted selection: true when every account
                        // is counted, false when none is, null otherwise. DoCalcQty then reprices
                        // the selection.
                        int count = GetTotalAccountCount();
                        if (count == Accounts.Count)
                        {
                            this.IsAllSelected = true;
                        }
                        else if(count == 0)
                        {
                            this.IsAllSelected = false;
                        }
                        else
                        {
                            this.IsAllSelected = null;
                        }

                        this.DoCalcQty();
                    }
                }
            });
        }
        #endregion

        #region binding数据源
        public override void UnInit()
        {
            // Teardown order: grid events, row handlers, then data and event subscriptions.
            // Settings are saved before the base teardown.
            UnSubViewingInfos();
            if (Accounts != null)
            {
                foreach (var item in Accounts)
                {
                    item.OnSelected -= OnAccountSelected;
                }
            }

            UnSubscribe();

            SaveSetConfig();

            base.UnInit();
        }
      
        #endregion
    }
}

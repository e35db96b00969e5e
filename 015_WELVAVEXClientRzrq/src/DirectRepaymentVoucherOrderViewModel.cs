/*
 * Drives a multi-account window that sends direct cash repayments or direct security returns
 * against margin-trading debt. Account rows come from the chosen account group and keep only
 * eligible accounts. Each row carries financing debt, security-loan debt and an available
 * quantity, all read from the trading data center. Changing Volume, the allocation type or a row's
 * selection calls DoChangeAsync, which starts a background thread that runs AllDateChange and then
 * DoCalcQty. DoCalcQty recomputes the totals and splits Volume into each selected row's capped
 * OrderQty. DoOK builds one order per selected row with a nonzero quantity and either opens a
 * confirmation dialog or sends the orders in shuffled order, with CheckSendCompleted counting the
 * replies. Init must follow construction, and UnInit detaches the handlers the class attached and
 * saves the settings.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 直接还款还券下单
    /// </summary>
    public class DirectRepaymentVoucherOrderViewModel : LDWindowViewModel
    {
        #region 对外公开事件

        /// <summary>
        /// Raised with the name of a control the view should focus; SetVolumByCheck and DoOK both
        /// pass StockCodeBox.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);

        /// <summary>
        /// A handler must be attached before SetVolumByCheck or DoOK runs, because both invoke this
        /// event directly.
        /// </summary>
        public event ControlFocusHandler ControlFocusEvent;

        #endregion 对外公开事件

        #region 成员变量

        /// <summary>
        /// Matches the repayment mode that Init selects; both mode setters overwrite it.
        /// </summary>
        private string _OrderName = "订单金额";
        /// <summary>
        /// Starts at 14, the cash-repayment direction. GroupSetAccounts copies it into each new
        /// row's Direction.
        /// </summary>
        private int commandDir = 14;
        private ObservableCollection<AccountGroupInfoModel> accountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();

        /// <summary>
        /// 根据不同的快捷键计算出的比例
        /// </summary>
        double CurrentDenominator = 1;

        /// <summary>
        /// 买卖模式类型，sell--卖  buy--买
        /// </summary>
        private string _bsModelType = string.Empty;

        /// <summary>
        /// 是否开启快捷键功能
        /// </summary>
        public bool iskjq = true;

        /// <summary>
        /// 快捷键的小数点后位数
        /// </summary>
        private int KJQtyDec = 1;

        /// <summary>
        /// 订单数量
        /// </summary>
        private double? volume = 100;

        /// <summary>
        /// 订单数量步长
        /// </summary>
        private double volumeStepValue = 100;

        /// <summary>
        /// 分配方式列表
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

        /// <summary>
        /// Init sets this from st.DFKShowType, where 1 means block display, and SaveSetConfig
        /// writes it back as 1 or 2.
        /// </summary>
        private bool _BlockIsChecked = true;
        /// <summary>
        /// Control name passed to ControlFocusEvent so the view can return focus to the code box.
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        /// <summary>
        /// Replaced in Init by the template from SetupTemplateHelper.LoadFromServer and written
        /// back by SaveSetConfig, so anything set on this first instance before Init is discarded.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key used for every ConfigCenter read in this class and for loading and saving st.
        /// </summary>
        private ConfigType configtype = ConfigType.MultiRzrqOrderConfig;
        /// <summary>
        /// Query-result handlers compare the client type of a reply with this value and ignore
        /// replies raised for other windows.
        /// </summary>
        private Client.Commom.Enums.ClientType ThisClientType = Commom.Enums.ClientType.DIRECT_REPAYMENT_VOUCHER_Order;
        /// <summary>
        /// Gets one line for each failed order in a batch; CheckSendCompleted shows the whole text
        /// once the batch is done.
        /// </summary>
        private string ErrorMsg = "";
        /// <summary>
        /// Stays false until Init finishes. Until then the IsLockAllot setter does not write
        /// st.LockAllot_Qty_type, and InitAccountGroups only builds groups while it is still false.
        /// </summary>
        private bool isLoaded;

        #endregion 成员变量

        #region UI绑定属性

        #region 买卖方向信息

        /// <summary>
        /// Set only while the conditional-order feedback dialog is open in DoPreOrderOK.
        /// SendPreOrderInfo checks it for null before forwarding each reply.
        /// </summary>
        private ReturnSecuConfirmHintViewModel prehintView;
        /// <summary>
        /// Written by the TagCommandDir setter, which chooses the buy or sell border style.
        /// </summary>
        private Style backgroundBrush;

        /// <summary>
        /// 下单窗体的背景颜色
        /// </summary>
        public Style BackgroundBrush
        {
            get
            {
                return backgroundBrush;
            }
            set { SetProperty(ref backgroundBrush, value, () => BackgroundBrush); }
        }

        /// <summary>
        /// 下单数量名称
        /// </summary>
        public string OrderName
        {
            get { return _OrderName; }
            set
            {
                SetProperty(ref _OrderName, value, () => OrderName);
            }
        }

        private bool _IsDirectRepaymentChecked = false;

        /// <summary>
        /// The two mode flags behave like radio buttons. Setting either one to true sets the other
        /// to false, and setting false only stores the value. That is why each setter can clear the
        /// other without looping.
        /// </summary>
        public bool IsDirectRepaymentChecked
        {
            get { return _IsDirectRepaymentChecked; }
            set
            {
                SetProperty(ref _IsDirectRepaymentChecked, value, () => IsDirectRepaymentChecked);
                // Only switching this mode on reconfigures the unit, step, direction and labels.
                if (value)
                {
                    IsDirectCouponChecked = false;
                    BSModelType = "buy";

                    //单位为元
                    VolumeUnit = "元";
                    // Money is entered in whole yuan: no decimals and a step of 1.
                    VolumeDecimal = 0;
                    VolumeStepValue = 1;

                    CommandDir = 14;
                    TagCommandDir = "buy";
                    OrderName = "订单金额";
                    // Resetting to 0 keeps a share count from the coupon mode from being read as
                    // an amount. The Volume setter also starts a recalculation for every row.
                    this.Volume = 0;

                    // Rows get direction 14 here as well; Binding_Accounts2StockPositionInfosEx
                    // sets the same value again on every recalculation.
                    foreach (DirectRepaymentVoucherAccount item in this.Accounts)
                    {
                        item.Direction = 14;
                    }
                }
            }
        }

        private bool _IsDirectCouponChecked = false;

        public bool IsDirectCouponChecked
        {
            get { return _IsDirectCouponChecked; }
            set
            {
                SetProperty(ref _IsDirectCouponChecked, value, () => IsDirectCouponChecked);
                if (value)
                {
                    IsDirectRepaymentChecked = false;
                    BSModelType = "sell";

                    //单位为股
                    VolumeUnit = "股";
                    VolumeDecimal = 0;
                    // The step is the selected code's MinUnit, or 100 when no code is chosen yet.
                    VolumeStepValue = this.SelectedContractCode == null ? 100 : this.SelectedContractCode.MinUnit;

                    // The window's direction becomes 26 when IsSpecial is set, otherwise 15. Rows
                    // still get 15 below, and DoOK works out the direction it sends from IsSpecial
                    // again.
                    CommandDir = IsSpecial ? 26 : 15;
                    TagCommandDir = "sell";
                    OrderName = "订单数量";
                    this.Volume = 0;

                    foreach (DirectRepaymentVoucherAccount item in this.Accounts)
                    {
                        item.Direction = 15;
                    }
                }
            }
        }

        #endregion 买卖方向信息

        #region 标的代码选择

        private StockCodeInfo selectedContractCode;

        public StockCodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }
            set
            {
                // Assigning the same code again does nothing, so the debt and position lookups
                // below run only when the code really changes.
                if (this.selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value, () => SelectedContractCode);
                    if (value != null)
                    {
                        this.VolumeStepValue = this.SelectedContractCode == null ? 100 : this.SelectedContractCode.MinUnit;
                        // The clear button shows whenever a code is selected and hides when the
                        // selection is cleared.
                        CrossButtonVisibility = Visibility.Visible;

                        // Every row's security-loan debt and available quantity are refreshed for
                        // the new code, whether or not the row is selected.
                        foreach (var item in Accounts)
                        {
                            //查询账户负债
                            var model = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().FirstOrDefault(o => o.debt_type == 2 && this.SelectedContractCode.Exchange_no == o.exch_no && this.SelectedContractCode.StockCodeNo == o.stock_code_no && this.SelectedContractCode.StockCode == o.stock_code && item.AssetAccoNo == o.asset_acco_no && item.Exch_group_No == o.exch_group_no && item.Product_No == o.pd_no);
                            // A liability row matches only when it has debt_type 2 and the same
                            // exchange, code number and code as the selected code. Its asset
                            // account, group and product must also match the row. With no match,
                            // MarginDebt becomes 0.
                            if (model != null)
                            {
                                item.MarginDebt = model.loan_order_can_return;
                            }
                            else
                            {
                                item.MarginDebt = 0;
                            }

                            // 流通券张数
                            var spModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == this.SelectedContractCode.StockCodeNo && p.Exch_group_No == item.Exch_group_No && p.Product_No == item.Product_No && p.AssetAccoNo == item.AssetAccoNo
                                            && p.Exchange_no == this.SelectedContractCode.Exchange_no && p.Stock_code == this.SelectedContractCode.StockCode);

                            // The available quantity adds Order_available_qty,
                            // Execution_unfrozen_qty and Execution_release_qty. For example, 1000
                            // + 200 + 0 gives 1200. With no position the quantity is 0.
                            if (spModel == null)
                            {
                                item.Order_available_qty = 0;
                            }
                            else
                            {
                                item.Order_available_qty = spModel.Order_available_qty + spModel.Execution_unfrozen_qty + spModel.Execution_release_qty;
                            }
                        }
                    }
                    else
                    {
                        CrossButtonVisibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// 代码框输入内容
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value, () => CodeText); }
        }

        /// <summary>
        /// 清空代码按钮Command
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 清空代码按钮执行
        /// </summary>
        /// <param name="obj"></param>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Setting the code to null hides the clear button through the property's null branch.
            // The text is emptied so the box shows nothing either.
            this.SelectedContractCode = null;
            this.CodeText = "";
        }

        private string codeText;
        private Visibility crossButtonVisibility;

        /// <summary>
        /// 清空代码按钮显示
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty(ref crossButtonVisibility, value, () => CrossButtonVisibility); }
        }

        #endregion 标的代码选择

        #region 委托方向信息

        /// <summary>
        /// Holds 14, 15 or 26, as set by the mode setters. DoOK works out the direction it sends
        /// separately.
        /// </summary>
        public int CommandDir
        {
            get { return commandDir; }
            set { SetProperty(ref commandDir, value, () => CommandDir); }
        }

        private string tagCommandDir;

        /// <summary>
        /// 买卖方向字符串
        /// </summary>
        public string TagCommandDir
        {
            get { return tagCommandDir; }
            set
            {
                SetProperty(ref tagCommandDir, value, () => TagCommandDir);
                // "buy" and "sell" each choose an LDStyle border and a button style from the
                // application resources, and any other value clears both. FindResource throws if
                // the named style is not in the resources.
                if (value == "buy")
                {
                    BackgroundBrush = LDStyle.BuyBorderStock;

                    // Looked up on every switch to buy.
                    this.ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                }
                else if (value == "sell")
                {
                    BackgroundBrush = LDStyle.SellBorderStock;

                    this.ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                }
                else
                {
                    BackgroundBrush = null;

                    this.ButtonStyle = null;
                }
            }
        }

        private bool _isSpecial = false;
        /// <summary>
        /// Switches the coupon direction from 15 to 26 in IsDirectCouponChecked and in DoOK, and is
        /// saved as st.IsSpecial. Changing it while coupon mode is already on leaves CommandDir as
        /// it is until the mode is chosen again.
        /// </summary>
        public bool IsSpecial
        {
            get { return _isSpecial; }
            set
            {
                SetProperty(ref _isSpecial, value, () => IsSpecial);
            }
        }

        #endregion 委托方向信息

        #region 账户分组和分配方式

        public ObservableCollection<AccountGroupInfoModel> AccountGroupInfos
        {
            get { return accountGroupInfos; }
            set
            {
                SetProperty(ref accountGroupInfos, value, () => AccountGroupInfos);
            }
        }

        private AccountGroupInfoModel accountGroupInfo;

        /// <summary>
        /// Choosing a group rebuilds Accounts through GroupSetAccounts. Setting null stores the
        /// null and leaves the current rows in place.
        /// </summary>
        public AccountGroupInfoModel AccountGroupInfo
        {
            get
            {
                return accountGroupInfo;
            }
            set
            {
                SetProperty(ref accountGroupInfo, value, () => AccountGroupInfo);
                if (value != null)
                {
                    GroupSetAccounts(value);
                }
            }
        }

        /// <summary>
        /// 根据账户组刷新账户列表
        /// </summary>
        /// <param name="value"></param>
        public void GroupSetAccounts(AccountGroupInfoModel value)
        {
            // GroupSetAccounts reads the group from the accountGroupInfo field, so the property
            // must already hold the group before the call. The select-all default is read again
            // from config and decides whether each new row starts selected.
            st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            IsAllSelected = st.IsAllSelected;
            // Clearing first drops every previous row together with its selection and quantity.
            this.Accounts.Clear();
            var accounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            // GroupID 0 is used both by the all-accounts entry and by personal-group entries.
            // Either one lists every account that passes the product filter and has
            // Exter_Comm_Flag 1 and AssetAccoType 5.
            if (accountGroupInfo.GroupID == 0)
            {
                foreach (var item in accounts)
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(item.Product_No) && item.Exter_Comm_Flag == 1 && item.AssetAccoType == 5)
                    {
                        // null is passed where the group branch passes the group's detail entry.
                        var model = new DirectRepaymentVoucherAccount(item, IsAllSelected == true, false, null);
                        // A change in a row's selection triggers a full recalculation through
                        // ItemIsSelectedChange.
                        model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);

                        //查询账户负债
                        model.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().Where(o => o.debt_type == 1 && o.asset_acco_no == model.AssetAccoNo && o.pd_no == model.Product_No && o.exch_group_no == model.Exch_group_No).Sum(p => p.fina_order_can_return);
                        // FinancingLiabilities is the sum of fina_order_can_return over this
                        // account's debt_type 1 rows, raised to 0 if negative. For example, 3000
                        // and -500 give 2500, while a total of -200 becomes 0.
                        model.FinancingLiabilities = model.FinancingLiabilities < 0 ? 0 : model.FinancingLiabilities;
                        // New rows take the window's current direction.
                        model.Direction = this.CommandDir;
                        this.Accounts.Add(model);

                        // Called after each added row, so the select-all box tracks the rows as
                        // they are added.
                        ReSetAllCheckBox();
                    }
                }
            }
            else
            {
                // Detail entries are walked in Index order, so group rows appear in the group's
                // own order before any sorting below.
                foreach (var detailUnit in this.AccountGroupInfo.DetailInfoDatas.OrderBy(p => p.Index))
                {
                    // The nested ifs require all four to match: operator, exchange group, product
                    // and asset account. The first match wins, and a detail entry with no matching
                    // account adds no row.
                    AccountModel account = accounts.FirstOrDefault(o =>
                    {
                        if (this.AccountGroupInfo.OperatorID == o.OperatorID)
                            if (detailUnit.exch_group_no.CompareTo(o.Exch_group_No) == 0)
                                if (detailUnit.pd_no.CompareTo(o.Product_No) == 0)
                                    return (detailUnit.asset_acco_no == o.AssetAccoNo);
                        return false;
                    });

                    if (account != null)
                    {
                        if (FilterAccountHelper.filterOrderAccountByPdNo(account.Product_No) && account.Exter_Comm_Flag == 1 && account.AssetAccoType == 5)
                        {
                            var model = new DirectRepaymentVoucherAccount(account, IsAllSelected == true, false, detailUnit);
                            model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);

                            //查询账户负债
                            model.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().Where(o => o.debt_type == 1 && o.asset_acco_no == model.AssetAccoNo && o.pd_no == model.Product_No && o.exch_group_no == model.Exch_group_No).Sum(p => p.fina_order_can_return);
                            model.FinancingLiabilities = model.FinancingLiabilities < 0 ? 0 : model.FinancingLiabilities;
                            model.Direction = this.CommandDir;
                            this.Accounts.Add(model);

                            ReSetAllCheckBox();
                        }
                    }
                }
            }

            // Keeps the previous allocation type, or 0 when none was set, because
            // AllotTypeInfosInit below replaces the list and its items.
            var oldtypevalue = (AllotTypeInfo == null ? 0 : AllotTypeInfo.Qty_type);
            // The all-accounts group gets types 1 and 3, and other groups get 1, 2 and 3.
            bool b = AllotTypeInfosInit();//初始化分配方式

            // When locked, the saved lock type wins. Otherwise the previous type is kept, or
            // st.Allot_Qty_type is used on the first load. For example, type 2 carried over to the
            // all-accounts group finds no match and falls back at the next check.
            if (IsLockAllot)
            {
                this.AllotTypeInfo = (from p in this.AllotTypeInfos
                                      where p.Qty_type == st.LockAllot_Qty_type
                                      select p).FirstOrDefault();
            }
            else
            {
                this.AllotTypeInfo = (from p in this.AllotTypeInfos
                                      where p.Qty_type == (oldtypevalue == 0 ? st.Allot_Qty_type : oldtypevalue)
                                      select p).FirstOrDefault();
            }

            // Falls back to the first type, which is even split (1), when the wanted type is not
            // offered.
            if (AllotTypeInfo == null) this.AllotTypeInfo = this.AllotTypeInfos.FirstOrDefault();

            #region 新增委托账户排序

            if (!InitedAccountGroupInfo)
            {
                InitedAccountGroupInfo = true;
            }
            // An empty order_type or "公平交易" keeps the load order. Any other value gives each row
            // its saved account index and sorts by it.
            string v = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigStr(ConfigType.ImsOrderConfig, "order_type");
            if (string.IsNullOrEmpty(v) || v.Equals("公平交易"))
            {
                // A new collection is assigned even without sorting; it holds the same row
                // objects.
                this.Accounts = new ObservableCollection<DirectRepaymentVoucherAccount>(this.Accounts);
            }
            else
            {
                foreach (var account in Accounts)
                {
                    // The index key joins product, group and asset account. For example, product
                    // 12, group 3 and account 45 give "12-3-45".
                    string v1 = account.Product_No.ToString() + "-" + account.Exch_group_No.ToString() + "-" + account.AssetAccoNo.ToString();
                    try
                    {
                        // If parsing fails, the problem is logged and the row keeps its previous
                        // Index.
                        account.Index = Int32.Parse(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetAccountIndex(AccountLevel.Default, 0, v1).ToString());
                    }
                    catch (Exception)
                    {
                        Logger.Error("转换账户指定顺序出现问题：" + v1 + " , 实际值为：" + WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetAccountIndex(AccountLevel.Default, 0, v1).ToString());
                    }
                }
                // OrderBy is a stable sort, so rows with equal Index keep their load order.
                this.Accounts = new ObservableCollection<DirectRepaymentVoucherAccount>(this.Accounts.OrderBy(p => p.Index));
            }

            #endregion 新增委托账户排序
        }

        /// <summary>
        /// 下单账户勾选状态发生切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        public void ItemIsSelectedChange(object sender, AccountEventArg arg)
        {
            // Passes allselect null, so no row's selection is changed; only totals and quantities
            // are recomputed, on a new thread.
            DoChangeAsync(null);
        }

        /// <summary>
        /// 是否锁定账户组
        /// </summary>
        private bool _IsLockAccount = false;

        /// <summary>
        /// Only stored: Init loads it from st.IsLockAccount and SaveSetConfig writes it back.
        /// </summary>
        public bool IsLockAccount
        {
            get { return _IsLockAccount; }
            set
            {
                if (this._IsLockAccount != value)
                {
                    SetProperty(ref _IsLockAccount, value, () => IsLockAccount);
                }
            }
        }

        private bool InitedAccountGroupInfo = false;

        /// <summary>
        /// 买卖模式类型，sell--卖  buy--买
        /// </summary>
        public string BSModelType
        {
            get { return _bsModelType; }
            set
            {
                SetProperty(ref _bsModelType, value, () => BSModelType);
            }
        }

        #endregion 账户分组和分配方式

        #region 快捷键

        /// <summary>
        /// Shortcut percentages loaded by InitKJParam. SetVolumByCheck uses entries 0 to 4, which
        /// map to KJQty1 to KJQty5.
        /// </summary>
        public double KJQty1;

        public double KJQty2;

        public double KJQty3;

        public double KJQty4;

        public double KJQty5;

        private string kJQty1_Content;

        /// <summary>
        /// Shows the rounded percentage, for example "33%".
        /// </summary>
        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set
            {
                SetProperty(ref kJQty1_Content, value, () => KJQty1_Content);
            }
        }

        private string kJQty2_Content;

        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set
            {
                SetProperty(ref kJQty2_Content, value, () => KJQty2_Content);
            }
        }

        private string kJQty3_Content;

        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set
            {
                SetProperty(ref kJQty3_Content, value, () => KJQty3_Content);
            }
        }

        private string kJQty4_Content;

        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set
            {
                SetProperty(ref kJQty4_Content, value, () => KJQty4_Content);
            }
        }

        private string kJQty5_Content;

        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set
            {
                SetProperty(ref kJQty5_Content, value, () => KJQty5_Content);
            }
        }

        /// <summary>
        /// These flags mark which shortcut is highlighted. The Volume setter clears all five when
        /// the user edits the volume by hand.
        /// </summary>
        private bool _isSelectKJQ1;

        public bool IsSelectKJQ1
        {
            get { return _isSelectKJQ1; }
            set
            {
                SetProperty(ref _isSelectKJQ1, value, () => IsSelectKJQ1);
            }
        }

        private bool _isSelectKJQ2;

        public bool IsSelectKJQ2
        {
            get { return _isSelectKJQ2; }
            set
            {
                SetProperty(ref _isSelectKJQ2, value, () => IsSelectKJQ2);
            }
        }

        private bool _isSelectKJQ3;

        public bool IsSelectKJQ3
        {
            get { return _isSelectKJQ3; }
            set
            {
                SetProperty(ref _isSelectKJQ3, value, () => IsSelectKJQ3);
            }
        }

        private bool _isSelectKJQ4;

        public bool IsSelectKJQ4
        {
            get { return _isSelectKJQ4; }
            set
            {
                SetProperty(ref _isSelectKJQ4, value, () => IsSelectKJQ4);
            }
        }

        private bool _isSelectKJQ5;

        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set
            {
                SetProperty(ref _isSelectKJQ5, value, () => IsSelectKJQ5);
            }
        }

        private void InitKJParam()
        {
            // The defaults are 20, 25, 33, 50 and 100 percent, each rounded to KJQtyDec (one)
            // decimal place. A stored 33.333 becomes 33.3 and the label reads "33.3%". Runs again
            // after the settings dialog is confirmed.
            iskjq = ConfigCenter.Instance.GetConfigBool(configtype, "is_KJQ", true);
            KJQty1 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20), KJQtyDec);

            KJQty2 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25), KJQtyDec);

            KJQty3 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33), KJQtyDec);

            KJQty4 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50), KJQtyDec);

            KJQty5 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100), KJQtyDec);

            KJQty1_Content = Math.Round(KJQty1, KJQtyDec) + "%";
            KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
            KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
            KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
            KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
        }

        /// <summary>
        /// 按快捷键---左键单击
        /// </summary>
        /// <param name="index"></param>
        public void SetVolumByCheck(int index, bool resetcalc = false)
        {
            // ValidateControl returns true when input is missing and has already shown an alert.
            // Every highlight is then cleared and focus goes back to the code box.
            if (this.ValidateControl())
            {
                this.IsSelectKJQ5 = this.IsSelectKJQ4 = this.IsSelectKJQ3 = this.IsSelectKJQ2 = this.IsSelectKJQ1 = false;
                ControlFocusEvent(StockCodeBox);
                return;
            }
            // The index must be from 0 to 4; any other value throws when the array is read.
            double[] arrKjq = new double[5];
            arrKjq[0] = KJQty1;
            arrKjq[1] = KJQty2;
            arrKjq[2] = KJQty3;
            arrKjq[3] = KJQty4;
            arrKjq[4] = KJQty5;
            // A percentage becomes a fraction; for example, KJQty3 = 33 gives 0.33.
            this.CurrentDenominator = arrKjq[index] / 100;

            // The totals are zeroed and then summed over the selected rows only.
            // Binding_Accounts2StockPositionInfosEx rewrites the same fields on the next
            // recalculation.
            TotalQtyForRZRQ = 0;
            TotalAmtForRZRQ = 0;
            myDispatachInvoke(() =>
            {
                foreach (var item in Accounts)
                {
                    if (item.IsSelect)
                    {
                        TotalQtyForRZRQ += item.MarginDebt;
                        TotalAmtForRZRQ += item.FinancingLiabilities;
                    }
                }

                // The flag is raised while Volume is set, so the setter keeps the shortcut
                // highlight. For example, selected debts of 2000 and 3000 at 50% give a repayment
                // Volume of 2500. Security-loan debts of 800 and 400 at 25% give a coupon Volume
                // of 300.
                ischeckbtnchange = true;
                this.resetcalc = resetcalc;
                if (IsDirectRepaymentChecked)
                {
                    Volume = CurrentDenominator * TotalAmtForRZRQ;
                }
                else
                {
                    Volume = CurrentDenominator * TotalQtyForRZRQ;
                }
                // The flags are cleared afterwards, so a later manual edit removes the highlight
                // again.
                ischeckbtnchange = false;
                this.resetcalc = false;
            }, "SetVolumByCheck");
        }

        /// <summary>
        /// ischeckbtnchange marks a Volume change made by a shortcut. resetcalc makes the setter
        /// treat an unchanged value as changed.
        /// </summary>
        private bool ischeckbtnchange = false;
        private bool resetcalc = false;

        /// <summary>
        /// 订单数量
        /// </summary>
        public double? Volume
        {
            get { return volume; }
            set
            {
                // null is stored as 0. The value is rounded to VolumeDecimal places with
                // Math.Round, which rounds halves to even: 1234.56 becomes 1235 and 2.5 becomes 2.
                if (value == null) value = 0;
                value = Math.Round(value.Value, VolumeDecimal);
                double oldvalue = volume.Value;
                SetProperty(ref volume, value, () => Volume);

                // A manual change, one not made by a shortcut or resetcalc, removes every shortcut
                // highlight.
                if (oldvalue != volume || resetcalc)
                {
                    //手工改变买入数量，去掉快捷键选中状态
                    if (!ischeckbtnchange && !resetcalc)
                    {
                        this.IsSelectKJQ5 = this.IsSelectKJQ4 = this.IsSelectKJQ3 = this.IsSelectKJQ2 = this.IsSelectKJQ1 = false;
                    }
                }
                // Every assignment recalculates, even when the value did not change.
                DoChangeAsync(null);
            }
        }

        /// <summary>
        /// 下单数量单位，如：股，手，张，元
        /// </summary>
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty(ref volumeUnit, value, () => VolumeUnit); }
        }

        /// <summary>
        /// 订单数量步长
        /// </summary>
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set { SetProperty(ref volumeStepValue, value, () => VolumeStepValue); }
        }

        private string volumeUnit;

        /// <summary>
        /// 订单数量小数点后位数
        /// </summary>
        private int volumeDecimal;

        /// <summary>
        /// 订单数量小数点后位数，如2为小数位12.00
        /// </summary>
        public int VolumeDecimal
        {
            // Sets how many decimals the Volume setter keeps; both modes set it to 0.
            get { return volumeDecimal; }
            set { SetProperty(ref volumeDecimal, value, () => VolumeDecimal); }
        }

        #endregion 快捷键

        #region 分配方式和锁定
        /// <summary>
        /// 分配方式列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return allotTypeInfos; }
            set { SetProperty(ref allotTypeInfos, value, () => AllotTypeInfos); }
        }

        private OrderQtyTypeInfo allotTypeInfo;

        /// <summary>
        /// 分配方式
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return allotTypeInfo; }
            set
            {
                SetProperty(ref allotTypeInfo, value, () => AllotTypeInfo);
                // Any allocation change, including to null, starts a recalculation.
                DoChangeAsync(null);
            }
        }

        private bool isLockAllot;

        public bool IsLockAllot
        {
            get { return isLockAllot; }
            set
            {
                SetProperty(ref isLockAllot, value, () => IsLockAllot);
                // During Init the flag only mirrors the saved value. After loading, locking saves
                // the current type into st.LockAllot_Qty_type and unlocking stores 0, and
                // GroupSetAccounts reads that value on its next rebuild.
                if (isLoaded)//已经加载过的再异动设置
                {
                    if (value)
                    {
                        if (AllotTypeInfo != null)
                        {
                            this.st.LockAllot_Qty_type = AllotTypeInfo.Qty_type;
                        }
                    }
                    else
                    {
                        this.st.LockAllot_Qty_type = 0;
                    }
                }
            }
        }

        private Style _ButtonStyle;

        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                SetProperty(ref _ButtonStyle, value, () => ButtonStyle);
            }
        }
        #endregion 分配方式和锁定

        #region DataGrid
        /// <summary>
        /// The header checkbox has three states: true when all rows are selected, false when none
        /// are, and null when some are. ReSetAllCheckBox sets it.
        /// </summary>
        private bool? isAllSelected;

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool? IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (isAllSelected != value)
                {
                    SetProperty(ref isAllSelected, value, () => IsAllSelected);
                }
            }
        }

        /// <summary>
        /// CalcOneQty divides by this count for an even split.
        /// Binding_Accounts2StockPositionInfosEx and GetTotalAccountCount count it differently.
        /// </summary>
        public int totalAccountCount = 0;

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
                    SetProperty(ref totalAccountCount, value, () => TotalAccountCount);
                }
            }
        }

        /// <summary>
        /// Init sets this to the opposite of BlockIsChecked.
        /// </summary>
        private bool _ListIsChecked;

        /// <summary>
        /// 列表切换方式---->列表
        /// </summary>
        public bool ListIsChecked
        {
            get { return _ListIsChecked; }
            set
            {
                SetProperty(ref _ListIsChecked, value, () => ListIsChecked);
            }
        }

        /// <summary>
        /// 证券账户在委托界面的展示方式
        /// </summary>
        public bool BlockIsChecked
        {
            get
            {
                return _BlockIsChecked;
            }
            set
            {
                SetProperty(ref _BlockIsChecked, value, () => BlockIsChecked);
            }
        }

        private ObservableCollection<DirectRepaymentVoucherAccount> accounts;

        /// <summary>
        /// Created on first read. GroupSetAccounts may later replace it with a new collection.
        /// </summary>
        public ObservableCollection<DirectRepaymentVoucherAccount> Accounts
        {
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
                SetProperty(ref accounts, value, () => Accounts);
            }
        }

        /// <summary>
        /// 过滤后的新的账户列表
        /// </summary>
        public List<DirectRepaymentVoucherAccount> FiliterAccounts
        {
            // Builds a new list from the grid's current Items, that is, the rows left after grid
            // filtering. It is empty when no grid is set, and every read enumerates the grid
            // again.
            get
            {
                List<DirectRepaymentVoucherAccount> newlist = new List<DirectRepaymentVoucherAccount>();
                if (gridView != null && gridView.Items != null && gridView.Items.Count > 0)
                {
                    foreach (var item in gridView.Items)
                    {
                        newlist.Add((DirectRepaymentVoucherAccount)item);
                    }
                }
                return newlist;
            }
        }

        /// <summary>
        /// 已经选中的账户信息列表
        /// </summary>
        public List<DirectRepaymentVoucherAccount> SelectedInfos
        {
            get
            {
                // Selected rows among those the grid currently shows.
                return FiliterAccounts.Where(o => o.IsSelect).ToList();
            }
        }

        public void SubViewingInfos()
        {
            // Called from SetRadGridView and detached by UnInit through UnSubViewingInfos.
            gridView.Filtered += GridView_Filtered;
        }

        public void UnSubViewingInfos()
        {
            gridView.Filtered -= GridView_Filtered;
        }

        private void GridView_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            // When the filter leaves rows visible, each hidden row is deselected. When it hides
            // every row, the selection is left unchanged.
            if (FiliterAccounts != null && FiliterAccounts.Count > 0)
            {
                foreach (DirectRepaymentVoucherAccount item in this.Accounts)
                {
                    if (FiliterAccounts.Contains(item) == false)
                    {
                        item.SetIsSelect(false);
                    }
                }
            }

            ReSetAllCheckBox();
            // Recalculates on the current thread through DoCalcQty, not through DoChangeAsync.
            DoCalcQty(true);
        }

        #endregion DataGrid

        #endregion UI绑定属性

        #region 初始化

        public DirectRepaymentVoucherOrderViewModel()
        {
            // The event-aggregator and data-center subscriptions made here are removed in UnInit.
            isLoaded = false;
            //强制退出
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            // A sort request saves the account order and rebuilds the rows through SortAccounts.
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Subscribe(SortAccounts);

            this.ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            crossButtonVisibility = Visibility.Hidden;

            // These ten data-center handlers are all matched by removals in UnInit.
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += InStockTradingDataCenter_OnPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += InStockTradingDataCenter_OnPositionUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InAccountDataCenter_OnAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionForQueryUpdate += InStockTradingDataCenter_OnStockPositionForQueryUpdate;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnCalcAccountForQueryUpdated += InStockAccountDataCenter_OnAllAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnCalcStockPositionForQueryUpdate += InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate;

            WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
        }

        public void Init()
        {
            // The shortcut values come first, then st is replaced with the saved template, before
            // anything reads from it.
            InitKJParam();
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // An empty saved name falls back to the all-accounts name, so the group selection
            // finds that entry.
            if (string.IsNullOrEmpty(st.AccountGroupName)) st.AccountGroupName = "全部账号";

            // Set while isLoaded is still false, so the setter does not overwrite
            // st.LockAllot_Qty_type.
            IsLockAllot = st.IsLockAllot;
            this.st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            // Builds the groups only while isLoaded is false, so only the first Init does this.
            InitAccountGroups();

            // Every opening starts in repayment mode, whatever mode was used before.
            this.IsDirectRepaymentChecked = true;
            this.IsLockAccount = st.IsLockAccount;
            // 1 selects block display; any other value selects list display.
            this.BlockIsChecked = st.DFKShowType == 1 ? true : false;
            this.ListIsChecked = !this.BlockIsChecked;
            this.IsSpecial = st.IsSpecial;

            //账户组刷新通知
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Subscribe(UpDateAccountGroups);
            // Set last, so the setters above treat the values they receive as loaded state and not
            // as user changes.
            isLoaded = true;
        }

        public override void UnInit()
        {
            // Removes the grid filter handler, which SetRadGridView attached.
            UnSubViewingInfos();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Unsubscribe(SortAccounts);
            //账户组刷新通知
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Unsubscribe(UpDateAccountGroups);

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= InStockTradingDataCenter_OnPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= InStockTradingDataCenter_OnPositionUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnCalcAccountForQueryUpdated -= InStockAccountDataCenter_OnAllAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnCalcStockPositionForQueryUpdate -= InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InAccountDataCenter_OnAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionForQueryUpdate -= InStockTradingDataCenter_OnStockPositionForQueryUpdate;

            //AvailableMarginUpdate
            WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate -= AvailableMarginHelper_AvailableMarginUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            // Settings are saved after the handlers are detached and before the base class is torn
            // down.
            SaveSetConfig();
            base.UnInit();
        }

        public void SaveSetConfig()
        {
            // A null allocation or group leaves the value already in st in place.
            if (AllotTypeInfo != null)
            {
                st.Allot_Qty_type = this.AllotTypeInfo.Qty_type;
            }
            if (accountGroupInfo != null)
            {
                this.st.AccountGroupName = this.AccountGroupInfo.AccountGroupName;
                this.st.GroupID = this.AccountGroupInfo.GroupID;
            }
            st.IsLockAccount = IsLockAccount;
            st.IsLockAllot = this.isLockAllot;
            // Block display is stored as 1 and list display as 2.
            st.DFKShowType = this.BlockIsChecked ? 1 : 2;
            st.IsSpecial = IsSpecial;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            // A stop-work event saves the current settings without closing the window.
            SaveSetConfig();
        }

        private void SortAccounts(SortAccount arg)
        {
            // The account order is saved first, so GroupSetAccounts reads the new indices while it
            // rebuilds and sorts.
            ConfigCenter.Instance.SetAccountIndex();
            GroupSetAccounts(this.AccountGroupInfo);
        }

        /// <summary>
        /// 初始化分配方式
        /// </summary>
        /// <returns>是否为全部账号组</returns>
        private bool AllotTypeInfosInit()
        {
            // Type 1 splits evenly, 2 by account weight and 3 by debt. The group with GroupID 0 is
            // not offered type 2. The method returns true for that group.
            bool b = false;
            List<OrderQtyTypeInfo> infos = new List<OrderQtyTypeInfo>();

            if (accountGroupInfo.GroupID == 0)
            {
                infos.Add(new OrderQtyTypeInfo("平均分配", 1));
                infos.Add(new OrderQtyTypeInfo("负债权重", 3));
                b = true;
            }
            else
            {
                infos.Add(new OrderQtyTypeInfo("平均分配", 1));
                infos.Add(new OrderQtyTypeInfo("账户权重", 2));
                infos.Add(new OrderQtyTypeInfo("负债权重", 3));
            }
            this.AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(infos);
            return b;
        }
        #endregion 初始化

        #region 查询返回事件处理

        /// <summary>
        /// Sum of Order_available_qty over selected rows; written only by
        /// Binding_Accounts2StockPositionInfosEx.
        /// </summary>
        private double TotalAvailableQty;

        /// <summary>
        /// Totals over selected rows used by type-3 allocation.
        /// Binding_Accounts2StockPositionInfosEx and SetVolumByCheck both rewrite them.
        /// </summary>
        private double TotalQtyForRZRQ;
        private double TotalAmtForRZRQ;
        /// <summary>
        /// Total WeightRatio of selected rows, used by type-2 allocation; 0 turns that allocation
        /// off.
        /// </summary>
        private double TotalWeightRatio;

        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            myDispatachInvoke(() =>
            {
                // Rows are matched on exchange group, product and asset account.
                var account = Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                if (account != null)
                {
                    // Only a changed MarginAvailable is written and refreshed. Available caps the
                    // repayment amount in CalcOneQty.
                    if (account.Available != (obj.MarginAvailable))
                    {
                        account.Available = obj.MarginAvailable;
                        DoUpdateData();
                    }
                }
            }, "InAccountDataCenter_OnAccountUpdated");
        }

        private void InStockTradingDataCenter_OnPositionRecevied(string arg1, List<StockPositionInfoModel> arg2)
        {
            // Position pushes are ignored until a code is selected.
            if (this.SelectedContractCode == null)
            {
                return;
            }
            if (arg2.Count > 0)
            {
                myDispatachInvoke(() =>
                {
                    bool bIn = false;
                    foreach (var item in arg2)
                    {
                        // A position matches by account and stock code only. One match is enough
                        // for a single refresh, however many positions arrived.
                        var v = this.Accounts.FirstOrDefault(p => p.Product_No == item.Product_No && p.Exch_group_No == item.Exch_group_No && p.AssetAccoNo == item.AssetAccoNo && this.selectedContractCode.StockCode == item.Stock_code);
                        if (v != null)
                        {
                            bIn = true;
                            break;
                        }
                    }

                    if (bIn) DoUpdateData();
                }, "InStockTradingDataCenter_OnPositionRecevied");
            }
        }

        private void InStockTradingDataCenter_OnPositionUpdated(StockPositionInfoModel obj)
        {
            if (this.SelectedContractCode == null)
            {
                return;
            }
            myDispatachInvoke(() =>
            {
                // Recalculates totals and grid aggregates, but not order quantities.
                var v = this.Accounts.FirstOrDefault(p => p.Product_No == obj.Product_No && p.Exch_group_No == obj.Exch_group_No && p.AssetAccoNo == obj.AssetAccoNo && this.selectedContractCode.StockCode == obj.Stock_code);
                if (v != null)
                {
                    DoUpdateData();
                }
            }, "InStockTradingDataCenter_OnPositionUpdated");
        }

        private void InAccountDataCenter_OnAccountForQueryUpdated(Commom.Enums.ClientType clienttype, AccountModel obj, bool result, string errorinfo)
        {
            // Only successful replies raised for this window's client type with a non-null account
            // are handled.
            if (result && clienttype == ThisClientType && obj != null)
            {
                myDispatachInvoke(() =>
                {
                    var account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                    if (account != null)
                    {
                        this.DoUpdateData();
                    }
                }, "InAccountDataCenter_OnAccountForQueryUpdated");
            }
        }

        private void InStockTradingDataCenter_OnStockPositionForQueryUpdate(Commom.Enums.ClientType clienttype, StockPositionInfoModel obj, bool result, string errorinfo)
        {
            if (result && clienttype == ThisClientType && obj != null)
            {
                myDispatachInvoke(() =>
                {
                    var account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                    if (account != null)
                    {
                        this.DoUpdateData();
                    }
                }, "InStockTradingDataCenter_OnStockPositionForQueryUpdate");
            }
        }

        private void InStockAccountDataCenter_OnAllAccountForQueryUpdated(Commom.Enums.ClientType clientType,
            List<AccountModel> ResultList, bool IsSuccess, string ReqInfo)
        {
            // Replies for other client types are ignored. The first and second result markers are
            // recorded as separate flags.
            if (clientType != ThisClientType)
            {
                return;
            }
            if (clientType == ThisClientType && ResultList != null && IsSuccess)
            {
                // Only REQ_CHASH_SECOND is needed for the recalculation in DoCalcAfterQuery.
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
                    bool bin = false;
                    foreach (var obj in ResultList)
                    {
                        if (this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No
                            && p.AssetAccoNo == obj.AssetAccoNo) != null)
                        {
                            bin = true;
                        }
                    }
                    if (bin)
                    {
                        DoUpdateData();
                    }
                    DoCalcAfterQuery();
                }, "InStockAccountDataCenter_OnAllAccountForQueryUpdated");
            }
        }

        private void InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate(Commom.Enums.ClientType clientType, List<StockPositionInfoModel> ResultList, bool IsSuccess, string ReqInfo)
        {
            myDispatachInvoke(() =>
            {
                if (this.SelectedContractCode == null)
                {
                    return;
                }
                if (clientType == ThisClientType && IsSuccess)
                {
                    // Replies that arrive while no code is selected are returned from above
                    // without being counted.
                    CalcAccountCount++;
                    // Waits for twice as many successful replies as queries were sent. For
                    // example, three selected accounts queried after sending need six replies.
                    if (CalcAccountCount >= QuerySendCount * 2)
                    {
                        REQ_POSITION = true;
                        DoCalcAfterQuery();
                    }
                }
            }, "InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate");
        }

        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            if (obj == null)
            {
                return;
            }

            foreach (var item in obj)
            {
                // Only the maintenance guarantee ratio is updated; quantities are not
                // recalculated.
                var account = Accounts.FirstOrDefault(o => o.Product_No == item.Product_No && o.AssetAccoNo == item.AssetAccoNo && o.Exch_group_No == item.Exch_group_No);
                if (account != null)
                {
                    account.MaintainingGuaranteeRatio = item.KeepGuaranteeRatio;
                }
            }
        }

        private void DoCalcAfterQuery()
        {
            // Recalculates after a send only when the second cash reply and every position reply
            // have arrived and a code is still selected.
            if (REQ_CHASH_SECOND && REQ_POSITION && this.SelectedContractCode != null)
            {
                DoChangeAsync(null);
            }
        }

        /// <summary>
        /// 首次返回
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            // The list is walked without a null check, unlike the single-update handler below.
            foreach (var item in obj)
            {
                UpdateRzrqPosiLiabilityInfo(item);
            }
        }

        /// <summary>
        /// 更改
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                UpdateRzrqPosiLiabilityInfo(obj);
            }
        }

        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            var info = this.Accounts.FirstOrDefault(o => o.AssetAccoNo == item.asset_acco_no && o.Exch_group_No == item.exch_group_no && o.Product_No == item.pd_no);

            if (info != null)
            {
                // A financing row causes the whole debt_type 1 sum for the account to be
                // recomputed, raised to 0 if negative, rather than adding just this row.
                if (item.debt_type == 1)
                {
                    info.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().Where(o => o.debt_type == 1 && o.asset_acco_no == info.AssetAccoNo && o.pd_no == info.Product_No && o.exch_group_no == info.Exch_group_No).Sum(p => p.fina_order_can_return);
                    info.FinancingLiabilities = info.FinancingLiabilities < 0 ? 0 : info.FinancingLiabilities;
                }
                else if (this.SelectedContractCode != null
                    && this.SelectedContractCode.Exchange_no == item.exch_no
                    && this.SelectedContractCode.StockCodeNo == item.stock_code_no
                    && this.SelectedContractCode.StockCode == item.stock_code)
                {
                    // A security-loan row changes MarginDebt only when it matches the selected
                    // code. Neither branch recalculates order quantities.
                    info.MarginDebt = item.loan_order_can_return;
                }
            }
        }
        #endregion 查询返回事件处理

        #region cmd命令

        #region 设置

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

        private void DoSetParam()
        {
            DirectRepaymentVoucherOrderParamDlgViewModel vm = new DirectRepaymentVoucherOrderParamDlgViewModel();
            bool? bl = ShowDialog<DirectRepaymentVoucherOrderParamDlgView>(vm);
            if (bl == true)
            {
                // After the dialog is confirmed, only these values and the shortcuts are loaded
                // again; other options are read from ConfigCenter each time they are used.
                st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
                st.ContiAutoCalc = ConfigCenter.Instance.GetConfigBool(configtype, "ContiIsAutoCalc", false);
                InitKJParam();
            }
        }

        private ICommand setParamCommand;
        #endregion 设置

        #region 试算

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
            // Recalculates every row's quantity from the current Volume without changing any
            // selection.
            this.DoChangeAsync(null);
        }

        private ICommand qtyCalcCommand;
        #endregion 试算

        #region 下单

        /// <summary>
        /// 判断是否可以下单
        /// </summary>
        /// <returns></returns>
        public bool ValidateControl()
        {
            // Returns true when the order cannot go ahead, after alerting the user. Coupon mode
            // needs a code; repayment mode does not.
            if (IsDirectCouponChecked && this.SelectedContractCode == null)
            {
                Alert("请先选择一个代码！");
                return true;
            }

            // A group is needed in both modes.
            if (AccountGroupInfo == null)
            {
                Alert("请先选择账户组！");
                return true;
            }
            return false;
        }

        /// <summary>
        /// 订单确认返回是否超过信用额度
        /// </summary>
        private bool fromrisk = false;

        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // The Telerik DelegateCommand passes the command parameter to DoOK, which does
                    // not use it.
                    okCommand = new Telerik.Windows.Controls.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }

        private ICommand okCommand;

        private void DoOK(object obj)
        {
            // The AppSettings value "1" blocks sending. A missing key reads as null and does not
            // block.
            if (ConfigurationManager.AppSettings["DirectRepayment"] == "1")
            {
                Alert("直接还款还券业务暂不支持！");
                return;
            }
            if (ValidateControl())
            {
                return;
            }

            // At least one selected row must have a positive OrderQty.
            if (Accounts.Where(p => p.IsSelect && p.OrderQty > 0).Count() <= 0)
            {
                Alert("订单下单数量为0！");
                return;
            }

            List<MultiRzrqOrderModel> sendOrderInfos = new List<MultiRzrqOrderModel>();
            int sendId = 0;

            int OperatorID = 0;
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            if (operatorInfo != null)
            {
                // A batch number of 0 stops the send. If no operator is returned, the batch number
                // stays 0 and sending goes on.
                OperatorID = operatorInfo.GetOrderBatchNo();
                if (OperatorID == 0)
                {
                    Alert("调用获取批号接口失败");
                    return;
                }
            }
            // The direction is 14 for repayment. For coupon mode it is 26 when IsSpecial is set,
            // otherwise 15.
            int strOrderDir = IsDirectRepaymentChecked ? 14 : (IsSpecial ? 26 : 15);
            // SendId counts from 1 in row order and travels with each request as StrTag.
            foreach (var item in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty) > 0))
            {
                if (item.IsSelect)
                {
                    sendId++;
                    MultiRzrqOrderModel info = new MultiRzrqOrderModel();
                    info.SendId = sendId;
                    info.Product_No = item.Product_No;
                    info.Exch_group_No = item.Exch_group_No;
                    info.AssetAccoNo = item.AssetAccoNo;
                    info.Order_dir = strOrderDir;
                    info.OrderBatchNo = OperatorID;
                    info.Order_qty = Math.Abs(item.OrderQty);
                    info.Product_Name = item.Product_Name;
                    info.Asset_Acco_name = item.AssetAccoName;
                    info.Exch_group_name = item.ExchGroupName;
                    // The name is empty when no code is selected, as can happen in repayment mode.
                    info.StockName = SelectedContractCode == null ? "" : SelectedContractCode.StockName;
                    info.OrderMsg = "订单正在发送中。。。";

                    if (IsDirectRepaymentChecked)
                    {
                        // Cash repayment sends under the fixed code zjhk01 of market 1. Its code
                        // number is looked up there, and 0 is used if it is not found.
                        info.Exchange_no = 1;
                        info.StockCode = "zjhk01";
                        info.StockCodeNo = DataCenter.DC.CodeDC.Ins.FastFindFirst(1, "zjhk01")?.CodeInfo?.CodeNo ?? 0;
                    }
                    else
                    {
                        info.Exchange_no = SelectedContractCode == null ? 0 : SelectedContractCode.Exchange_no;
                        info.StockCode = SelectedContractCode == null ? "" : SelectedContractCode.StockCode;
                    }

                    sendOrderInfos.Add(info);
                }
            }

            if (sendOrderInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可下单的账户！");
                    return;
                }));
                return;
            }

            // With confirmation on (the default), the orders go to the confirmation dialog for the
            // current mode instead of SendOrderInfo, and this window's counters are not reset on
            // that path.
            if (!fromrisk && ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                if (IsDirectRepaymentChecked)
                {
                    DirectRepaymentOrderConfirmViewModel vm = new DirectRepaymentOrderConfirmViewModel();
                    vm.ShowOrderInfoRsps(sendOrderInfos);
                    ShowDialog<DirectRepaymentOrderConfirmView>(vm);
                }
                else
                {
                    DirectVoucherOrderConfirmViewModel vm = new DirectVoucherOrderConfirmViewModel();
                    vm.ShowOrderInfoRsps(sendOrderInfos);
                    // ValidateControl has already made sure that coupon mode has a selected code.
                    vm.StockCode = this.SelectedContractCode.StockCode;
                    vm.StockName = this.SelectedContractCode.StockName;
                    vm.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", this.SelectedContractCode.Exchange_no.ToString());
                    ShowDialog<DirectVoucherOrderConfirmView>(vm);
                }
            }
            else
            {
                //对数据进行打乱
                List<MultiRzrqOrderModel> newsendOrderInfo = new List<MultiRzrqOrderModel>();
                // Each order is inserted at a random position from 0 to the current count. For
                // example, A, B, C: A goes to 0; B to Next(2) = 0, giving B, A; C to Next(3) = 1,
                // giving B, C, A.
                Random ran = new Random((int)DateTime.Now.Ticks);
                newsendOrderInfo.Clear();
                foreach (MultiRzrqOrderModel item in sendOrderInfos)
                {
                    newsendOrderInfo.Insert(ran.Next(newsendOrderInfo.Count + 1), item);
                }

                // Counters are reset before sending, so CheckSendCompleted only counts this batch.
                TotalCount = 0;
                FailCount = 0;
                SucessCount = 0;
                ErrorMsg = "";

                //发送订单
                SendOrderInfo(newsendOrderInfo);
            }

            // fromrisk is cleared after every attempt, so the next DoOK reads the confirmation
            // setting again.
            fromrisk = false;

            // The code and quantity are cleared right after sending or after the dialog, without
            // waiting for replies.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
            {
                this.CodeText = "";
                this.SelectedContractCode = null;
            }
            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", false))
            {
                this.Volume = 0;
            }

            // Focus is sent back to the code box through the dispatcher.
            Dispatcher.Invoke(new Action(() =>
            {
                ControlFocusEvent(StockCodeBox);
            }));
        }

        private int TotalCount = 0;
        private int SucessCount = 0;
        private int FailCount = 0;

        private void SendOrderInfo(List<MultiRzrqOrderModel> sendOrderInfos)
        {
            // TotalCount is set before any send, so replies that arrive during the loop do not
            // count the batch as done too early.
            TotalCount = sendOrderInfos.Count;
            // Cleared for each batch, so CheckSendCompleted can run its steps once per batch.
            sendCompleted = 0;
            foreach (var item in sendOrderInfos)
            {
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                // Each request is built from the operator's common DTO, and the menu number is
                // looked up from its function code.
                var req = new ReqFunctdsecuL_4_130DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "83";//合法委托
                req.exch_group_no = item.Exch_group_No;
                req.asset_acco_no = item.AssetAccoNo;
                // Exchange and stock code are read from the per-order values set in DoOK, so cash
                // repayment uses its fixed code.
                req.exch_no = item.Exchange_no;
                req.stock_code = item.StockCode;
                req.order_dir = item.Order_dir;
                // Direction 14 sends the value as an amount in order_amt; other directions send it
                // as a quantity in order_qty.
                if (item.Order_dir == 14)
                {
                    req.order_amt = item.Order_qty;//统一使用股票张数，无论是沪市还是深市
                }
                else
                {
                    req.order_qty = item.Order_qty;//统一使用股票张数，无论是沪市还是深市
                }
                // The price is always 1.
                req.order_price = 1;
                req.order_batch_no = item.OrderBatchNo;
                // The tag carries SendId, so a reply can be matched to its row.
                req.StrTag = item.SendId.ToString();
                string strMsg = string.Empty;

                // A refused send is counted as a failure at once. An accepted send reports later
                // through Instance_OnReceviedCallBack.
                if (operatorInfo.TradeLogic.AsyncSend(req, ref strMsg, Instance_OnReceviedCallBack) == false)
                {
                    FailCount++;
                    ErrorMsg += "直接还款还券订单下达失败" + strMsg + Environment.NewLine;
                    Logger.Info("直接还款还券订单下达失败" + strMsg);
                }
            }
            // This check handles the case where every send failed at once and no reply will ever
            // arrive.
            CheckSendCompleted();
        }

        private int sendCompleted;

        public ICommand OKPreOrderCommand
        {
            get
            {
                if (okPreOrderCommand == null)
                {
                    okPreOrderCommand = new Telerik.Windows.Controls.DelegateCommand(DoPreOrderOK);
                }
                return okPreOrderCommand;
            }
        }

        private ICommand okPreOrderCommand;

        private void DoPreOrderOK(object obj)
        {
            // Conditional orders need the IsPreOrder permission.
            if (!ConfigDataCenter.IsPreOrder)
            {
                Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            if (ValidateControl())
            {
                return;
            }

            // Rows with any nonzero quantity are taken, with no batch number or shuffling.
            var newlist = Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty) > 0).ToList();
            if (newlist.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("订单下单数量为0！");
                    return;
                }));
                return;
            }

            var dlgconfirmViewModel = new ReturnSecuConfirmDlgViewModel();
            dlgconfirmViewModel.LoaderPreOrderInfos(newlist);
            // Cancelling the confirmation stops the whole operation.
            if (ShowDialog<ReturnSecuConfirmDlgView>(dlgconfirmViewModel) != true)
            {
                return;
            }
            // The feedback dialog raises OnSendOrderInfo to send. The handler is detached and the
            // field cleared after the dialog closes.
            prehintView = new ReturnSecuConfirmHintViewModel();
            prehintView.OnSendOrderInfo += SendPreOrderInfo;
            prehintView.TitilText = "条件单下达反馈";
            prehintView.ShowOrderInfoRsps(newlist, dlgconfirmViewModel.PreOrderList);
            ShowDialog<ReturnSecuConfirmHintView>(prehintView);
            prehintView.OnSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;
        }

        private void SendPreOrderInfo(List<RequesttdsecuL_4_156> sendOrderInfos)
        {
            // Runs on a task and sends each request synchronously in turn. Successes go to the
            // feedback dialog if it is still open, and failures go to the message log.
            Task.Factory.StartNew(() =>
            {
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                foreach (var item in sendOrderInfos)
                {
                    var res = CommServiceHelper.Ins[Channel.CLIENT].SyncExecute<ResponsetdsecuL_4_156>(item);
                    // A failed reply does not stop the loop; the rest of the requests are still
                    // sent.
                    if (res.IsSuccess)
                    {
                        if (prehintView != null)
                        {
                            prehintView.Instance_OnReceviedCallBack(item, res);
                        }
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(res.ErrorInfo);
                    }
                }
            });
        }

        /// <summary>
        /// QuerySendCount counts position queries sent after an order batch; CalcAccountCount
        /// counts their successful replies.
        /// </summary>
        private int CalcAccountCount = 0;
        private int QuerySendCount = 0;

        /// <summary>
        /// 委托应答--返回处理
        /// </summary>
        /// <param name="req"></param>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request before counting its result.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                SucessCount++;
            }
            else
            {
                FailCount++;
                ErrorMsg += "直接还款还券订单下达失败" + req.ErrorInfo + Environment.NewLine;
                Logger.Info("直接还款还券订单下达失败" + req.ErrorInfo);
            }
            CheckSendCompleted();
        }

        /// <summary>
        /// Runs the completion steps once, after every order has either failed at once or replied.
        /// </summary>
        private void CheckSendCompleted()
        {
            // Interlocked.Exchange sets sendCompleted to 1 and returns the old value, so only the
            // first caller to see the counts match goes on. For example, with TotalCount 3, one
            // send failure and two replies, the last reply passes and any later call returns.
            if (FailCount + SucessCount != TotalCount || Interlocked.Exchange(ref sendCompleted, 1) == 1)
            {
                return;
            }
            // The error summary is shown only once, when the last order has replied or failed at
            // once and at least one order has failed. FailCount also includes send failures
            // counted in SendOrderInfo, so both paths must add to TotalCount.
            if (FailCount > 0 && TotalCount == SucessCount + FailCount)
            {
                // The alert is queued on the dispatcher and does not block the reply thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Alert(ErrorMsg);
                }));
            }

            // Automatic recalculation after sending needs ContiAutoCalc, and none of clean_code,
            // clean_price or clean_qty may be set.
            if ((FailCount + SucessCount) == TotalCount)
            {
                int total = 0;
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    total++;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                {
                    total++;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", false))
                {
                    total++;
                }

                if (total == 0 && st.ContiAutoCalc)
                {
                    // Flags and counters are reset before the follow-up queries, so older replies
                    // do not complete this round.
                    AutoCalcAfterSendInit();

                    AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqMulitSecuCash(this.ThisClientType);
                    myDispatachInvoke(() =>
                    {
                        foreach (var item in this.Accounts.Where(p => p.IsSelect))
                        {
                            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPositionAffterOrder(this.ThisClientType, SelectedContractCode, item.Exch_group_No, item.Product_No);
                            // Each position query sent adds one to QuerySendCount; the position
                            // handler waits for twice that many replies.
                            QuerySendCount++;
                        }
                    }, "Instance_OnReceviedCallBack");
                }
                // The order summary is queried after every completed batch, whether or not
                // automatic recalculation runs.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            }
        }

        /// <summary>
        /// Set by the query-result handlers and read by DoCalcAfterQuery. REQ_CHASH_FIRST is only
        /// recorded.
        /// </summary>
        private bool REQ_CHASH_FIRST = false;
        private bool REQ_CHASH_SECOND = false;
        private bool REQ_POSITION = false;

        private void AutoCalcAfterSendInit()
        {
            // Called just before the follow-up queries are sent.
            REQ_CHASH_FIRST = false;
            REQ_CHASH_SECOND = false;
            REQ_POSITION = false;
            CalcAccountCount = 0;
            QuerySendCount = 0;
        }

        #endregion 下单

        #region 列显示顺序设置

        public void SetRadGridView(RadGridView grid)
        {
            // Stores the grid, applies the saved column layout under the "MultiRzrqOrderView" key
            // and attaches the filter handler.
            gridView = grid;
            GridFieldManager.InitGridField("MultiRzrqOrderView", gridView);
            SubViewingInfos();
        }

        /// <summary>
        /// 列设置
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
            // Edits the columns under the same key that SetRadGridView loads.
            GridParamDlgViewModel paramDataVM = new GridParamDlgViewModel("MultiRzrqOrderView", gridView);
            ShowDialog<GridParamDlgView>(paramDataVM);
        }

        private ICommand customColumnsCommand;
        #endregion

        #region 导出数据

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
            // Exports the grid with this view model as context.
            new GridViewExportHelper().Export(gridView, this);
        }
        RadGridView gridView;

        private ICommand _exportDataCommand;
        #endregion 导出数据

        #endregion cmd命令

        #region 初始化账户组信息

        private void InitAccountGroups()
        {
            // Only the first call builds groups; later calls return at once.
            if (isLoaded) return;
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

        private void GetUnitGroupInfos()
        {
            // Type-3 groups fetch their members asynchronously. A type-0 entry owned by the
            // logged-in operator becomes a personal group. InitAccountSum counts the type-3
            // groups, which the group selection waits for.
            var result = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetUnitInfos();
            InitAccountSum = result.Where(p => p.pd_account_group_type == 3).Count();
            if (result != null && result.Count > 0)
            {
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();

                //检验账户组中是否有个人账户！
                var ss = result.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(operatorInfo.OperatorAccount));
                // int.Parse throws when OperatorAccount is not a number. Without a personal group,
                // the all-accounts entry is added.
                if (ss == null || ss.Count() == 0)
                {
                    //添加全部账号到账户组
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // The all-accounts entry has GroupID 0 and OperatorID 0.
                        this.AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    }));
                }

                foreach (var info in result)
                {
                    if (info.pd_account_group_type == 3)
                    {
                        var Info = new AccountGroupInfoModel() { GroupID = info.group_no, AccountGroupName = info.group_name, OperatorID = info.OperatorID, index = info.Index };
                        Dispatcher.Invoke(new Action(() =>
                        {
                            //添加到账户组集合
                            this.AccountGroupInfos.Add(Info);
                        }));
                        // Requests the group's members, tagged with the group number; the reply
                        // goes to Reqc_OnReceviedCallBack.
                        ReqFuncpubL_19_72DTO req = new ReqFuncpubL_19_72DTO(operatorInfo.CommonDTO);
                        req.group_no = info.group_no;
                        req.StrTag = info.group_no.ToString();
                        string sMsg = string.Empty;
                        operatorInfo.TradeLogic.AsyncSend(req, ref sMsg, Reqc_OnReceviedCallBack);
                    }
                    else if (info.pd_account_group_type == 0 && info.opor_no == int.Parse(operatorInfo.OperatorAccount))
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            //不是VIP账户组，只有当账户类型为个人交易账户且账户是登录账户才加入账户组中
                            this.AccountGroupInfos.Add(new AccountGroupInfoModel()
                            {
                                GroupID = 0,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            });
                        }));
                    }
                }
                // Replaced with a copy stably sorted by index.
                this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(this.AccountGroupInfos.OrderBy(p => p.index));
                // With no type-3 groups the saved group is selected at once. Otherwise
                // Reqc_OnReceviedCallBack selects it after the last member reply.
                if (InitAccountSum == 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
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
                // With no group data, only the all-accounts entry is offered and selected.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                    if (AccountGroupInfo == null)
                    {
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    }
                }));
            }
        }

        private int InitAccountSum = 0;
        private int InitAccountCount;

        /// <summary>
        /// 查询账户组返回
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Reqc_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Only successful replies advance InitAccountCount, and the selection below waits
            // until it equals InitAccountSum.
            req.OnReceviedCallBack -= Reqc_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                InitAccountCount++;
                var results = UserClient.GetFuncpubL_19_72Models(req, unpacker);
                if (results != null && results.Count > 0)
                {
                    // The group is found by the group number of the first result, and all members
                    // are appended to that group.
                    var groups = AccountGroupInfos.Where(o => o.GroupID == results[0].group_no).ToList();
                    if (groups != null && groups.Count > 0)
                    {
                        var accountGroup = groups[0];
                        foreach (var result in results)
                        {
                            var detailInfo = new UnitGroupDetailModel(result);
                            accountGroup.DetailInfoDatas.Add(detailInfo);
                            var item = DataToNoMap.Instance.GetProductInfoByNo(result.pd_no);
                            if (item != null)
                            {
                                // Productname ends up as the product name of the last member whose
                                // product is known.
                                accountGroup.Productname = item.pd_name;
                            }
                        }
                    }
                }
                // The last expected reply selects the saved group by name, or the first group if
                // that name is gone.
                if (InitAccountCount == InitAccountSum)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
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
        /// 更新账户组数据
        /// </summary>
        /// <param name="UnitGroupInfos"></param>
        private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)
        {
            // Rebuilds the groups from pushed settings on the dispatcher. Members come from the
            // pushed details, so no member query is sent.
            Dispatcher.InvokeAsync(new Action(() =>
            {
                // Keeps the current group's identity, so it can be selected again after the list
                // is rebuilt.
                var temp = new AccountGroupInfoModel();
                if (accountGroupInfo != null)
                {
                    temp.AccountGroupName = this.accountGroupInfo.AccountGroupName;
                    temp.GroupID = this.accountGroupInfo.GroupID;
                    temp.OperatorID = this.accountGroupInfo.OperatorID;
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
                    //检验账户组中是否有个人账户！
                    var ss = UnitGroupInfos.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                    // As in GetUnitGroupInfos, the all-accounts entry is added only when the
                    // operator has no personal group.
                    if (ss == null || ss.Count() == 0)
                    {
                        //添加全部账户到账户组到全部账户
                        AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });
                    }

                    foreach (var info in UnitGroupInfos)
                    {
                        if (info.pd_account_group_type == 3)
                        {
                            // Member details are copied from the pushed data into the new entry.
                            var Info = new AccountGroupInfoModel() { GroupID = info.group_no, AccountGroupName = info.GroupName, OperatorID = info.OperatorID, index = info.Index };

                            if (info.DetailInfoDatas != null)
                            {
                                foreach (var detailInfo in info.DetailInfoDatas)
                                {
                                    Info.DetailInfoDatas.Add(detailInfo);
                                }
                            }
                            AccountGroupInfos.Add(Info);
                        }

                        else if (info.pd_account_group_type == 0)
                        {
                            // Here a type-0 entry is added without checking which operator owns
                            // it.
                            AccountGroupInfos.Add(new AccountGroupInfoModel()
                            {
                                GroupID = 0,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            });
                        }
                    }

                    this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(this.AccountGroupInfos.OrderBy(p => p.index));

                    // The group is selected again by GroupID only, so with several GroupID 0
                    // entries the first in index order wins. If the old group is gone this gives
                    // null, and the rows are left in place.
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault(o => o.GroupID == temp.GroupID);
                }
            }));
        }
        #endregion 初始化账户组信息

        #region 标的代码改变或委托价格发生变化,波动比例发生变化

        /// <summary>
        /// Holds only the last thread started; every initiative call starts a new one.
        /// </summary>
        private Thread newThread;

        private void do_thread_method(Object para)
        {
            // Unpacks the boxed arguments passed through ParameterizedThreadStart.
            paraStruct paras = (paraStruct)para;
            AllDateChange(paras.allselect, paras.initiative, paras.operatorfilter);
        }

        public void DoChangeAsync(bool? allselect, bool initiative = true, bool operatorfilter = false)
        {
            // With initiative each call runs on a new background thread, which does not keep the
            // process alive. Without it the work runs on the calling thread.
            if (initiative)
            {
                newThread = new Thread(new ParameterizedThreadStart(do_thread_method));
                paraStruct paras = new paraStruct();
                {
                    paras.allselect = allselect;
                    paras.initiative = initiative;
                    paras.operatorfilter = operatorfilter;
                }
                newThread.Priority = ThreadPriority.Normal;
                newThread.IsBackground = true;
                newThread.Start(paras);
            }
            else
            {
                // The synchronous path still passes initiative through, so DoCalcQty only
                // refreshes totals.
                AllDateChange(allselect, initiative, operatorfilter);
            }
        }

        private void AllDateChange(bool? allselect, bool initiative, bool operatorfilter)
        {
            myDispatachInvoke(() =>
            {
                // null keeps the current selections; a value selects or deselects rows.
                if (allselect.HasValue)
                {
                    // When the grid shows rows, only the visible rows change. Otherwise every row
                    // changes.
                    if (FiliterAccounts != null && FiliterAccounts.Count > 0)
                    {
                        var inter = Accounts.Intersect(FiliterAccounts);
                        foreach (var item in inter)
                        {
                            item.SetIsSelect(allselect.Value);
                        }
                    }
                    else
                    {
                        foreach (var item in accounts)
                        {
                            item.SetIsSelect(allselect.Value);
                        }
                    }
                }
                // Only initiative recalculations set per-row quantities.
                DoCalcQty(initiative);
            }, "AllDateChange");
        }

        private void DoCalcQty(bool initiative)
        {
            // A snapshot of the rows is taken, so the totals are computed over a fixed list.
            var newAccounts = new List<DirectRepaymentVoucherAccount>();
            myDispatachInvoke(() =>
            {
                newAccounts.AddRange(Accounts.ToList());
                Binding_Accounts2StockPositionInfosEx(newAccounts);

                // Totals must be current before SetParameter and CalcOneQty read them.
                SetParameter();

                // Unselected rows get 0. Selected rows get their minimum unit and their calculated
                // share.
                if (initiative)
                {
                    foreach (var item in newAccounts)
                    {
                        if (!item.IsSelect)
                        {
                            item.OrderQty = 0;
                        }
                        else
                        {
                            // The minimum unit is 1 when no code is selected.
                            item.OrderOtyMinUnit = this.SelectedContractCode == null ? 1 : this.SelectedContractCode.MinUnit;
                            item.OrderQty = CalcOneQty(item);
                        }
                    }

                    ReSetAllCheckBox();
                }
            }, "DoCalcQty");
        }

        public int GetTotalAccountCount()
        {
            // When the grid hides some rows, only selected visible rows count; otherwise all
            // selected rows count. Inside DoCalcQty, CalcOneQty has already used the count from
            // Binding_Accounts2StockPositionInfosEx before ReSetAllCheckBox calls this.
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
        /// 重新设置账户全选框状态
        /// </summary>
        public bool? ReSetAllCheckBox()
        {
            if (Accounts == null)
            {
                // Returns false without changing IsAllSelected.
                return false;
            }
            // For example, with 10 rows and 4 visible, 4 selected visible rows give true. Without
            // a filter, 10 selected give true, 0 give false and 3 give null.
            if (FiliterAccounts.Count != 0 && FiliterAccounts.Count != Accounts.Count && GetTotalAccountCount() == Accounts.Intersect(FiliterAccounts).Count())
            {
                IsAllSelected = true;
            }
            else if (GetTotalAccountCount() == Accounts.Count())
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

        public void DoUpdateData()
        {
            var newAccounts = new List<DirectRepaymentVoucherAccount>();
            // Copies the rows so the refresh works on a fixed list.
            newAccounts.AddRange(Accounts.ToList());
            try
            {
                Binding_Accounts2StockPositionInfosEx(newAccounts);
                // Grid aggregates are recomputed on the dispatcher after the totals change.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.gridView != null)
                    {
                        this.gridView.CalculateAggregates();
                    }
                }));
            }
            catch (Exception ex)
            {
                // Any error during the refresh is only logged at debug level.
                Logger.Debug(ex.Message);
            }
        }

        /// <summary>
        /// 计算每个账户的下单数量
        /// </summary>
        /// <param name="calcAccountInfo"></param>
        /// <returns></returns>
        private double CalcOneQty(DirectRepaymentVoucherAccount calcAccountInfo, bool IsAutoCalc = true)
        {
            // A row gets 0 when coupon mode has no code or when the row is not selected.
            if (IsDirectCouponChecked && this.SelectedContractCode == null)
            {
                return 0;
            }
            //设置属性判断是否启用
            if (!calcAccountInfo.IsSelect)
            {
                return 0;
            }
            if (IsDirectCouponChecked)
            {
                // minunit changes only in coupon mode; repayment keeps the last value, 100 at
                // first.
                minunit = this.SelectedContractCode.MinUnit;
            }

            // Reads the field, so an unset Volume counts as 0. A minimum unit of 0 becomes 100.
            double quantity = !this.volume.HasValue ? 0 : this.volume.Value;
            if (minunit == 0)
            {
                minunit = 100;
            }

            double qty = 0;
            // The type comes from SetParameter. Type 0, used before any allocation is chosen,
            // leaves qty at 0.
            switch (this.intallottype)
            {
                case 1:
                    if (TotalAccountCount > 0)
                    {
                        // Even split; for example, Volume 9000 over 3 counted rows gives 3000
                        // each.
                        qty = quantity / TotalAccountCount;
                    }
                    break;

                // Weight split; for example, WeightRatio 2 out of a total of 5 with Volume 1000
                // gives 400.
                case 2:
                    if (TotalWeightRatio != 0)
                        qty = calcAccountInfo.WeightRatio / TotalWeightRatio * quantity;
                    break;

                case 3:
                    //直接还款，负债金额比例
                    if (this.IsDirectRepaymentChecked)
                    {
                        // Debt split; for example, financing debt 2000 out of 8000 with Volume
                        // 4000 gives 1000. A zero total gives 0.
                        if (TotalAmtForRZRQ != 0)
                            qty = quantity * (calcAccountInfo.FinancingLiabilities / TotalAmtForRZRQ);
                    }
                    //直接还券，负债数量比例
                    else
                    {
                        // Coupon mode splits by security-loan debt in the same way.
                        if (TotalQtyForRZRQ != 0)
                            qty = quantity * (calcAccountInfo.MarginDebt / TotalQtyForRZRQ);
                    }
                    break;
            }

            double maxvalue = 0;

            // traderdir is 14 or 15 once SetParameter has run. The initial 8 falls through to
            // default and keeps qty.
            switch (this.traderdir)
            {
                // When the debt check is on, a row with financing debt below 0.000001 gets 0. The
                // cap is the smaller of the debt and Available. For example, debt 5000, available
                // 3000 and qty 4000 give a cap of 3000.
                case 14://直接还款
                    //负债金额检查
                    if (IsNeedCheckDebt(calcAccountInfo.Product_No) && calcAccountInfo.FinancingLiabilities < 0.000001)
                    {
                        qty = 0;
                    }
                    maxvalue = calcAccountInfo.FinancingLiabilities;
                    if (maxvalue > calcAccountInfo.Available)
                    {
                        maxvalue = calcAccountInfo.Available;
                    }
                    // The cap applies only when the product's check is on. enable_false_type 1,
                    // the default, trims to the cap; any other value sets 0.
                    if (IsNeedCheckAvailF(calcAccountInfo.Product_No) && qty > maxvalue)
                    {
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        {
                            qty = maxvalue;
                        }
                        else
                        {
                            qty = 0;
                        }
                    }
                    if (IsDirectCouponChecked)
                        qty = qty / minunit * minunit;
                    // Negative results become 0.
                    if (qty < 0)
                    {
                        qty = 0;
                    }
                    break;

                // When the debt check is on, a row with no security-loan debt gets 0. Otherwise
                // the cap is the smaller of MarginDebt and Order_available_qty, trimmed or zeroed
                // as in repayment mode.
                case 15://直接还券  卖出  按照数量
                    //负债数量检查
                    if (IsNeedCheckDebt(calcAccountInfo.Product_No) && calcAccountInfo.MarginDebt < 0.000001)
                    {
                        qty = 0;
                    }
                    else
                    {
                        maxvalue = calcAccountInfo.MarginDebt;
                        if (maxvalue > calcAccountInfo.Order_available_qty)
                        {
                            maxvalue = calcAccountInfo.Order_available_qty;
                        }
                        if (IsNeedCheckAvailF(calcAccountInfo.Product_No) && qty > maxvalue)
                        {
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            {
                                qty = maxvalue;
                            }
                            else
                            {
                                qty = 0;
                            }
                        }
                        // Whole lots are kept unless the remainder matches the available
                        // quantity's remainder. With minunit 100 and 1050 available, 730 becomes
                        // 700 and 1050 stays 1050. With 1000 available, 250 becomes 200.
                        if (qty % minunit != calcAccountInfo.Order_available_qty % minunit)
                        {
                            qty = (long)(qty / minunit) * minunit;
                        }

                        if (qty < 0)
                        {
                            qty = 0;
                        }
                    }
                    break;

                default:
                    break;
            }
            return qty;
        }

        /// <summary>
        /// 刷新账户可用数量并汇总选中账户的权重、负债
        /// </summary>
        /// <param name="newAccounts"></param>
        private void Binding_Accounts2StockPositionInfosEx(List<DirectRepaymentVoucherAccount> newAccounts)
        {
            // Totals are summed in locals and written to the fields only after the loop.
            double totalWeightRatio = 0;
            double totalAvailableQty = 0;

            double totalQtyForRZRQ = 0;
            double totalAmtForRZRQ = 0;

            int countAccount = 0;

            if (newAccounts != null)
            {
                foreach (DirectRepaymentVoucherAccount item in newAccounts)
                {
                    // Every row's direction follows the current mode.
                    item.Direction = IsDirectRepaymentChecked ? 14 : 15;
                    //绑定可下单数量和报价
                    if (this.SelectedContractCode != null)
                    {
                        var info = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == this.SelectedContractCode.StockCodeNo && p.Exch_group_No == item.Exch_group_No && p.Product_No == item.Product_No && p.AssetAccoNo == item.AssetAccoNo
                                            && p.Exchange_no == this.SelectedContractCode.Exchange_no && p.Stock_code == this.SelectedContractCode.StockCode);
                        if (info != null)
                        {
                            item.Order_available_qty = info.Order_available_qty + info.Execution_unfrozen_qty + info.Execution_release_qty;
                        }
                        else
                        {
                            item.Order_available_qty = 0;
                        }
                    }
                    else
                    {
                        item.Order_available_qty = 0;
                    }

                    // Only selected rows count toward the totals, including rows hidden by a grid
                    // filter.
                    if (item.IsSelect)
                    {
                        totalWeightRatio += item.WeightRatio;
                        totalAvailableQty += item.Order_available_qty;

                        //全部参与流通券还款计算
                        totalQtyForRZRQ += item.MarginDebt;

                        //全部参与负债现金还款计算
                        totalAmtForRZRQ += item.FinancingLiabilities;
                        countAccount++;
                    }
                }
            }
            this.TotalWeightRatio = totalWeightRatio;
            this.TotalAvailableQty = totalAvailableQty;

            this.TotalQtyForRZRQ = totalQtyForRZRQ;
            this.TotalAmtForRZRQ = totalAmtForRZRQ;
            // Counts every selected row; ReSetAllCheckBox may later replace the count with the
            // visible selected count.
            this.TotalAccountCount = countAccount;
        }

        /// <summary>
        /// 参数设置
        /// </summary>
        private void SetParameter()
        {
            // With no allocation chosen, intallottype and traderdir keep their earlier values.
            if (AllotTypeInfo == null) return;
            intallottype = this.AllotTypeInfo.Qty_type;

            // traderdir is only ever 14 or 15, never 26; DoOK picks 26 by itself.
            traderdir = IsDirectRepaymentChecked ? 14 : 15;
        }

        /// <summary>
        /// intallottype starts at 0, which CalcOneQty turns into a zero quantity.
        /// </summary>
        private int intallottype = 0;
        /// <summary>
        /// 8 is replaced by the first SetParameter call.
        /// </summary>
        private int traderdir = 8;
        /// <summary>
        /// Shared between calls; only coupon mode updates it.
        /// </summary>
        private int minunit = 100;

        /// <summary>
        /// 负债不足时是否还款
        /// </summary>
        private bool IsNeedCheckDebt(int pd_no)
        {
            // Both the product's and the operator's busi_config_str must have '1' at position 47.
            try
            {
                // Any exception, such as an unknown product or a short string, is caught and
                // returns false, so the debt check is skipped.
                bool active = DataToNoMap.Instance.GetProductInfoByNo(pd_no).busi_config_str[47] == '1';
                bool self = OperatorManager.Instance.GetOperatorInfo().Busi_config_str[47] == '1';
                return active && self;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// 负债可用不足时是否还款
        /// </summary>
        /// <returns></returns>
        private bool IsNeedCheckAvailF(int pd_no)
        {
            try
            {
                // Only the product's flag at position 49 is read, and an exception also returns
                // false.
                bool active = DataToNoMap.Instance.GetProductInfoByNo(pd_no).busi_config_str[49] == '1';
                return active;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Carries DoChangeAsync's arguments to the thread start as a single boxed object.
        /// </summary>
        private struct paraStruct
        {
            public bool? allselect;
            public bool initiative;
            public bool operatorfilter;
        }
        #endregion
    }
}

/*
 * Keeps a multi-account futures order entry model in step with account data, and restores its
 * saved entry settings. The constructor subscribes to client-wide events and to data-change feeds
 * for account groups, capital, positions, exchange groups and products. Each feed handler queues
 * its work on the work dispatcher under this plugin's id, copies matching values onto the entries
 * of Accounts, and then calls DoUpdateData. Init must run after construction: it builds the price
 * and investment-type lists, loads the setup template and shortcut ratios from configuration,
 * applies the saved direction and lock flags, and only then marks the model loaded.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using TradeBase;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        #region 构造函数
        public int ModelCount;
        /// <summary>
        /// Tokens returned by the constructor's DataChangedHelper subscriptions. The account group,
        /// exchange group and product feeds are keyed by FilterData.UserID, and the capital and
        /// position feeds by FilterData.AssetNo.
        /// </summary>
        SubscriptionToken AccountGroupToken;

        SubscriptionToken CapitalToken;

        SubscriptionToken PosiToken;
        SubscriptionToken ExchGroupToken;
        SubscriptionToken ProductToken;
        /// <summary>
        /// Last-used quantity types for each direction, filled by InitLastType from configuration
        /// with 0 as the fallback.
        /// </summary>
        private int _buyOpenLastQtyType;
        private int _buyCloseLastQtyType;
        private int _sellOpenLastQtyType;
        private int _sellCloseLastQtyType;
        /// <summary>
        /// While true, UnSelectedShortCuts leaves the five shortcut-ratio selections untouched.
        /// </summary>
        private bool isShortCutSetVolume;
        private bool resetcalc;
        private bool _isOrderWayBullBear;
        private double marginRatioPrefer;
        private System.Windows.Visibility crossButtonVisibility;
        private CodeInfo _selectedContractCode;
        private AccountGroupInfoModel accountGroupInfo;
        private Timer timer;
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        private int _oldIndex = -1;
        private double _currentDenominator = 1d;
        private System.Windows.Visibility visibleColseToday = System.Windows.Visibility.Collapsed;
        private int? shiftValue = 0;
        private double? price = 0d;
        /// <summary>
        /// Fixed at construction and passed to every WorkDispatcher.BeginInvoke in this file, so
        /// all data-change work of one instance is queued under a single id.
        /// </summary>
        public int PluginID { get; }
        public MultiFutuOrderInputViewModel()
        {
            // Assigned before any subscription below, so every data-change handler already has an
            // id to queue its work under.
            PluginID = CalculateHelper.GetPluginId();
           
            // Stays false until Init finishes its last step.
            isLoaded = false;
            // A fresh GUID string per instance, so this name never matches the one held by another
            // instance.
            DFKRadioButtonGroupName = System.Guid.NewGuid().ToString();
            // Prism event-aggregator subscriptions: whenever any part of the client publishes one
            // of these message types, the handler named in the call runs on this instance.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Subscribe(SortAccounts);
            EventAggregator.GetEvent<PubSubEvent<SelectedFutuMultOrderCustonQuotationArgs>>().Subscribe(SetSelectContrctBySelectCustonQuo);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuPositionEventArgs>>().Subscribe(CalcByDoubleClickPosiInfo);

            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            crossButtonVisibility = System.Windows.Visibility.Hidden;

            // User-keyed feeds cover groups, exchange groups and products; asset-keyed feeds cover
            // capital and positions.
            AccountGroupToken = DataChangedHelper.Subscribe<DataCenter.Data.AccountGroupData>(FilterData.UserID, AccountGroupDataChanged);
            CapitalToken = DataChangedHelper.Subscribe<DataCenter.Data.CapitalData>(FilterData.AssetNo, CapitalChanged);
            PosiToken = DataChangedHelper.Subscribe<DataCenter.Data.FutuPosiData>(FilterData.AssetNo, PosiDataChanged);
            ExchGroupToken = DataChangedHelper.Subscribe<DataCenter.Data.ExchGroupData>(FilterData.UserID, ExchGroupDataChanged);
            ProductToken = DataChangedHelper.Subscribe<DataCenter.Data.ProductData>(FilterData.UserID, ProductDataChanged);

            // Removing the handler before adding it means this instance's handler is attached to
            // the position-profit event at most once.
            DataCenter.PositionHelper.FutuPositionHelper.PositionProfitUpdate -= FutuPositionHelper_PositionProfitUpdate;
            DataCenter.PositionHelper.FutuPositionHelper.PositionProfitUpdate += FutuPositionHelper_PositionProfitUpdate;


            // Both order lists are created here, so later code can add to them without a null
            // check.
            orderConfirmInfos = new List<OrderInfoRsp>();
            sendOrderInfos = new List<OrderInfoRsp>();

            // Hooks the base filter callback to filterOperator, which reruns ItemIsSelectedChange
            // with null arguments whenever a filter is applied.
            FilterOperator += filterOperator;
        }

        /// <summary>
        /// Copies exchange-group NAV figures onto every account whose product number and exchange
        /// group number match an incoming record. If any account changed, it refreshes once.
        /// </summary>
        private void ExchGroupDataChanged(DataChangedEventArgs<ExchGroupData> exchGroupData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // The null checks run when the queued work executes, not when the event arrives,
                // so they see the Accounts value at that later moment.
                if (Accounts == null || exchGroupData == null || exchGroupData.Datas == null)
                {
                    return;
                }

                bool isNeedUpdateData = false;
                foreach (var account in Accounts)
                {
                    // Only the first matching record is used for each account; any later
                    // duplicates for the same pair are ignored.
                    var o = exchGroupData.Datas.FirstOrDefault(p => p.PdNo == account.AccountInfo.Product_No && p.No == account.AccountInfo.Exch_group_No);
                    if (o != null)
                    {
                        account.AccountInfo.NAV = o.Nav.nav_asset;
                        account.AccountInfo.BeginNAV = o.Nav.begin_NAV;
                        account.AccountInfo.BeginEvaluNAVAsset = o.Nav.begin_evalu_nav_asset;
                        // Total assets are NAV plus financing debt plus loan debt; for example
                        // 1000 + 200 + 50 gives 1250.
                        account.AccountInfo.AllAsset = o.Nav.nav_asset + o.Nav.total_fina_debt + o.Nav.total_loan_debt;
                        isNeedUpdateData = true;
                    }
                }

                // DoUpdateData runs once per batch, not once per matched account, and is skipped
                // when no account matched.
                if (isNeedUpdateData)
                {
                    DoUpdateData();
                }

            });
        }

        /// <summary>
        /// Applies capital records to accounts. A record must match the account on product,
        /// exchange group and asset account numbers before UpdateCpital copies it in.
        /// </summary>
        private void CapitalChanged(DataChangedEventArgs<CapitalData> capitalData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null)
                {
                    return;
                }

                bool isNeedUpdateData = false;
                foreach (var account in Accounts)
                {
                    var o = capitalData.Datas.FirstOrDefault(p => p.GetAccount().Product.No == account.AccountInfo.Product_No && p.GetAccount().ExchGroup.No == account.AccountInfo.Exch_group_No && p.GetAccount().AssetAccount.No == account.AccountInfo.AssetAccoNo);
                    if (o != null)
                    {
                        account.AccountInfo.UpdateCpital(o);
                        isNeedUpdateData = true;
                    }

                }

                // Only a batch that touched at least one account triggers DoUpdateData.
                if (isNeedUpdateData)
                {
                    DoUpdateData();
                }
            });
        }

        /// <summary>
        /// Applies futures position records to accounts that already hold a contract code. A record
        /// must match all three account numbers plus that contract code.
        /// </summary>
        private void PosiDataChanged(DataChangedEventArgs<FutuPosiData> posiData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null)
                {
                    return;
                }

                bool isNeedUpdateData = false;
                foreach (var account in Accounts)
                {
                    // An account with contract code number zero is skipped; later accounts are
                    // still updated.
                    if (account.FutuPositionInfo.Contract_code_no == 0)
                    {
                        continue;
                    }

                    // The null checks on GetAccount() and Code come before their members are read,
                    // so records lacking either are passed over rather than matched.
                    var o = posiData.Datas.FirstOrDefault(p => p.GetAccount() != null &&
                    p.GetAccount().Product.No == account.AccountInfo.Product_No &&
                    p.GetAccount().ExchGroup.No == account.AccountInfo.Exch_group_No &&
                    p.GetAccount().AssetAccount.No == account.AccountInfo.AssetAccoNo && p.Code != null &&
                    p.Code.CodeInfo.CodeNo == account.FutuPositionInfo.Contract_code_no);
                    if (o != null)
                    {
                        isNeedUpdateData = true;

                        account.FutuPositionInfo.Update(o);
                    }
                }

                if (isNeedUpdateData)
                {
                    DoUpdateData();
                }
            });
        }

        /// <summary>
        /// Copies product-level NAV values onto accounts by product number alone, so every account
        /// of one product receives the same three values.
        /// </summary>
        private void ProductDataChanged(DataChangedEventArgs<ProductData> productData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (Accounts == null)
                {
                    return;
                }

                foreach (var account in Accounts)
                {
                    var o = productData.Datas.FirstOrDefault(p => p.No == account.AccountInfo.Product_No);
                    if (o != null)
                    {
                        account.AccountInfo.Pd_Nav = o.Nav.nav_asset;
                        account.AccountInfo.PD_Evalu_Nav_Asset = o.Nav.evalu_nav_asset;
                        account.AccountInfo.PD_Begin_Evalu_Nav_Asset = o.Nav.begin_evalu_nav_asset;
                    }
                }
                // Unlike the other feed handlers, this refresh runs for every batch once Accounts
                // is non-null, even when no account matched.
                DoUpdateData();

            });
        }


        /// <summary>
        /// Merges incoming account groups into the group list. Group details may be replaced or
        /// added, and the list and current selection are republished only when the current group
        /// changed or none is selected.
        /// </summary>
        private void AccountGroupDataChanged(DataChangedEventArgs<AccountGroupData> accountGroupData)
        {
            // This check happens before queuing, so a null batch never reaches the dispatcher.
            if (accountGroupData == null)
            {
                return;
            }

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // The current group's id is captured up front. The value 0 stands for both the
                // "all" group and the case where no group is selected.
                int groupID = AccountGroupInfo != null ? AccountGroupInfo.GroupID : 0;

                bool isNeedInvoke = false;
                // Working on a copy lets new groups be added without touching the bound
                // collection. Existing entries in the copy are the same objects, however, so edits
                // made to them below take effect on the current collection at once.
                var groups = accountGroupInfos == null ? new List<AccountGroupInfoModel>() : accountGroupInfos.ToList();
                foreach (var Group in accountGroupData.Datas)
                {

                    // A group matches by id or, for the all-accounts group, by name. This lets the
                    // "all" entry, whose id is 0 here, pair up with an incoming record carrying a
                    // different number.
                    var gi = groups.FirstOrDefault(p => p.GroupID == Group.GroupNo || (p.AccountGroupName == Group.GroupName && Group.GroupName == "全部账号"));

                    if (gi == null)
                    {
                        // Only child-customer and all-type groups create new entries. An all-type
                        // group is stored with id 0 whatever its incoming number.
                        if (Group.AccountGroupType == Convert.ToInt32(AccountGroupType.ChildCustomer) ||
                          Group.AccountGroupType == Convert.ToInt32(AccountGroupType.All))
                        {
                            AccountGroupInfoModel temGroup = new AccountGroupInfoModel()
                            {
                                GroupID = Group.AccountGroupType == Convert.ToInt32(AccountGroupType.ChildCustomer) ? Group.GroupNo : 0,
                                AccountGroupName = Group.GroupName
                            };
                            if (Group.DetailInfoDatas != null)
                            {
                                // Example: with group 5 selected, an incoming group numbered 5
                                // that carries details sets the flag, so the list and selection
                                // are rebuilt below.
                                if (groupID == Group.GroupNo)
                                {//如果是当前账号组 需要刷新账号组按钮
                                    isNeedInvoke = true;
                                }
                                foreach (var detail in Group.DetailInfoDatas)
                                {
                                    var tempDetail = new UnitGroupDetailModel(detail);
                                    temGroup.DetailInfoDatas.Add(tempDetail);
                                }

                            }
                            groups.Add(temGroup);
                        }
                    }
                    else
                    {
                        gi.AccountGroupName = Group.GroupName;
                        if (Group.DetailInfoDatas != null)
                        {
                            if (groupID == Group.GroupNo)
                            {//如果是当前账号组 需要刷新账号组按钮
                                isNeedInvoke = true;
                            }

                            // Details are replaced wholesale rather than merged, so any detail
                            // missing from the incoming record disappears.
                            gi.DetailInfoDatas = new List<UnitGroupDetailModel>();
                            foreach (var detail in Group.DetailInfoDatas)
                            {
                                var tempDetail = new UnitGroupDetailModel(detail);
                                gi.DetailInfoDatas.Add(tempDetail);
                            }
                        }
                    }



                }

                // Groups added to the copy reach AccountGroupInfos only when this condition holds;
                // otherwise they exist only in the discarded copy.
                if (isNeedInvoke || AccountGroupInfo == null)
                {
                    Dispatcher.Invoke(() =>
                    {
                        // The rebuilt collection is sorted by each group's index before it
                        // replaces the old one.
                        AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(groups.OrderBy(p => p.index));
                        // The previous selection is restored by id. If no group with that id
                        // remains, AccountGroupInfo becomes null.
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault(o => o.GroupID == groupID);

                    });
                }

                // Refreshes after every non-null batch, whether or not the group list was
                // republished.
                DoUpdateData();
            });
        }



        #endregion

        #region 过滤操作
        /// <summary>
        /// Reruns the selection-change logic with no sender or arguments, recomputing whatever
        /// depends on which accounts pass the filter.
        /// </summary>
        public void filterOperator()
        {
            ItemIsSelectedChange(null, null);
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Sets up entry state in a fixed order. The price list and shortcuts come first; then the
        /// template loaded from the server drives account groups, direction, quantity types and
        /// locks. The flag that allows quantity calculation is set last.
        /// </summary>
        public void Init()
        {
            #region 设置输入模式(ClientType判断)
            // A PB system enters order time as date plus time; every other client picks a date
            // only.
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
            #endregion

            #region 初始化价格类型
            InitPriceType();
            #endregion

            InitKJParam();
            InitBtnContent();


            // Replaces the default template created with the field, so every st value read after
            // this point comes from the server copy.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            // An empty group name falls back to the all-accounts literal, so InitAccountGroups
            // always has a group name to look for.
            if (string.IsNullOrEmpty(st.AccountGroupName))
                st.AccountGroupName = "全部账号";
            IsShowPankou = st.IsShowPankou;
            IsLockAllot = st.IsLockAllot;
            // Overrides the template value with the stored configuration flag, which defaults to
            // true when absent.
            st.IsAllSelected = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);//是否勾选仅选择账户
            // Runs only after st is loaded and its group name defaulted, because group setup reads
            // them.
            InitAccountGroups();

            //获取上次选择买卖方向
            InitLastType();
            // Saved directions 1 to 8 select buy open, buy close, buy close today, sell open, sell
            // close, sell close today, long aim ratio and short aim ratio in that order. Any other
            // value, including 0, selects buy open.
            switch (st.Dir)
            {
                case 1:
                    IsSelectBuyOpen = true;
                    break;
                case 2:
                    IsSelectBuyClose = true;
                    break;
                case 3:
                    IsSelectBuyCloseToday = true;
                    break;
                case 4:
                    IsSelectSellOpen = true;
                    break;
                case 5:
                    IsSelectSellClose = true;
                    break;
                case 6:
                    IsSelectSellCloseToday = true;
                    break;
                case 7:
                    IsSelectLongAimRatio = true;
                    break;
                case 8:
                    IsSelectShortAimRatio = true;
                    break;
                default:
                    IsSelectBuyOpen = true;
                    break;
            }

            //设置默认选择的量类型
            QtyInfosInit();

            //设置锁定
            IsLockAccount = st.IsLockAccount;
            IsLockQtyType = st.IsLockQtyType;
            IsLockDir = st.IsLockDir;
            // DFKShowType 1 selects block display; any other value selects list display. The two
            // flags are always set as opposites.
            BlockIsChecked = st.DFKShowType == 1 ? true : false;
            ListIsChecked = !BlockIsChecked;
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Subscribe(UpDateAccountGroups);

            List<OrderQtyTypeInfo> allInvestmentTypeInfos = new List<OrderQtyTypeInfo>();
            allInvestmentTypeInfos.Add(new OrderQtyTypeInfo("投机", 1));
            allInvestmentTypeInfos.Add(new OrderQtyTypeInfo("套保", 2));
            allInvestmentTypeInfos.Add(new OrderQtyTypeInfo("套利", 3));
            // Investment types carry codes 1 to 3 (speculation, hedging, arbitrage), and the first
            // one, speculation, is preselected.
            AllInvestmentTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(allInvestmentTypeInfos);
            SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault();

            ShiftValue = st.ShiftValue;

            // The guard adds DoCalcQty to ActionAutoCalcQty on the first Init only, so calling
            // Init again never runs the calculation twice per trigger.
            if (isfirstinit)
            {
                isfirstinit = false;
                ActionAutoCalcQty += DoCalcQty;

            }

            // Set last, so code that checks isLoaded does not act while Init is still assigning
            // the properties above.
            isLoaded = true;
        }

        #region 价格类型
        /// <summary>
        /// 价格类型
        /// </summary>
        private void InitPriceType()
        {
            // Each entry's code is the cast InputPriceType value. List order matters, because
            // SetPriceType falls back to the first entry, the specified-price type.
            List<OrderQtyTypeInfo> tempInputPriceTypeInfo = new List<OrderQtyTypeInfo>();
            tempInputPriceTypeInfo.Add(new OrderQtyTypeInfo("指定价", (int)Commom.Enums.InputPriceType.SpecifiedPrice));
            tempInputPriceTypeInfo.Add(new OrderQtyTypeInfo("买一价", (int)Commom.Enums.InputPriceType.BestBuy));
            tempInputPriceTypeInfo.Add(new OrderQtyTypeInfo("卖一价", (int)Commom.Enums.InputPriceType.BestSell));
            tempInputPriceTypeInfo.Add(new OrderQtyTypeInfo("最新价", (int)Commom.Enums.InputPriceType.Newest));
            tempInputPriceTypeInfo.Add(new OrderQtyTypeInfo("跌停价", (int)Commom.Enums.InputPriceType.Floordown));
            tempInputPriceTypeInfo.Add(new OrderQtyTypeInfo("涨停价", (int)Commom.Enums.InputPriceType.Floorup));
            tempInputPriceTypeInfo.Add(new OrderQtyTypeInfo("昨结算价", (int)Commom.Enums.InputPriceType.Settlement));
            InputPriceTypeInfo = new ObservableCollection<OrderQtyTypeInfo>(tempInputPriceTypeInfo);
        }


        /// <summary>
        /// 设置价格类型
        /// </summary>
        private void SetPriceType(int dir)
        {
            // Both saved price types are read on every call, but only the one that fits the
            // direction is used.
            string buyPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type");
            string sellPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type");

            string inputPrice = "4";
            // Buy directions take the saved buy price type and sell directions the saved sell
            // type. The two aim-ratio directions and any unknown value keep the built-in code
            // string.
            switch (dir)
            {
                case (int)Commom.Enums.BuySellType.BuyOpen:
                case (int)Commom.Enums.BuySellType.BuyClose:
                case (int)Commom.Enums.BuySellType.BuyCloseToday:
                    inputPrice = buyPriceType;
                    break;
                case (int)Commom.Enums.BuySellType.SellOpen:
                case (int)Commom.Enums.BuySellType.SellClose:
                case (int)Commom.Enums.BuySellType.SellCloseToday:
                    inputPrice = sellPriceType;
                    break;
                case (int)Commom.Enums.BuySellType.LongAimClose:
                case (int)Commom.Enums.BuySellType.ShortAimClose:
                    inputPrice = "4";
                    break;
                default:
                    inputPrice = "4";
                    break;
            }
            // The match compares each entry's numeric code as text with the configured string. For
            // example, a saved value that equals no code, or that is null or empty, finds nothing,
            // and the first list entry is used instead.
            var priceType = InputPriceTypeInfo.FirstOrDefault(o => o.Qty_type.ToString() == inputPrice);
            if (priceType == null)
            {
                priceType = InputPriceTypeInfo.FirstOrDefault();
            }
            SelectedInputPrice = priceType;
        }
        #endregion

        #region 上次默认选择的QtyType
        /// <summary>
        /// Reads the last-used quantity type per direction. Each key falls back to 0 when it is
        /// absent from configuration.
        /// </summary>
        private void InitLastType()
        {
            _buyOpenLastQtyType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(configtype, "BuyOpenLastQtyType", 0);
            _buyCloseLastQtyType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(configtype, "BuyCloseLastQtyType", 0);
            _sellOpenLastQtyType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(configtype, "SellOpenLastQtyType", 0);
            _sellCloseLastQtyType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(configtype, "SellCloseLastQtyType", 0);
        }
        #endregion
        #endregion

        #region 快捷键

        /// <summary>
        /// True when any of the three buy directions is selected; sell and aim-ratio selections
        /// leave it false.
        /// </summary>
        bool IsSelectBuy
        {
            get
            {
                return IsSelectBuyClose || IsSelectBuyCloseToday || IsSelectBuyOpen;
            }
        }
        /// <summary>
        /// Clears all five shortcut-ratio selections, except while isShortCutSetVolume is set.
        /// </summary>
        public void UnSelectedShortCuts()
        {
            if (!isShortCutSetVolume)
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
        }
        /// <summary>
        /// 初始化快捷下单
        /// </summary>
        private void InitKJParam()
        {
            // Shortcut ordering is on unless configuration turns it off.
            iskjq = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "is_KJQ", true);
           

            // Each ratio is rounded to KJQtyDec places. The defaults are 20, 25, 33, 50 and 100; a
            // stored 33.33 becomes 33.3.
            KJQty1 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20d), KJQtyDec);
            KJQty2 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25d), KJQtyDec);
            KJQty3 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33d), KJQtyDec);
            KJQty4 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50d), KJQtyDec);
            KJQty5 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100d), KJQtyDec);
            // The button text is the rounded ratio followed by a percent sign, for example 33.3
            // giving "33.3%".
            KJQty1_Content = Math.Round(KJQty1, KJQtyDec) + "%";
            KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
            KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
            KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
            KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
            // No shortcut starts selected, whatever was selected before this call.
            IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
        }

        /// <summary>
        /// 是否开启快捷下单
        /// </summary>
        public bool iskjq = true;
        /// <summary>
        /// 快单量0方式占比第一个
        /// </summary>
        public double KJQty1;
        /// <summary>
        /// 快单量0方式占比第二个
        /// </summary>
        public double KJQty2;
        /// <summary>
        /// 快单量0方式占比第三个
        /// </summary>
        public double KJQty3;
        /// <summary>
        /// 快单量0方式占比第四个
        /// </summary>
        public double KJQty4;
        /// <summary>
        /// 快单量0方式占比第五个
        /// </summary>
        public double KJQty5;

        private string kJQty1_Content;
        private string kJQty2_Content;
        private string kJQty3_Content;
        private string kJQty4_Content;
        private string kJQty5_Content;
        /// <summary>
        /// Decimal places used when rounding the shortcut ratios and their button text.
        /// </summary>
        private int KJQtyDec = 1;

        bool _isSelectKJQ1;
        bool _isSelectKJQ2;
        bool _isSelectKJQ3;
        bool _isSelectKJQ4;
        bool _isSelectKJQ5;
        #endregion

        #region 按钮内容+快捷键响应

        private string _BuyOpenBtnContent;
        private string _BuyCloseBtnContent;
        private string _LongAimRatioBtnContent;
        private string _SellOpenBtnContent;
        private string _SellCloseBtnContent;
        private string _ShortAimRatioBtnContent;
        private string _SellCloseTodayBtnContent;
        private string _BuyCloseTodayBtnContent;

        #endregion

        #region 是否加载完成

        private bool isLoaded;

        #endregion

        #region 是否锁定

        /// <summary>
        /// 量类型是否锁定
        /// </summary>
        private bool _IsLockQtyType;


        /// <summary>
        /// 账号是否锁定
        /// </summary>
        private bool _IsLockAccount;

        /// <summary>
        /// 买卖方向是否锁定
        /// </summary>
        private bool _IsLockDir;

        #endregion

        #region  UI按钮及内容绑定


        /// <summary>
        /// 是否锁定分配
        /// </summary>
        private bool isLockAllot;
        /// <summary>
        /// 是否列表展示
        /// </summary>
        private bool _ListIsChecked;




        private OrderQtyTypeInfo qtyTypeInfo;

        /// <summary>
        /// 分配是否显示
        /// </summary>
        private bool isShowAllot;
        /// <summary>
        /// 自动报价状态
        /// </summary>
        private bool autoPriceByHand;




        /// <summary>
        /// Created together with this object, so it is never null before first use.
        /// </summary>
        private global::TradeBase.PreOrderViewModel preOrderViewModel = new PreOrderViewModel();

        /// <summary>
        /// 成功笔数
        /// </summary>
        private int suceessCount;
        /// <summary>
        /// 失败笔数
        /// </summary>
        private int failCount;

        private int totalSendCount;

        private string _DFKRadioButtonGroupName;

        /// <summary>
        /// 预录入确认订单
        /// </summary>
        List<OrderInfoRsp> orderConfirmInfos;
        /// <summary>
        /// 下单确认订单
        /// </summary>
        List<OrderInfoRsp> sendOrderInfos;

        /// <summary>
        /// 选择的输入价格
        /// </summary>
        private OrderQtyTypeInfo selectedInputPrice;
        /// <summary>
        /// 选择的分配
        /// </summary>
        private OrderQtyTypeInfo allotTypeInfo;
        /// <summary>
        /// 选择的投资类型
        /// </summary>
        private OrderQtyTypeInfo selectInvestmentType;

        #endregion     
        #region ----------


        private bool _IsShowPankou = true;

        #endregion

        #region 委托输入类型

        /// <summary>
        /// 委托输入类型 输入时间日期类型
        /// </summary>
        private InputMode timeInputMode;

        #endregion

        #region 账户组信息集合

        /// <summary>
        /// 账户组信息集合
        /// </summary>
        private ObservableCollection<AccountGroupInfoModel> accountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
        /// <summary>
        /// A default template that lets st be read before Init; Init replaces it with the server
        /// copy.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The configuration section used for every ConfigCenter lookup and for the template load
        /// in this file.
        /// </summary>
        private DataCenter.ConfigType configtype = DataCenter.ConfigType.MultiFSetInfo;

        private Commom.Enums.ClientType ThisClientType = Commom.Enums.ClientType.ClientTradeUnitDetail;

        #endregion

        #region 是否区块展示

        /// <summary>
        /// Block display is the default until Init applies the template's DFKShowType.
        /// </summary>
        bool _BlockIsChecked = true;

        #endregion

        #region 量类型
        /// <summary>
        /// 量类型集合
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        #endregion

        #region 自动报价
        /// <summary>
        /// 是否报价
        /// </summary>
        private bool autoPrice = true;
        #endregion

        #region InputPriceType

        /// <summary>
        /// InputPrice类型集合
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _InputPriceTypeInfo = new ObservableCollection<OrderQtyTypeInfo>();
        #endregion

        #region 分配
        /// <summary>
        /// 分配类型集合
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        //全部投资类型
        private ObservableCollection<OrderQtyTypeInfo> allinvestmentTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        #endregion

        #region StepValue

        /// <summary>
        /// 数量步长
        /// </summary>
        private double volumeStepValue = 1;
        #endregion

        #region 交易单位

        /// <summary>
        /// 交易单位
        /// </summary>
        private string volumeUnit = "手";
        #endregion

        #region 模式按钮是否锁定



        private string _OkContenName = string.Empty;
        /// <summary>
        /// 预录入 发单 按钮名称
        /// </summary>
        private string _bsModelType = string.Empty;

        private bool _needSave = true;
        #endregion





        #region 委托价框参数

        /// <summary>
        /// 委托价格框步长
        /// </summary>
        private double priceStepValue = 0.1;


        /// <summary>
        /// 委托价格框精度
        /// </summary>
        private int priceDecimal = 1;








        #endregion

        #region 委托量框参数

        #region 委托量TextBlock

        /// <summary>
        /// 委托量TextBlock字段属性

        /// 委托量
        /// </summary>
        private double? volume = 1.0;

        #endregion
        #region 委托量调整值和精度
        /// <summary>
        /// 委托量的精度
        /// </summary>
        private int volumeDecimal;

        /// <summary>
        /// 委托量最大精度
        /// </summary>
        private long? volumeMaxnum;
        /// <summary>
        /// 总的可用金额
        /// </summary>
        private double availableAmtTotal = 0.0;





        #endregion

        #endregion



        #region 代码信息集合

        /// <summary>
        /// 代码信息集合
        /// </summary>
        private List<StockCodeInfo> codeInfos;





        #endregion

        private string codeText;

        #region Style
        /// <summary>
        /// 按钮的动态资源样式
        /// </summary>
        private Style _ButtonStyle;



        private Style backgroundBrush;


        #endregion

        private bool isSelectBuyOpen;

        private bool isSelectBuyClose;

        private bool isSelectBuyCloseToday;

        private bool isSelectLongAimRatio;

        private bool isSelectSellOpen;

        private bool isSelectSellClose;

        private bool isSelectSellCloseToday;

        private bool isSelectShortAimRatio;





        private double TotalBeginAmt = 0;

        private double TotalAvailableQty = 0;

        private double TotalAvailableAmt = 0;

        private double TotalWeightRatio = 0;

        private double TotalNAV = 0;

        private double TotalFloatBalance = 0;


        double LastPrice;

        private int _MaxQty;


        double UpPrice;
        double DownPrice;


        /// <summary>
        /// 选择的下单合约对象
        /// </summary>
        private StockRealTime _realTimeData;






        private ICommand qtyCalcCommand;


        /// <summary>
        /// 量类型
        /// </summary>
        private int intqtytype;
        /// <summary>
        /// 分配类型
        /// </summary>
        private int intallottype;
        /// <summary>
        /// 实际使用分配的值
        /// </summary>
        private double volumeforcalc;
        /// <summary>
        /// 合约方向
        /// </summary>
        private int contrcdir;


        /// <summary>
        /// 下单方向
        /// </summary>
        private int orderdir;

        /// <summary>
        /// 最小变动单位
        /// </summary>
        private int minunit;

        #region 命令

        private ICommand setParamCommand;

        private ICommand _okSPSLCommand;
        private ICommand _okPreOrderCommand;
        /// <summary>
        /// 下单命令-适配T+N的功能
        /// </summary>
        private ICommand okCommand;

        /// <summary>
        /// 自定义列命令
        /// </summary>
        private ICommand customColumnsCommand;


        /// <summary>
        /// 导出数据命令
        /// </summary>
        private ICommand _exportDataCommand;

        #endregion 命令

        public event ControlFocusHandler ControlFocusEvent;





        #region 设置界面的初始化

        /// <summary>
        /// Cleared by the first Init call, after which the DoCalcQty hookup is not repeated.
        /// </summary>
        bool isfirstinit = true;

        #endregion


    }
}

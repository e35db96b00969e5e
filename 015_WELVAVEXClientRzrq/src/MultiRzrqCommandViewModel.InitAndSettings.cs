/*
 * Sets up and tears down the margin-trading command panel and keeps its settings. Init picks the
 * time input mode, loads the setup template from the server into st, restores the direction, lock
 * flags and display type from it, builds the product list from Accounts, and subscribes to
 * account-group, product and strategy-parameter notifications. UnInit detaches those handlers and
 * others, then writes st back through SaveSetConfig. The quantity-type and allocation-type lists
 * are rebuilt from the current mode flags. The chosen quantity type and its lock live in
 * ConfigCenter under keys built from mode, direction and ModelCount. Account selection changes are
 * published to linked panels.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TradeBase;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.NetAdapter;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // PB systems get a date-and-time picker; all others get a date-only picker.
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
            InitKJParam();
            // st is the template that the rest of Init reads and that SaveSetConfig later writes
            // back under the same configtype.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            // A null or empty group name falls back to the all-accounts label before
            // InitAccountGroups runs.
            if (string.IsNullOrEmpty(st.AccountGroupName))
            {
                st.AccountGroupName = "全部账号";//"ALL"
            }
            this.IsLockAllot = st.IsLockAllot;
            this.IsLockQtyType = st.IsLockQtyType;

            // IsAllSelected comes from local ConfigCenter with a default of true, not from the
            // server template, and is set before InitAccountGroups.
            st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            InitAccountGroups();
            this.IsRZRQChecked = true;
            // Buy and NO both restore the buy radio, and Sell and ForcingSell both restore the
            // sell radio. The collateral directions set only their own flag and leave IsSelectBuy
            // and IsSelectSell as they were. Any other value falls back to buy. SaveSetConfig maps
            // back the other way, so with IsRZRQChecked true a saved ForcingSell reloads as sell
            // and is saved again as ForcingSell.
            switch (st.Dir)
            {
                case (int)OrderDirection.Buy:
                case (int)OrderDirection.NO:
                    IsSelectBuy = true;
                    IsSelectSell = false;

                    break;
                case (int)OrderDirection.Sell:
                case (int)OrderDirection.ForcingSell:
                    IsSelectBuy = false;
                    IsSelectSell = true;
                    break;
                case (int)OrderDirection.CollateralSell:
                    this.IsCollateralSelectSell = true;
                    break;
                case (int)OrderDirection.CollateralBuy:
                    this.IsCollateralSelectBuy = true;
                    break;
                default:
                    IsSelectBuy = true;
                    IsSelectSell = false;
                    break;
            }
            this.IsLockAccount = st.IsLockAccount;
            this.IsLockDir = st.IsLockDir;
            this.IsLockOperator = st.IsLockOperator;

            // Only a Block template value checks Block; ListIsChecked is its complement, so
            // exactly one of the two is checked.
            BlockIsChecked = (st.DFKShowType == DFKShowType.Block) ? true : false;
            ListIsChecked = !BlockIsChecked;

            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            // Accounts is enumerated here, so it must not be null. Each distinct Product_No gets
            // one entry, named after the first account in that group. For example, accounts in
            // products A, A and B give two entries, A and B. With no accounts, BaseProdInfo ends
            // up null.
            foreach (var grp in from o in Accounts group o by o.Product_No)
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(grp.First().Product_Name, grp.First().Product_No));
            }
            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            // This subscription is matched by the Unsubscribe of UpDateAccountGroups in UnInit.
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Subscribe(UpDateAccountGroups);

            //注册产品资产修改须知
            ProductAssetChangeToken = DataChangedHelper.Subscribe<ProductAssetChangeData>(FilterData.None, ProductAssetChangeDataChanged);
            // Both tokens are kept in fields because UnInit needs them to unsubscribe.
            ProductToken = DataChangedHelper.Subscribe<ProductData>(FilterData.None, ProductDataChanged);

            // These two handlers are detached in UnInit with the same method references.
            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;
            StrategyParamModel.OnOrderTypeChanged += this.OnOrderTypeChanged;
            // isLoaded is set only after every step above has completed.
            isLoaded = true;
        }

        /// <summary>
        /// UnInit detaches every handler before saving, so no notification can change state while
        /// SaveSetConfig runs. base.UnInit is called last.
        /// </summary>
        public override void UnInit()
        {
            UnSubViewingInfos();
            // This removes the view model as an IQuotaCallBack receiver for quotation pushes.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Unsubscribe(SortAccounts);
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Unsubscribe(UpDateAccountGroups);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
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
            // The current selections are written to the server template before the product tokens
            // are released and the base teardown runs.
            SaveSetConfig();
            DataChangedHelper.Unsubscribe<ProductAssetChangeData>(ProductAssetChangeToken);
            DataChangedHelper.Unsubscribe<ProductData>(ProductToken);
            StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
            StrategyParamModel.OnOrderTypeChanged -= this.OnOrderTypeChanged;
            base.UnInit();
        }

        /// <summary>
        /// Only menu number 11002020 replaces st; every other menu number is ignored. A replaced
        /// template is what later SaveSetConfig calls modify and send.
        /// </summary>
        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            if (menuNo == 11002020)
            {
                st = strategyConfig;
            }
        }

        /// <summary>
        /// Every order type change recalculates quantities with false. The isNomalTrade value
        /// itself is not used.
        /// </summary>
        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            DoCalcQty(false);
        }

        /// <summary>
        /// 需要保存的可修改项
        /// </summary>
        public void SaveSetConfig()
        {
            /////////////////根据方向
            if (this.IsCollateralSelectBuy)
            {
                // Direction priority runs collateral buy, then collateral sell, then sell, then
                // buy. Sell is stored as ForcingSell when IsRZRQChecked is set and as Sell
                // otherwise. Buy is stored as Buy or NO the same way. For example, selling in
                // margin mode stores ForcingSell, and Init turns that back into the sell radio.
                st.Dir = (int)OrderDirection.CollateralBuy;
            }
            else if (this.IsCollateralSelectSell)
            {
                st.Dir = (int)OrderDirection.CollateralSell;
            }
            else if (this.IsSelectSell)
            {
                if (this.IsRZRQChecked)
                {
                    st.Dir = (int)OrderDirection.ForcingSell;
                }
                else
                {
                    st.Dir = (int)OrderDirection.Sell;
                }
            }
            else if (this.IsRZRQChecked)
            {
                st.Dir = (int)OrderDirection.Buy;
            }
            else
            {
                st.Dir = (int)OrderDirection.NO;
            }
            // QtyTypeInfo is dereferenced without a check, so a quantity type must be selected
            // before saving.
            st.Goal_Qty_type = QtyTypeInfo.Qty_type;
            // The allocation, operator and group values are overwritten only when a selection
            // exists; otherwise the template keeps its previous values.
            if (AllotTypeInfo != null)
            {
                st.Allot_Qty_type = AllotTypeInfo.Qty_type;
            }

            if (OperatorInfo != null)
            {
                st.OperatorNo = OperatorInfo != null ? OperatorInfo.OperatorNo : 0;
            }

            // The group name and the group ID are saved together so they stay consistent on the
            // next load.
            if (AccountGroupInfo != null)
            {
                st.AccountGroupName = this.AccountGroupInfo.AccountGroupName;
                st.GroupID = AccountGroupInfo.GroupID;
            }

            st.IsLockAccount = this.IsLockAccount;
            st.IsLockDir = this.IsLockDir;
            st.IsLockQtyType = this.IsLockQtyType;
            st.IsLockOperator = this.IsLockOperator;
            st.IsLockAllot = this.isLockAllot;

            // Anything other than block is saved as Normal, which Init reads back as list display.
            st.DFKShowType = BlockIsChecked ? DFKShowType.Block : DFKShowType.Normal;

            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// A stop-work event saves settings the same way UnInit does; its subscription is removed
        /// in UnInit.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// The account index is recomputed first, then the current group is reapplied so that
        /// Accounts follows the new order.
        /// </summary>
        private void SortAccounts(SortAccount arg)
        {
            ConfigCenter.Instance.SetAccountIndex();
            GroupSetAccounts(AccountGroupInfo);
        }


        /// <summary>
        /// 初始化数量类型
        /// </summary>
        private void QtyInfosInit()
        {
            // List order is display order. The numbers are the Qty_type codes stored in config and
            // the template. The list is filtered at the end.
            var qtyTypeInfo = new List<OrderQtyTypeInfo>();
            qtyTypeInfo.Add(new OrderQtyTypeInfo("绝对数量", 1));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("绝对金额", 2));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("持仓比例", 4));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("可用比例", 5));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("期初数量比例", 7));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));

            // Margin mode adds codes 14 and 28, and HK mode adds code 12.
            if (IsRZRQChecked)
            {//融资融券模式
                qtyTypeInfo.Add(new OrderQtyTypeInfo("绝对保证金", 14));
                qtyTypeInfo.Add(new OrderQtyTypeInfo("可用保证金比例", 28));
            }
            if (IsHKHQChecked)
            {//港股模式
                qtyTypeInfo.Add(new OrderQtyTypeInfo("负债比例", 12));
            }
            // Code 23 is offered only outside margin mode, or when neither buy nor sell is
            // selected, such as with a collateral direction. For example, buying in margin mode
            // omits it.
            if (!IsRZRQChecked || (!IsSelectBuy && !IsSelectSell))
            {
                qtyTypeInfo.Add(new OrderQtyTypeInfo("期初可用比例", 23));
            }
            qtyTypeInfo.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("产品净值比例", 11));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("输入数量按产品净资产向基准产品对齐", 31));
            qtyTypeInfo.Add(new OrderQtyTypeInfo("输入金额按产品净资产向基准产品对齐", 32));
            

            // SystemFunctionCenter filters the list with true. A stored type missing from the
            // result makes SetLockQtyHelper fall back to the first entry.
            qtyTypeInfo = SystemFunctionCenter.Instance.GetFinaLoanVaildList(qtyTypeInfo, true);
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyTypeInfo);
        }

        private void OnSaveQtyTypeInfo()
        {
            // Nothing is written while a restore is in progress, because SetLockQtyHelper clears
            // _needSave during it. Each key is the mode prefix plus the direction plus ModelCount.
            // For example, selling in margin mode with ModelCount 2 writes SellQtyType2.
            if (!_needSave) return;
            if (IsRZRQChecked)
            {
                if (this.IsSelectBuy)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "BuyQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                else if (this.IsSelectSell)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "SellQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
            }
            else if (IsHKHQChecked)
            {
                if (this.IsSelectBuy)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "HKHQBuyQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                else if (this.IsSelectSell)
                {
                    ConfigCenter.Instance.SetConfigInt(configtype, "HKHQSellQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
            }
            // The collateral keys are checked after the mode branch, so a collateral direction is
            // saved whatever the mode.
            if (this.IsCollateralSelectBuy)
            {
                ConfigCenter.Instance.SetConfigInt(configtype, "CollateralBuyQtyType" + ModelCount, qtyTypeInfo.Qty_type);
            }
            else if (this.IsCollateralSelectSell)
            {
                ConfigCenter.Instance.SetConfigInt(configtype, "CollateralSellQtyType" + ModelCount, qtyTypeInfo.Qty_type);
            }
        }

        private void OnLockQtyTypeChanged(bool value)
        {
            // With the app-level IsSplitLock on, the lock is stored per mode and direction under
            // the same key pattern as OnSaveQtyTypeInfo. Otherwise one GenLockQtyType key is
            // shared by every direction.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.AppConfig, "IsSplitLock", false))//产品分组下所有参数锁定
            {
                if (IsRZRQChecked)
                {
                    if (this.IsSelectBuy)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "BuyLockQtyType" + ModelCount, value);
                    }
                    else if (this.IsSelectSell)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "SellLockQtyType" + ModelCount, value);
                    }
                }
                else if (IsHKHQChecked)
                {
                    if (this.IsSelectBuy)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "HKHQBuyLockQtyType" + ModelCount, value);
                    }
                    else if (this.IsSelectSell)
                    {
                        ConfigCenter.Instance.SetConfigBool(configtype, "HKHQSellLockQtyType" + ModelCount, value);
                    }
                }
                if (this.IsCollateralSelectBuy)
                {
                    ConfigCenter.Instance.SetConfigBool(configtype, "CollateralBuyLockQtyType" + ModelCount, value);
                }
                else if (this.IsCollateralSelectSell)
                {
                    ConfigCenter.Instance.SetConfigBool(configtype, "CollateralSellLockQtyType" + ModelCount, value);
                }
            }
            else
            {
                if (_needSave)
                {
                    // In the shared case the current type is stored with the lock, unless a
                    // restore is running.
                    ConfigCenter.Instance.SetConfigInt(configtype, "GenQtyType" + ModelCount, QtyTypeInfo.Qty_type);
                }
                ConfigCenter.Instance.SetConfigBool(configtype, "GenLockQtyType" + ModelCount, value);
            }
            // SaveConfig runs after either branch, so the lock change is persisted immediately.
            ConfigCenter.Instance.SaveConfig(configtype);
        }

        /// <summary>
        /// SetLockQtyHelper reads the lock flag and the stored type, using defaultQty when
        /// ConfigCenter has no value. It then selects the matching entry. A missing entry or the
        /// None type selects the first entry instead. For example, a stored 23 while buying in
        /// margin mode is absent from the list, so the first entry is chosen.
        /// </summary>
        private void SetLockQtyHelper(string lockStr, string valueStr, int defaultQty)
        {
            bool lockQty = ConfigCenter.Instance.GetConfigBool(configtype, lockStr, false);
            int qty = ConfigCenter.Instance.GetConfigInt(configtype, valueStr, defaultQty);
            // _needSave stays false while QtyTypeInfo and IsLockQtyType are assigned, so saving
            // code reached from those changes skips writing. It is set back to true at the end.
            _needSave = false;
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qty);
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type == (int)OrderQuantityType.None)
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
            IsLockQtyType = lockQty;
            _needSave = true;
        }

        private void SelectAmountType()
        {
            // The keys read here mirror those written by OnSaveQtyTypeInfo and
            // OnLockQtyTypeChanged. The template's BuyAmountType, SellAmountType,
            // CollateralBuyType and CollateralSellType serve as defaults.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.AppConfig, "IsSplitLock", false))//产品分组下所有参数锁定
            {
                if (IsRZRQChecked)
                {
                    if (this.IsSelectBuy)
                    {
                        SetLockQtyHelper("BuyLockQtyType" + ModelCount, "BuyQtyType" + ModelCount, st.BuyAmountType);
                    }
                    else if (this.IsSelectSell)
                    {
                        SetLockQtyHelper("SellLockQtyType" + ModelCount, "SellQtyType" + ModelCount, st.SellAmountType);
                    }
                }
                else if (IsHKHQChecked)
                {
                    if (this.IsSelectBuy)
                    {
                        SetLockQtyHelper("HKHQBuyLockQtyType" + ModelCount, "HKHQBuyQtyType" + ModelCount, st.BuyAmountType);
                    }
                    else if (this.IsSelectSell)
                    {
                        SetLockQtyHelper("HKHQSellLockQtyType" + ModelCount, "HKHQSellQtyType" + ModelCount, st.SellAmountType);
                    }
                }
                // If both a mode direction and a collateral direction are set, this second call
                // runs last and its selection wins.
                if (this.IsCollateralSelectBuy)
                {
                    SetLockQtyHelper("CollateralBuyLockQtyType" + ModelCount, "CollateralBuyQtyType" + ModelCount, st.CollateralBuyType);
                }
                else if (this.IsCollateralSelectSell)
                {
                    SetLockQtyHelper("CollateralSellLockQtyType" + ModelCount, "CollateralSellQtyType" + ModelCount, st.CollateralSellType);
                }
            }
            else
            {
                // When the shared lock is on, the single GenQtyType is restored, defaulting to the
                // template's Goal_Qty_type. Otherwise the per-direction type is restored, and
                // GenLockQtyType is read again, which here is false.
                if (ConfigCenter.Instance.GetConfigBool(configtype, "GenLockQtyType" + ModelCount, false))
                {
                    SetLockQtyHelper("GenLockQtyType" + ModelCount, "GenQtyType" + ModelCount, st.Goal_Qty_type);
                }
                else
                {
                    if (IsRZRQChecked)
                    {
                        if (this.IsSelectBuy)
                        {
                            SetLockQtyHelper("GenLockQtyType" + ModelCount, "BuyQtyType" + ModelCount, st.BuyAmountType);
                        }
                        else if (this.IsSelectSell)
                        {
                            SetLockQtyHelper("GenLockQtyType" + ModelCount, "SellQtyType" + ModelCount, st.SellAmountType);
                        }
                    }
                    else if (IsHKHQChecked)
                    {
                        if (this.IsSelectBuy)
                        {
                            SetLockQtyHelper("GenLockQtyType" + ModelCount, "HKHQBuyQtyType" + ModelCount, st.BuyAmountType);
                        }
                        else if (this.IsSelectSell)
                        {
                            SetLockQtyHelper("GenLockQtyType" + ModelCount, "HKHQSellQtyType" + ModelCount, st.SellAmountType);
                        }
                    }
                    if (this.IsCollateralSelectBuy)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "CollateralBuyQtyType" + ModelCount, st.CollateralBuyType);
                    }
                    else if (this.IsCollateralSelectSell)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "CollateralSellQtyType" + ModelCount, st.CollateralSellType);
                    }
                }
            }
        }

        /// <summary>
        /// 是否处于个人交易组
        /// </summary>
        /// <returns></returns>
        private bool AllotTypeInfosInit()
        {
            // Group ID 0 returns true and omits account weight (code 2); any other group includes
            // it. accountGroupInfo must not be null here.
            var result = false;
            var allotTypeInfo = new List<OrderQtyTypeInfo>();
            if (accountGroupInfo.GroupID == 0)
            {
                allotTypeInfo.Add(new OrderQtyTypeInfo("无", 9));
                allotTypeInfo.Add(new OrderQtyTypeInfo("平均分配", 1));
                allotTypeInfo.Add(new OrderQtyTypeInfo("净值权重", 3));
                allotTypeInfo.Add(new OrderQtyTypeInfo("持仓权重", 4));
                allotTypeInfo.Add(new OrderQtyTypeInfo("期初权重", 5));

                result = true;

            }
            else
            {
                allotTypeInfo.Add(new OrderQtyTypeInfo("无", 9));
                allotTypeInfo.Add(new OrderQtyTypeInfo("平均分配", 1));
                allotTypeInfo.Add(new OrderQtyTypeInfo("账户权重", 2));
                allotTypeInfo.Add(new OrderQtyTypeInfo("净值权重", 3));
                allotTypeInfo.Add(new OrderQtyTypeInfo("持仓权重", 4));
                allotTypeInfo.Add(new OrderQtyTypeInfo("期初权重", 5));
            }

            // Filtering passes false, unlike the quantity list, which passes true.
            allotTypeInfo = SystemFunctionCenter.Instance.GetFinaLoanVaildList(allotTypeInfo, false);
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(allotTypeInfo);

            return result;
        }

        /// <summary>
        /// 调整账号选择时,如果开启联动则进行联动设置账号
        /// </summary>
        private void SelectAccount()
        {
            // The method returns early when Accounts is null or LinkHold is off. After that,
            // link_hold is re-read from config with LinkHold as its default.
            if (Accounts == null)
            {
                return;
            }

            if (!LinkHold)
            {
                return;
            }

            bool link = ConfigCenter.Instance.GetConfigBool(configtype, "link_hold", LinkHold);
            if (link)
            {
                var accountBaseInfos = new List<AccountBaseInfo>();
                // Only selected accounts are copied, keeping the asset account, exchange group and
                // product. If nothing is selected, an empty list is published.
                foreach (var o in Accounts.Where(p => p.IsSelect == true))
                {
                    AccountBaseInfo accountbaseinfo = new AccountBaseInfo() { AssetAccoNo = o.AssetAccoNo, Exch_group_No = o.Exch_group_No, Product_No = o.Product_No };
                    accountBaseInfos.Add(accountbaseinfo);
                }

                SelectRzrqAccountEventArgs mainForceSelectRzrqAccountArg = new SelectRzrqAccountEventArgs();
                mainForceSelectRzrqAccountArg.AccountInfo = accountBaseInfos;
                mainForceSelectRzrqAccountArg.ISCommand = true;
                // The link data center is initialised with the arguments before the same arguments
                // are published to subscribers.
                LinkHoldAccountDataCenter.Instance.InitRzrq(mainForceSelectRzrqAccountArg, true);
                EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Publish(mainForceSelectRzrqAccountArg);
            }
        }

        public void OnAccountSelectChanged()
        {
            // LinkHold is refreshed from config, defaulting to false. Unlike SelectAccount, this
            // path calls SetRzrqAccount instead of InitRzrq, and Accounts is not null-checked.
            LinkHold = ConfigCenter.Instance.GetConfigBool(configtype, "link_hold", false);
            if (LinkHold)
            {
                var accountBaseInfos = new List<AccountBaseInfo>();
                foreach (var o in Accounts.Where(p => p.IsSelect == true))
                {
                    AccountBaseInfo accountbaseinfo = new AccountBaseInfo() { AssetAccoNo = o.AssetAccoNo, Exch_group_No = o.Exch_group_No, Product_No = o.Product_No };
                    accountBaseInfos.Add(accountbaseinfo);
                }
                SelectRzrqAccountEventArgs mainForceSelectRzrqAccountArg = new SelectRzrqAccountEventArgs();
                mainForceSelectRzrqAccountArg.AccountInfo = accountBaseInfos;
                mainForceSelectRzrqAccountArg.ISCommand = true;
                LinkHoldAccountDataCenter.Instance.SetRzrqAccount(mainForceSelectRzrqAccountArg, true);
                EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Publish(mainForceSelectRzrqAccountArg);
            }
            else
            {
                // Without linking, subscribers get a command event flagged IsNotLinkHold and
                // carrying no account list.
                EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Publish(new SelectRzrqAccountEventArgs() { ISCommand = true, IsNotLinkHold = true });
            }
            // The asset-change check runs after either branch.
            VerifyChangeConfig();
        }

        private void VerifyChangeConfig()
        {
            // The check runs only when the selected type is ProductClsAssetPct and the accounts
            // collection exists.
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type != (int)OrderQuantityType.ProductClsAssetPct || accounts == null)
                return;
            // The work is queued on the dispatcher, so the account selection is read when the
            // callback runs, not at the call. A product number repeats once for each selected
            // account that shares it.
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                ProductAssetChangeDC.Ins.VerifyChangeConfig(accounts.Where(o => o.IsSelect).Select(o => o.Product_No));
            }));
        }
    }
}

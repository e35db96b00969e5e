/*
 * Drives a single-security order ticket: it keeps the account list and the chosen account, code,
 * direction, price and quantity type, derives the available and order quantities, and sends
 * orders. Capital, position, account and combo data changes and event-aggregator events update
 * this state, and many refreshes end in CalcEnableDatav, which calls CalaOrderVoume and through it
 * CalcOneQtyv. DoOK runs CheckData and the price-band checks, then either DoRiskCalc, whose
 * asynchronous reply leads to DoOrder, or DoOrder directly. DoOrder leads to one order, several
 * orders capped at the code's maximum, or a split order, and the receive callbacks count replies
 * and re-enable ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Enums;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using System.Windows.Input;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.SetParamDlg;
using System.Windows.Controls;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Util.Converters;
using System.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.DB;
using System.Threading;
using System.Threading.Tasks;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
namespace TradeBase
{
    /// <summary>
    /// Price, Volume, IsSelectBuy, IsSelectSell, IsAimRatio, RealTimeData, PriceTypeInfo,
    /// QtyTypeInfo, NeedUpdate, IsOrderEnable and the KJQty values used throughout are not declared
    /// in this class; they come from TradeBaseViewModel or above, and the overrides below react to
    /// changes in them.
    /// </summary>
    public class SingleOrderViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Backing field for the split-order parameters. It is created in Init from _localConfig
        /// and ButtonStyle, so code that reads its members, such as CalcEnableDatav, CalcOneQtyv,
        /// CheckData, DoOrder, OnSysParamChanged and OnReceivedQuotation, relies on Init having run
        /// first.
        /// </summary>
        private SplitOrderParamModel _SplitOrderParamModel;

        public SplitOrderParamModel SplitOrderParamModel
        {
            get { return _SplitOrderParamModel; }
            set  { SetProperty(ref _SplitOrderParamModel, value); }
        }

        /// <summary>
        /// 下级
        /// </summary>
        public DelegateCommand<object> DownExpandCommand { get; private set; }

        /// <summary>
        /// 账户同步
        /// </summary>
        public List<AccountInfoModel> AccountInfoList = new List<AccountInfoModel>();

        public int ModelCount;

        #region --私有变量--
        /// <summary>
        /// Cleared by DoUpdateBySelectedPosition around its AccountInfo assignment, so the setter's
        /// SelectAccount call publishes nothing while the account is being taken from a
        /// double-clicked position row; it is set back to true right after that assignment.
        /// </summary>
        bool _needPush = true;
        /// <summary>
        /// Whether choosing an account publishes AccountSelectionChangedEventArgs to linked views.
        /// It starts false and is loaded from the link_hold config key in Init and DoSetParam, with
        /// the current value as the default; while it is false SelectAccount returns without
        /// publishing.
        /// </summary>
        private bool _linkHold;
        #endregion
        #region 订阅事件
        /// <summary>
        /// Each token is kept from DataChangedHelper.Subscribe in Subscribe and handed back to
        /// DataChangedHelper.Unsubscribe in UnSubscribe to detach the matching handler.
        /// </summary>
        SubscriptionToken CapitalToken;
        SubscriptionToken PosiToken;
        SubscriptionToken ExchGroupToken;
        SubscriptionToken AccountToken;
        SubscriptionToken CombSubscriToken;
        #endregion
        /// <summary>
        /// 账号列表
        /// </summary>
        private ObservableCollection<AccountInfoModel> accountInfos = new ObservableCollection<AccountInfoModel>();

        /// <summary>
        /// Fraction of the chosen quick-quantity button value, set by SetVolumByCheck as the button
        /// value divided by 100; for example a button value of 50 gives 0.5, and a value of 100
        /// gives 1.
        /// </summary>
        double CurrentDenominator = 1; // 当前分母

        /// <summary>
        /// When true and Price is 0, DoOrder refuses to send unless there is a quote whose relevant
        /// limit price is positive and whose limits are within the accepted range.
        /// </summary>
        public bool IsProtectPrice;

        /// <summary>
        /// The client and config types are set first because the event handlers compare _clientType
        /// and every config read below uses _configType. AccountInfos is still empty at this point,
        /// so IntSetConfig selects no account; Init fills and sorts the list later.
        /// </summary>
        public SingleOrderViewModel()
        {
            _clientType = ClientType.SingleOrder;
            _configType = ConfigType.SingleOrder;
            Subscribe();
            // The command clears the selected account and asks the view to focus the account
            // control, through OnDownExpandCommandExecuted.
            this.DownExpandCommand = new DelegateCommand<object>(OnDownExpandCommandExecuted);

            // achieve_goal picks the target-mode policy read by CalcOneQtyv: 1 sets BuyLess, 2
            // sets SellMore, and any other value, including the default 3, sets ApproachGoal, so
            // exactly one of the three flags ends true. DoSetParam repeats this mapping after the
            // settings dialog closes with OK.
            int iGoalConfig = ConfigCenter.Instance.GetConfigInt(_configType, "achieve_goal", 3);
            if (iGoalConfig == 1)
            {
                BuyLess = true;
                SellMore = ApproachGoal = false;
            }
            else if (iGoalConfig == 2)
            {
                SellMore = true;
                ApproachGoal = BuyLess = false;
            }
            else
            {
                ApproachGoal = true;
                BuyLess = SellMore = false;
            }

            // Only ParamValue is filled from config. OnDirChanged and DoSetParam append a
            // non-blank ParamValue to the button caption, so a value X makes the buy button read
            // 买入(X); the key strings must match the ones read again in DoSetParam.
            QuickBuyPriceType = new ParamNameValue() { ParamValue = ConfigCenter.Instance.GetConfigStr(_configType, "quick_buy_pirce_key") };
            QuickSellPriceType = new ParamNameValue() { ParamValue = ConfigCenter.Instance.GetConfigStr(_configType, "quick_sell_pirce_key") };

            // LoadConfig runs before IntSetConfig because IntSetConfig reads _localConfig and does
            // nothing when it is null.
            LoadConfig(ConfigType);
            this.IntSetConfig();

            // Visibility of the conditional-order button follows ConfigDataCenter.IsPreOrder;
            // DoPreOrderOK checks the same flag again before building any pre-order.
            IsPreOrder = ConfigDataCenter.IsPreOrder ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // IsCheckOrderPriceType in the (ConfigType)1999 section, default false, decides
            // whether the price-type selector is shown; OnSysParamChanged and OnStockCodeChanged
            // read it again later.
            IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool((ConfigType)1999, "IsCheckOrderPriceType", false);
        }

        protected override void Subscribe()
        {
            // FilterData.AllData means every change batch reaches these handlers, so each handler
            // narrows the batch by account or code itself.
            CapitalToken = DataChangedHelper.Subscribe<CapitalData>(FilterData.AllData, CapitalChanged);
            PosiToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.AllData, PosiDataChanged);
            AccountToken = DataChangedHelper.Subscribe<AccountData>(FilterData.AllData, AccountDataChanged);
            CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.AllData, CombPosiChanged);
            // Raised when a position view finishes initializing; DoHoldLinkDisplay republishes the
            // current account to it when linking is on.
            this.EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(this.DoHoldLinkDisplay);
            // Double-clicking a position row fills account, code, direction and volume through
            // DoUpdateBySelectedPosition.
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
            // System parameter changes toggle split-parameter visibility, re-sort the accounts and
            // may refresh the price types.
            this.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);

            // A stop-work event forces SaveSetConfig, which writes the lock flags, selected
            // account and direction to the server template.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        protected override void UnSubscribe()
        {
            // Mirrors Subscribe one for one; UnInit calls this before saving the template, so no
            // data callback arrives during teardown through these tokens.
            DataChangedHelper.Unsubscribe<CapitalData>(CapitalToken);
            DataChangedHelper.Unsubscribe<StockPosiData>(PosiToken);
            DataChangedHelper.Unsubscribe<AccountData>(AccountToken);
            DataChangedHelper.Unsubscribe<CombInfoData>(CombSubscriToken);
            this.EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(this.DoHoldLinkDisplay);
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            this.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(OnSysParamChanged);

            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
        }
        /// <summary>
        /// 资金数据变更响应事件
        /// </summary>
        /// <param name="capitalData">资金数据回调参数</param>
        private void CapitalChanged(DataChangedEventArgs<CapitalData> capitalData)
        {
            // Runs on the work dispatcher under PluginID. For each changed capital record it looks
            // for the listed account with the same product, trading group and asset account;
            // records with no match are ignored.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID,
              () =>
              {
                  foreach (var capit in capitalData.Datas)
                  {
                      var account = AccountInfos.FirstOrDefault(o => o.Product_No == capit.GetAccount().Product.No && capit.GetAccount().ExchGroup.No == o.Exch_group_No && capit.GetAccount().AssetAccount.No == o.AssetAccoNo);
                      if (account != null)
                      {
                          // Available on the list entry is updated for every matched account, not
                          // only for the selected one, so the account list shows current funds.
                          account.Available = capit.Available;

                          // Reference comparison: CalcAccount and the displayed figures are
                          // rebuilt only when the matched entry is the very object held in
                          // AccountInfo.
                          if (account == this.AccountInfo)
                          {
                              // A new AccountInfo is built from the capital record's account and
                              // replaces the one taken when the account was selected, before
                              // CalcEnableDatav recomputes the buyable quantity.
                              this.CalcAccount = new AccountInfo(capit.Account);

                              CalcEnableDatav();
                          }
                      }
                  }
              }
           );
        }

        private void PosiDataChanged(DataChangedEventArgs<StockPosiData> posiData)
        {
            // Two hops: the work dispatcher filters the batch, then the UI dispatcher assigns
            // CalcPositon and recalculates. Batches arriving with no selected code or account are
            // ignored, and the first position that matches the code number, trading-group number
            // and asset-account number is used.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID,
           () =>
           {
               if (posiData == null || SelectedContractCode == null || this.AccountInfo == null)
               {
                   return;
               }
               var newPosition = posiData.Datas.FirstOrDefault(p => p.codeNo == this.SelectedContractCode.CodeNo &&
                                                                   (p.Account.ExchGroup.No == this.AccountInfo.Exch_group_No) &&
                                                                   (p.Account.AssetAccount.No == this.AccountInfo.AssetAccoNo)
                   );
               // When the batch holds no position for the current selection, CalcPositon keeps its
               // previous value.
               if (newPosition != null)
               {
                   this.Dispatcher.BeginInvoke((Action)(() =>
                       {
                           this.CalcPositon = newPosition;

                           CalcEnableDatav();
                       }), "PosiDataChanged");
               }
           }
           );
        }

        private void AccountDataChanged(DataChangedEventArgs<AccountData> accountData)
        {
            // Adds newly seen accounts to AccountInfos and refreshes the selected account on the
            // work dispatcher. New entries are appended at the end without SetPinYin, so they stay
            // out of sorted order until SorAccounts runs on a system parameter change.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID,
               () =>
               {
                   foreach (var account in accountData.Datas)
                   {
                       // Filtering uses continue, so an account that is filtered out is skipped
                       // and the rest of the batch is still handled.
                       if (!FilterAccountHelper.filterOrderAccountByPdNo(account.Product.No))
                           continue;
                       // An account is also skipped when its asset-account type is 4 or its
                       // ExterComm_flag is not 1; Init applies the same flag check but
                       // additionally requires type 1 or 5.
                       if (account.AssetAccount.Type == 4)
                           continue;
                       if (account.AssetAccount.ExterComm_flag != 1)
                           continue;

                       // The key is product, trading group and asset account; an existing entry is
                       // kept as it is, so names changed in the batch are not copied into it.
                       var sameAccount = AccountInfos.FirstOrDefault(p => p.Product_No == account.Product.No &&
                                                                                 p.Exch_group_No == account.ExchGroup.No &&
                                                                                 p.AssetAccoNo == account.AssetAccount.No);
                       if (sameAccount == null)
                       {
                           AccountInfos.Add(new AccountInfoModel
                           {
                               Product_Name = account.Product.Name,
                               AssetAccoName = account.AssetAccount.Name,
                               CoNo = account.Product.CoNo,
                               Exch_group_Name = account.ExchGroup.Name,
                               Product_No = account.Product.No,
                               AssetAccoNo = account.AssetAccount.No,
                               Exch_group_No = account.ExchGroup.No,
                               HoldCodeList = account.AssetAccount.HoldCodeList
                           });
                       }
                       // Reference comparison with the selection. When a new entry was just added,
                       // sameAccount is null, so this branch runs only if AccountInfo is also
                       // null; then NavValue, CalcAccount and the displayed figures come from the
                       // changed account.
                       if (sameAccount == AccountInfo)
                       {
                           NavValue = account.ExchGroup.NavAsset;
                           this.CalcAccount = new AccountInfo(account);

                           CalcEnableDatav();
                       }
                   }
               }
           );
        }

        public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            // The current selection's code is saved before the list is replaced; the single space
            // matches the 'none' entry built below. The argument is not read, which is why Init
            // can pass null.
            string combocode = this.SelectComboInfo == null ? " " : this.SelectComboInfo.ComboCode;
            // Keeps combos that are public (isPublic 1) or owned by the current operator;
            // ownership is compared as text, OporNo.ToString() against OperatorAccount.
            IList<CombInfoData> combList = CombInfoDC.Ins.FindAll(o => o.isPublic == 1 || o.OporNo.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount);
            // A new collection is assigned here, outside the Invoke, and filled inside it on the
            // UI dispatcher.
            ComboInfos = new ObservableCollection<StockGroupUnitModel>();
            StockGroupUnitModel allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            // IsAll marks the 'none' entry (名称 无) so it can be told apart from real combos with
            // the code " ".
            allmodel.IsAll = true;

            // Invoke is synchronous, so the list is complete and a combo selected by the time this
            // method returns.
            this.Dispatcher.Invoke(() =>
            {
                foreach (var item in combList)
                {
                    ComboInfos.Add(new StockGroupUnitModel
                    {
                        CombName = item.CombName,
                        ComboCode = item.ComboCode,
                        IsAll = false
                    });
                };
                // Inserted after the loop so the 'none' entry sits at index 0, which is what the
                // FirstOrDefault fallback below selects when the old code is no longer listed.
                ComboInfos.Insert(0, allmodel);
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null)
                {
                    SelectComboInfo = ComboInfos.FirstOrDefault();
                }
            }, "CombPosiChanged");
        }

        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Only initialization events for this client type matter; SelectAccount then applies
            // its own checks on AccountInfo, _linkHold and _needPush.
            if (args == null || args.ClientType != this._clientType)
                return;

            if (AccountInfos == null)
                return;
            SelectAccount();
        }
        #region --私有方法--
        /// <summary>
        /// 选择账户
        /// </summary>
        void SelectAccount()
        {
            // Publishes the current account as a one-item list tagged with this client type, but
            // only when an account is selected, linking is on and publishing is not suppressed.
            // The AccountInfo setter calls this on every assignment, and Init and DoSetParam call
            // it explicitly.
            if (AccountInfo == null)
                return;
            if (!_linkHold)
                return;
            if (!_needPush)
                return;
            this.EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Publish(
                    new AccountSelectionChangedEventArgs
                    {
                        ClientType = this._clientType,
                        AccountInfoList = new List<AccountBaseInfo>{new AccountBaseInfo()
                        {
                             Product_No= AccountInfo.Product_No,
                             AssetAccoNo=AccountInfo.AssetAccoNo,
                             Exch_group_No=AccountInfo.Exch_group_No
                        }
                        }
                    }
                );
        }

        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Only rows double-clicked in a view of this client type are handled.
            if (args == null || args.ClientType != this._clientType)
                return;

            if (AccountInfos == null)
                return;
            // NeedUpdate false stops CalcEnableDatav, which the AccountInfo setter triggers, from
            // recomputing mid-update, and _needPush false stops SelectAccount from publishing the
            // selection back. _needPush is restored right after the assignment; NeedUpdate stays
            // false until every exit path sets it true again.
            NeedUpdate = false;
             _needPush= false;
            // If no listed account matches the clicked row, AccountInfo becomes null and the
            // method stops after restoring NeedUpdate, without touching code, direction or volume.
            AccountInfo = AccountInfos.FirstOrDefault(p => p.Product_No == args.ProductNo &&
                                                            p.Exch_group_No == args.ExchGroupNo &&
                                                            p.AssetAccoNo == args.AssetAccoNo);
            _needPush = true;
            if (AccountInfo == null)
            {
                NeedUpdate = true;
                return;
            }
            // FastFindFirst may return null; the ?. then leaves SelectedContractCode null, and
            // only the final NeedUpdate and CalcEnableDatav run.
            this.SelectedContractCode = CodeDC.Ins.FastFindFirst(args.StockCodeNo)?.CodeInfo;

            if (this.SelectedContractCode != null)
            {
                try
                {
                    this.CodeText = SelectedContractCode.StockCode;

                    // A double-clicked holding is treated as a sale unless the direction is
                    // locked.
                    if (!IsLockDir)
                    {
                        IsSelectBuy = false;
                        IsSelectSell = true;
                    }
                    // Volume is expressed in the unit of the current quantity type, derived from
                    // the row's OrderAvaiQty and the current Price. Types 5, 6, 7, 8, 10 and any
                    // other code leave Volume unchanged.
                    int QtyType = this.QtyTypeInfo.Qty_type;
                    switch (QtyType)
                    {
                        case 1: // 绝对数量
                            // Type 1 takes the row's orderable quantity as is, for example 1,500
                            // shares.
                            this.Volume = args.OrderAvaiQty;
                            break;
                        case 2: // 绝对金额
                            // Type 2 is in units of 10,000: 1,000 shares at 12.5 give an amount of
                            // 12,500, shown as 1.25.
                            var OrderAmt = args.OrderAvaiQty * this.Price; // 订单金额
                            this.Volume = OrderAmt / 10000; // 换算为万元
                            break;
                        case 3:
                            // Type 3 is a percentage of the trading group's NAV: 1,000 shares at
                            // 10 with a NAV of 500,000 give 10,000 / 500,000 × 100 = 2. Returning
                            // here for a missing account runs the finally block, which restores
                            // NeedUpdate, but skips the CalcEnableDatav call at the end.
                            var currAccount = GetAccountData();

                            if (currAccount == null)
                            {
                                return;
                            }

                            // A NAV below 1e-6 gives a volume of 0 instead of dividing by it.
                            if (currAccount.NAV < 1e-6)
                            {
                                this.Volume = 0;
                            }
                            else
                            {
                                var amt = args.OrderAvaiQty * this.Price;
                                var nav = currAccount.NAV;
                                var returnValue = amt / nav * 100;

                                this.Volume = returnValue;
                            }
                            // 交易组净值比例
                            this.Price = _lastPrice;
                            break;
                        case 4:

                            StockPosiData currPosition = GetHoldData();

                            if (currPosition == null)
                            {
                                return;
                            }

                            if (currPosition.HoldQty < 1e-6)
                            {
                                this.Volume = 0;
                            }
                            else
                            {
                                // Type 4 is a share of the held quantity: 300 orderable out of
                                // 1,200 held gives 25.
                                this.Volume = args.OrderAvaiQty / currPosition.HoldQty * 100;
                            }

                            // 持仓比例

                            break;
                        case 9:

                            var currAccount9 = GetAccountData();

                            if (currAccount9 == null)
                            {
                                return;
                            }
                            // Type 9 uses BeginEvaluNAVAsset as the base, with the same formula
                            // and zero guard as type 3.
                            if (currAccount9.BeginEvaluNAVAsset < 1e-6)
                            {
                                this.Volume = 0;
                            }
                            else
                            {
                                var amt = args.OrderAvaiQty * this.Price;
                                var nav = currAccount9.BeginEvaluNAVAsset;
                                var returnValue = amt / nav * 100;

                                this.Volume = returnValue;
                            }
                            // 交易组昨日估值净值比例
                            this.Price = _lastPrice;
                            break;
                        case 17:

                            var currAccount17 = GetAccountData();

                            if (currAccount17 == null)
                            {
                                return;
                            }

                            // Type 17 uses AllAsset as the base.
                            if (currAccount17.AllAsset < 1e-6)
                            {
                                this.Volume = 0;
                            }
                            else
                            {
                                var amt = args.OrderAvaiQty * this.Price;
                                var nav = currAccount17.AllAsset;
                                var returnValue = amt / nav * 100;

                                this.Volume = returnValue;
                            }
                            // 交易组总资产比例
                            this.Price = _lastPrice;
                            break;
                        case 11:

                            var currAccount12 = GetAccountData();

                            if (currAccount12 == null)
                            {
                                return;
                            }
                            // Case 11 divides by ProductNAV, with the same zero guard.
                            if (currAccount12.ProductNAV < 1e-6)
                            {
                                this.Volume = 0;
                            }
                            else
                            {
                                var buy = args.OrderAvaiQty * this.Price;
                                var nav = currAccount12.ProductNAV;
                                var returnValue = buy / nav * 100;

                                this.Volume = returnValue;
                            }
                            // 产品净值比例
                            this.Price = _lastPrice;
                            break;
                        case 5:
                            break;
                        case 6:
                            break;
                        case 7:
                            break;
                        case 8:
                            break;
                        case 10:
                            break;
                        default:
                            break;
                    }
                    // NeedUpdate is set true in the try, catch and finally alike, so an exception
                    // in the volume calculation is swallowed and recalculation is re-enabled
                    // either way.
                    NeedUpdate = true;
                }
                catch
                {
                    NeedUpdate = true;
                }
                finally
                {
                    NeedUpdate = true;
                }

            }

            // Reached when a code was found and the switch completed, or when no code was found at
            // all; the recompute runs with updates enabled again.
            NeedUpdate = true;
            CalcEnableDatav();
        }
        #endregion

        private void OnDownExpandCommandExecuted(object obj)
        {
            // Assigning null runs the setter's publish, CalcAccount refresh and recompute with no
            // account before the view is asked to focus the AccountInfo control.
            AccountInfo = null;
            NotifyControlFocusHandler("AccountInfo");
        }

        public void SetQuickQtyType(int qtyType)
        {
            // Selects the quantity type whose Qty_type equals the given code; an unknown code or a
            // null list leaves the current selection unchanged.
            if (QtyTypeInfos != null)
            {
                OrderQtyTypeInfo tempQtyType = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qtyType);
                if (tempQtyType != null)
                {
                    this.QtyTypeInfo = tempQtyType;
                }

            }
        }

        public void Init()
        {
            // Late setup: base Init with the template config, the split-order model, shortcut
            // keys, then the account list, link flag, price types and combos. When AccountDC is
            // not yet initialized the method returns after the shortcut keys and the later steps
            // do not run.
            Init(ConfigType, false, false, ConfigType.TemplateConfig);
            // The source list is recreated on each call, so calling Init again does not duplicate
            // accounts.
            AccountInfoList = new System.Collections.Generic.List<AccountInfoModel>();
            this.SplitOrderParamModel = new SplitOrderParamModel(this._localConfig, this.ButtonStyle);
            this.SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
            ShortCutKeyInit();

            if (!AccountDC.Ins.Inited)
                return;

            // Listed accounts are stock accounts that pass the product filter, have ExterComm_flag
            // 1 and asset-account type 1 or 5; SetPinYin fills the PinYin key used for sorting.
            foreach (var item in AccountDC.Ins.AllStockAccount())
            {
                if (!FilterAccountHelper.filterOrderAccountByPdNo(item.Product.No))
                    continue;
                if (item.AssetAccount.ExterComm_flag != 1)
                    continue;
                if (item.AssetAccount.Type == 1 || item.AssetAccount.Type == 5)
                {
                    var account = new AccountInfoModel
                    {
                        HoldCodeList = item.AssetAccount.HoldCodeList,
                        Product_No = item.Product.No,
                        AssetAccoNo = item.AssetAccount.No,
                        CoNo = item.Product.CoNo,
                        Exch_group_Name = item.ExchGroup.Name,
                        Exch_group_No = item.ExchGroup.No,
                        Product_Name = item.Product.Name,
                        AssetAccoName = item.AssetAccount.Name
                    };
                    account.SetPinYin();

                    AccountInfoList.Add(account);
                }
            }
            // order_type from the (ConfigType)1999 section chooses the order: empty or 公平交易 sorts
            // by PinYin, any other value sorts by the per-account index from GetAccountIndex,
            // keyed as product-tradingGroup-assetAccount, for example 12-3-45.
            string type = ConfigCenter.Instance.GetConfigStr((ConfigType)1999, "order_type");
            if (string.IsNullOrEmpty(type) || type.Equals("公平交易"))
            {
                AccountInfos = new ObservableCollection<AccountInfoModel>(AccountInfoList.OrderBy(p => p.PinYin));
            }
            else
            {
                foreach (var accointinfo in this.AccountInfoList)
                {
                    string accountKey = accointinfo.Product_No.ToString() + "-" + accointinfo.Exch_group_No.ToString() + "-" + accointinfo.AssetAccoNo.ToString();
                    accointinfo.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Account, 0, accountKey);
                }
                AccountInfos = new ObservableCollection<AccountInfoModel>(AccountInfoList.OrderBy(p => p.Index));
            }
            // The first sorted entry becomes the selection, which runs the setter's publish,
            // CalcAccount refresh and recompute.
            if (AccountInfos.Count() != 0)
                AccountInfo = AccountInfos.FirstOrDefault();

            // _linkHold is loaded after the selection above, so that selection's SelectAccount
            // call used the earlier value; the explicit SelectAccount call below publishes with
            // the loaded flag.
            _linkHold = ConfigCenter.Instance.GetConfigBool(ConfigType, "link_hold", _linkHold);
            SelectAccount();
            PriceTypeInfosInit();
            // Passing null works because CombPosiChanged builds the combo list from CombInfoDC and
            // ignores its argument.
            CombPosiChanged(null);
        }

        private void IntSetConfig()
        {
            // Applies the saved template: the account matched by asset account, company, trading
            // group and product (the first entry when none matches), the quantity-type lock, the
            // direction and the other locks. Nothing happens when _localConfig is null.
            if (this._localConfig != null)
            {
                if (this.AccountInfos != null)
                {
                    this.AccountInfo = this.AccountInfos.FirstOrDefault(o => o.AssetAccoNo == _localConfig.AssetAccoNo && o.CoNo == _localConfig.CoNo && o.Exch_group_No == _localConfig.Exch_group_No && o.Product_No == _localConfig.Product_No);
                    if (this.AccountInfo == null)
                    {
                        this.AccountInfo = this.AccountInfos.FirstOrDefault();
                    }
                }

                this.IsLockQtyType = _localConfig.IsLockQtyType;

                // Dir 1 selects buy, 2 sell and 3 target ratio; any other value falls back to buy.
                // SaveSetConfig writes the same codes back.
                switch (this._localConfig.Dir)
                {
                    case 1:
                        this.IsSelectBuy = true;
                        this.IsSelectSell = false;
                        this.IsAimRatio = false;
                        break;
                    case 2:
                        this.IsSelectBuy = false;
                        this.IsSelectSell = true;
                        this.IsAimRatio = false;
                        break;
                    case 3:
                        this.IsSelectBuy = false;
                        this.IsSelectSell = false;
                        this.IsAimRatio = true;
                        break;
                    default:
                        this.IsSelectBuy = true;
                        this.IsSelectSell = false;
                        this.IsAimRatio = false;
                        break;
                }

                this.IsLockAccount = _localConfig.IsLockAccount;
                this.IsLockDir = _localConfig.IsLockDir;
                this.IsLockOperator = _localConfig.IsLockOperator;
            }
        }

        public void SaveSetConfig()
        {
            // Copies the lock flags, selected account and direction into _localConfig and sends it
            // with SetupTemplateHelper.SaveToServer. It runs from UnInit and on the stop-work
            // event and expects _localConfig to be set.
            this._localConfig.IsLockAccount = this.IsLockAccount;
            this._localConfig.IsLockDir = this.IsLockDir;
            this._localConfig.IsLockQtyType = this.IsLockQtyType;
            this._localConfig.IsLockOperator = this.IsLockOperator;

            if (this.AccountInfo != null)
            {
                _localConfig.AssetAccoNo = this.AccountInfo.AssetAccoNo;
                _localConfig.Product_No = this.AccountInfo.Product_No;
                _localConfig.Exch_group_No = this.AccountInfo.Exch_group_No;
                _localConfig.CoNo = this.AccountInfo.CoNo;
            }

            // Sell is tested before target, so if IsSelectSell and IsAimRatio were both true, 2 is
            // saved; neither flag gives 1.
            if (IsSelectSell)
            {
                _localConfig.Dir = 2;
            }
            else if (this.IsAimRatio)
            {
                _localConfig.Dir = 3;
            }
            else
            {
                _localConfig.Dir = 1;
            }

            // In target mode the chosen type's code, for example 9, is stored so IntSetConfig's
            // counterpart can read it back; QtyTypeInfo is read here without a null check.
            if (this.IsAimRatio)
            {
                _localConfig.Goal_Qty_type = this.QtyTypeInfo.Qty_type;
            }
            else
            {
                // 非目标下单方式下记录为交易组净值比例
                _localConfig.Goal_Qty_type = 3;
            }

            SetupTemplateHelper.SaveToServer(_localConfig, ConfigType);
        }

        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            // Mirrors the new split-parameter visibility and re-sorts the accounts, since the
            // ordering setting or the per-account indexes may have changed.
            this.SplitOrderParamModel.IsShowSplitParam = sysparam.IsShowSplitOrderParam;
            SorAccounts();//设置变更后重新排序
            // Price types are refreshed only when no code is selected or its StockType is below
            // 21, above 49 or exactly 27; for the other StockType values OnStockCodeChanged keeps
            // the price-type selector hidden.
            if (SelectedContractCode == null ||
                (SelectedContractCode.StockType < 21
                || SelectedContractCode.StockType > 49 || SelectedContractCode.StockType == 27))
            {
                IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool((ConfigType)1999, "IsCheckOrderPriceType", false);//控制是否显示价格类型

                PriceTypeInfosInit();
            }
        }

        public void SorAccounts()
        {
            // Refreshes each account's Index, then rebuilds AccountInfos in place: first by
            // PinYin, then, unless order_type is empty or 公平交易, by Index. OrderBy is stable, so
            // accounts with equal Index keep their PinYin order. The collection is cleared and
            // refilled instead of replaced, so bindings keep the same instance and AccountInfo is
            // not reassigned.
            foreach (var accointinfo in this.AccountInfos)
            {
                string accountKey = accointinfo.Product_No.ToString() + "-" + accointinfo.Exch_group_No.ToString() + "-" + accointinfo.AssetAccoNo.ToString();
                accointinfo.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Account, 0, accountKey);
            }
            List<AccountInfoModel> accountInfos = new List<AccountInfoModel>();
            //先按拼音排序
            foreach (AccountInfoModel item in this.AccountInfos.OrderBy(p => p.PinYin))
            {
                accountInfos.Add(item);
            }
            // The temporary list holds the sorted items while the observable collection is cleared
            // and refilled.
            this.AccountInfos.Clear();
            string type = ConfigCenter.Instance.GetConfigStr((ConfigType)1999, "order_type");
            if (string.IsNullOrEmpty(type) || type.Equals("公平交易"))
            {
                foreach (AccountInfoModel item in accountInfos)
                {
                    this.AccountInfos.Add(item);
                }
            }
            else
            {
                //然后按配置排序
                foreach (var item in accountInfos.OrderBy(p => p.Index))
                {
                    this.AccountInfos.Add(item);
                }
            }
            accountInfos.Clear();
        }


        #region --事件处理--
        private void ForceToSave(StopWorkEventArg obj)
        {
            // 强制保存
            SaveSetConfig();
        }
        #endregion

        protected override void QtyTypeInfosInit()
        {
            // Builds the quantity-type choices: target mode offers 9 and 3, other modes offer 1,
            // 2, 4, 9, 3 and 23, and every mode then adds 11, 17 and 27.
            // SystemFunctionCenter.GetVaildList filters the list before it replaces QtyTypeInfos.
            List<OrderQtyTypeInfo> types = new List<OrderQtyTypeInfo>();

            if (this.IsAimRatio)
            {
                types.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                types.Add(new OrderQtyTypeInfo("交易组净值比例", 3));

            }
            else
            {
                types.Add(new OrderQtyTypeInfo("绝对数量", 1));
                types.Add(new OrderQtyTypeInfo("绝对金额", 2));
                types.Add(new OrderQtyTypeInfo("持仓比例", 4));
                types.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                types.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                types.Add(new OrderQtyTypeInfo("期初可用比例", 23));
            }
            types.Add(new OrderQtyTypeInfo("产品净值比例", 11));
            types.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
            types.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
            types = SystemFunctionCenter.Instance.GetVaildList(types, true);
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(types);
        }

        public override bool ValidateControl()
        {
            // Returns true when a check fails, the opposite sense of CheckData; a missing code is
            // reported before a missing account.
            if (SelectedContractCode == null)
            {
                Alert("请先选择一个代码！");
                return true;
            }

            if (AccountInfo == null)
            {
                Alert("请先选择一个账户！");
                return true;
            }

            return false;
        }

        public void SetVolumByCheck(int index, bool resetcalc = false)
        {
            // Turns quick button index 0 to 4 into a Volume. Validation failures clear all five
            // button selections. Ratio types set Volume to the button value itself, 100 × value /
            // 100, so a button of 50 gives 50; absolute types scale available funds or the
            // sellable quantity.
            if (ValidateControl())
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                return;
            }
            // Price stores an empty entry as 0, so an empty price, or a price below 0.00001, fails
            // this check.
            if (NeedPrice() && Price < 0.00001 && Price != null)
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                // The alert is queued with BeginInvoke and the method returns at once, with all
                // quick buttons deselected.
                base.Dispatcher.BeginInvoke(new Action(() => Alert("请输入" + this.PriceText + "！")), "SetVolumByCheck");
                return;
            }
            // index must be 0 to 4; any other value throws IndexOutOfRangeException from the array
            // access.
            double[] valueArr = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            CurrentDenominator = valueArr[index] / 100.0;

            // The account and position are read again so the sizing below uses current funds and
            // holdings.
            this.CalcAccount = GetAccountData();
            this.CalcPositon = GetHoldData();


            double price = (double)this.Price; // 价格
            if (this.PriceTypeInfo != null)
            {
                // For price types other than 1 and 12 with a quote, the upper limit price replaces
                // Price in the sizing below.
                if (this.PriceTypeInfo.Price_type != 1 && this.PriceTypeInfo.Price_type != 12 && this.RealTimeData != null)
                {
                    price = this.RealTimeData.UpperLimitPrice;
                }
            }

            // A missing account or position counts as 0 funds or 0 sellable, so absolute types
            // then give a volume of 0.
            double cBalance = this.CalcAccount != null ? this.CalcAccount.Available : 0; // 可用资金
            double cHold = this.CalcPositon != null ? this.CalcPositon.OrderAvailableQty : 0; // 可卖数量
            if (this.QtyTypeInfo == null)
            {
                this.Volume = 0;
                return;
            }
            // Type 1 buy: funds 100,000, button 50 (0.5), price 20 give 100,000 × 0.5 / 20 = 2,500
            // shares, not rounded to lots here. Type 2 buy: 100,000 / 10,000 × 0.5 = 5, in units
            // of 10,000. Type 2 sell: 1,000 sellable × 20 × 0.5 / 10,000 = 1.
            switch (this.QtyTypeInfo.Qty_type)
            {
                case 3: // 交易组净值比例
                case 9: // 交易组昨日估值净值比例
                case 17: // 交易组总资产比例
                    this.Volume = (100 * CurrentDenominator);
                    break;
                case 4: // 持仓比例
                    this.Volume = (100 * CurrentDenominator);
                    break;
                case 5:
                case 7:
                case 8:
                case 23: // 期初可用比例
                case 27: // 产品调整资产比例
                    this.Volume = (100 * CurrentDenominator);
                    break;
                case 1: // 绝对数量
                    if (this.IsSelectBuy)  // 买
                    {
                        this.Volume = (cBalance * CurrentDenominator / price);
                    }
                    else
                    {
                        this.Volume = cHold * CurrentDenominator;
                    }
                    break;
                case 2: // 绝对金额
                    if (this.IsSelectBuy)
                    {
                        this.Volume = ((cBalance) / 10000) * CurrentDenominator;
                    }
                    else
                    {
                        // 卖   
                        this.Volume = cHold * price * CurrentDenominator / 10000;

                    }
                    break;
                case 11: // 产品净值比例
                    this.Volume = (100 * CurrentDenominator);
                    break;
                default:
                    break;
            }
        }
        #region 属性
        /// <summary>
        /// 账户信息集合
        /// </summary>
        public ObservableCollection<AccountInfoModel> AccountInfos
        {
            get { return this.accountInfos; }
            set { SetProperty(ref this.accountInfos, value); }
        }
        private AccountInfoModel accountInfo;
        public AccountInfoModel AccountInfo
        {
            get { return this.accountInfo; }
            // Every assignment, even of the same value, publishes the selection, rebuilds
            // CalcAccount from AccountDC, recomputes and calls VerifyChangeConfig, because the
            // result of SetProperty is not checked.
            set
            {
                SetProperty(ref this.accountInfo, value);
                SelectAccount();
                // GetAccountData returns a new AccountInfo, or null when no account is selected or
                // AccountDC has no match.
                CalcAccount = GetAccountData();//设置当前账户的计算账户

                CalcEnableDatav();

                VerifyChangeConfig();
            }
        }

        /// <summary>
        /// Caption of the order button, set by OnDirChanged and DoSetParam from the direction and
        /// the quick price label.
        /// </summary>
        private string btnName;
        /// <summary>
        /// 按钮名称
        /// </summary>
        public string BtnName
        {
            get { return this.btnName; }
            set { SetProperty(ref this.btnName, value); }
        }
        private bool qtyTypeEnabled = true;
        /// <summary>
        /// 下单数量类型是否可用
        /// </summary>
        public bool QtyTypeEnabled
        {
            get { return this.qtyTypeEnabled; }
            set { SetProperty(ref this.qtyTypeEnabled, value); }
        }
        /// <summary>
        /// 切换下单数量类型发生变化引起的属性发生变化
        /// </summary>
        private void ChangedQtyType()
        {
            // Resets Volume to 0 and reconfigures the volume spinner for the new type. Type 1
            // steps by the code's MinUnit (100 with no code), has no decimals and is capped at
            // EnableVolumeValue. Type 2 has two decimals and a cap of BanlanceValue / 10,000 in
            // 万元, so 253,000 available caps it at 25. Every other type is a 0 to 100 percentage.
            if (QtyTypeInfo == null)
                return;

            this.Volume = 0;

            if (1 == QtyTypeInfo.Qty_type)
            {
                this.VolumeStepValue = this.SelectedContractCode != null ? this.SelectedContractCode.MinUnit : 100;
                this.VolumeDecimal = 0;
                this.VolumeMaxnum = this.EnableVolumeValue;
                this.VolumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";
                // ShortCutName labels the quick buttons: available funds for buys, sellable
                // quantity for sells; in target mode neither flag is set and the label keeps its
                // previous text.
                if (IsSelectBuy)
                    this.ShortCutName = "可用资金";
                else if (IsSelectSell)
                    this.ShortCutName = "可卖数量";
            }
            else
            {
                this.VolumeStepValue = 1;
                this.VolumeDecimal = 2;


                if (2 == QtyTypeInfo.Qty_type)
                {
                    this.VolumeMaxnum = (int)(BanlanceValue / 10000);
                    this.VolumeUnit = "万元";
                }
                else
                {
                    this.VolumeMaxnum = 100;
                    this.VolumeUnit = "%";

                }

                // The order quantity unit follows the code's StockUnit, with 股 when no code is
                // chosen.
                this.OrderVoumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";

                if (2 == QtyTypeInfo.Qty_type)
                {
                    if (IsSelectBuy)
                        this.ShortCutName = "可用资金";
                    else if (IsSelectSell)
                        this.ShortCutName = "可卖数量";
                }
                else
                {
                    // Ratio types other than type 2 label the quick buttons as ratios.
                    this.ShortCutName = "快捷比例";
                }
            }

        }
        private string enableVolumeName = "可买数量";
        public string EnableVolumeName
        {
            get { return this.enableVolumeName; }
            set
            {
                // Setting the name also refreshes EnableVolumeUnit from the code's StockUnit, with
                // 股 when no code is chosen.
                this.SetProperty(ref this.enableVolumeName, value);

                this.EnableVolumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";
            }
        }
        /// <summary>
        /// Largest quantity currently available to buy or sell, in shares; CheckData compares the
        /// order quantity against it and CalcEnableDatav copies it into VolumeMaxnum for type 1.
        /// </summary>
        private long enableVolumeValue;

        public long EnableVolumeValue
        {
            get { return this.enableVolumeValue; }
            set
            {
                this.SetProperty(ref this.enableVolumeValue, value);
            }
        }

        private string enableVolumeUnit;

        public string EnableVolumeUnit
        {
            get { return this.enableVolumeUnit; }
            set { this.SetProperty(ref this.enableVolumeUnit, value); }
        }

        private string orderVoumeUnit;

        public string OrderVoumeUnit
        {
            get { return this.orderVoumeUnit; }
            set { this.SetProperty(ref this.orderVoumeUnit, value); }
        }

        private string orderVoumeName = "订单金额";
        public string OrderVoumeName
        {
            get { return this.orderVoumeName; }
            set { this.SetProperty(ref this.orderVoumeName, value); }
        }

        private double? orderVoumeValue = 0;

        public double? OrderVoumeValue
        {
            get { return this.orderVoumeValue; }
            set
            {
                // A null assignment is stored as 0, so bindings never read null.
                if (!value.HasValue)
                {
                    value = 0;
                }

                this.SetProperty(ref this.orderVoumeValue, value);
            }
        }

        private double? orderAmtValue = 0;

        public double? OrderAmtValue
        {
            get { return this.orderAmtValue; }
            set
            {
                // A null assignment is stored as 0, like OrderVoumeValue.
                if (!value.HasValue)
                {
                    value = 0;
                }

                this.SetProperty(ref this.orderAmtValue, value);
            }
        }
        /// <summary>
        /// Available funds from CalcAccount.Available; ChangedQtyType and CalcEnableDatav divide it
        /// by 10,000 for the type 2 volume cap.
        /// </summary>
        private double banlanceValue;
        /// <summary>
        /// 可用资金
        /// </summary>
        public double BanlanceValue
        {
            get { return this.banlanceValue; }
            set
            {
                SetProperty(ref banlanceValue, value, "BanlanceValue");
            }
        }
        /// <summary>
        /// Trading-group NAV shown on the ticket, refreshed from CalcAccount.NAV by CalcEnableDatav
        /// and from the account data by AccountDataChanged.
        /// </summary>
        private double navValue;
        /// <summary>
        /// 交易组净值
        /// </summary>
        public double NavValue
        {
            get { return this.navValue; }
            set
            {
                SetProperty(ref navValue, value, "NavValue");
            }
        }
        private double beginEvaluNavValue;
        /// <summary>
        /// 交易组昨日估值净值
        /// </summary>
        public double BeginEvaluNavValue
        {
            get { return this.beginEvaluNavValue; }
            set
            {
                SetProperty(ref beginEvaluNavValue, value, "BeginEvaluNavValue");
            }
        }
        #endregion

        #region 不需要配置的变量
        /// <summary>
        /// Target-mode policy from achieve_goal. CalcOneQtyv reads only SellMore and BuyLess:
        /// SellMore turns a target that requires buying into 0, BuyLess turns one that requires
        /// selling into 0, and with ApproachGoal both directions pass.
        /// </summary>
        private bool ApproachGoal = false;
        private bool BuyLess = false;
        private bool SellMore = false;


        /// <summary>
        /// Position for the selected account and code, set by PosiDataChanged, SetVolumByCheck,
        /// OnStockCodeChanged and the type 23 sell case; it supplies sellable quantities, held
        /// quantities for ratios and the holding value in target mode.
        /// </summary>
        private StockPosiData calcPositon;

        private StockPosiData CalcPositon
        {
            get { return calcPositon; }
            set { SetProperty(ref calcPositon, value); }
        }
        /// <summary>
        /// AccountInfo object for the selected account, refreshed on account selection, capital and
        /// account changes and in SetVolumByCheck; it supplies funds and the ratio bases.
        /// </summary>
        private AccountInfo calcAccount;

        private AccountInfo CalcAccount
        {
            get { return calcAccount; }
            set { SetProperty(ref calcAccount, value); }
        }


        #endregion

        #region 显示注册制账户数据
        /// <summary>
        /// Recomputes NAV, available funds, previous-day valued NAV, the available buy or sell
        /// quantity, the order figures through CalaOrderVoume and the type 1 or 2 volume cap, and
        /// does nothing while NeedUpdate is false. Buy quantities are floored to lots of MinUnit:
        /// 105,000 at 10.3 gives 10,194 shares, floored to 10,100 with a lot of 100.
        /// </summary>
        private void CalcEnableDatav()
        {
            if (!NeedUpdate)
                return;
            int scale = 100;
            if (SelectedContractCode != null)
                scale = SelectedContractCode.MinUnit;
            // Without a code or an account, only the account figures are refreshed and the
            // available quantity is set to 0; CalaOrderVoume then zeroes the order figures when
            // PriceTypeInfo is set.
            if (SelectedContractCode == null || AccountInfo == null)
            {
                // 交易组净值
                if (this.CalcAccount != null)
                {
                    NavValue = this.CalcAccount.NAV;
                    BanlanceValue = this.CalcAccount.Available;
                    BeginEvaluNavValue = this.CalcAccount.BeginEvaluNAVAsset;

                    EnableVolumeValue = 0;
                    CalaOrderVoume();
                }
                return;
            }


            if (this.CalcAccount != null)
            {
                // Buy capacity uses ReferAvailable, while the displayed BanlanceValue uses
                // Available; the two fields are read separately.
                double cBalance = this.CalcAccount.ReferAvailable;
                NavValue = this.CalcAccount.NAV;
                BanlanceValue = this.CalcAccount.Available;
                BeginEvaluNavValue = this.CalcAccount.BeginEvaluNAVAsset;

                // A sell shows the position's OrderAvailableQty truncated to int, or 0 with no
                // position.
                if (IsSelectSell)
                {
                    EnableVolumeName = "可卖数量";
                    if (CalcPositon != null)
                    {
                        EnableVolumeValue = (int)CalcPositon.OrderAvailableQty;
                    }
                    else
                    {
                        EnableVolumeValue = 0;
                    }
                }
                else
                {
                    EnableVolumeName = "可买数量";
                    // With a priced order type the capacity needs Price above 0.000001; otherwise
                    // EnableVolumeValue keeps its previous value and only the label changes.
                    if (NeedPrice())
                    {
                        if (Price > 0.000001)
                        {
                            // In target mode the side comes from the sign of CalcOneQtyv: zero or
                            // negative shows the sellable holding, positive shows lots buyable at
                            // _lastPrice. CalcOneQtyv runs only when Volume is above 0.00001, and
                            // each run resets KCBErrorMsg and NeedStop.
                            if (IsAimRatio)
                            {
                                double HoldQty = 0;
                                if (CalcPositon != null)
                                {
                                    HoldQty = CalcPositon.OrderAvailableQty;
                                }
                                long checkValue = Volume != null && Volume > 0.00001 ? CalcOneQtyv() : 0;
                                EnableVolumeName = checkValue < 0.00001 ? "可卖数量" : "可买数量";
                                EnableVolumeValue = checkValue < 0.00001 ? (int)HoldQty : (int)(cBalance / _lastPrice) / scale * scale;

                                // With fixed-price splitting the capacity is computed again at the
                                // split price: market type 99 divides the funds by Price, other
                                // split types by SplitOrderParamModel.MaxPrice, both floored to
                                // lots.
                                if (this.SplitOrderParamModel.IsDoSplitOrder && this.SplitOrderParamModel.IsNotRandomPrice && this.SplitOrderParamModel.SplitPriceType != null)
                                {
                                    EnableVolumeValue = this.SplitOrderParamModel.SplitPriceType.Price_type == 99 // 市价
                                        ? (checkValue < 0.00001 ? (int)HoldQty : (int)(cBalance / (double)Price) / scale * scale)
                                        : checkValue < 0.00001
                                            ? (int)HoldQty
                                            : (int)(cBalance / this.SplitOrderParamModel.MaxPrice) / scale * scale;
                                }

                            }
                            else
                            {
                                // Ordinary buy: funds divided by Price and floored to lots.
                                EnableVolumeValue = (int)(cBalance / (double)Price) / scale * scale;

                                if (this.SplitOrderParamModel.IsDoSplitOrder && this.SplitOrderParamModel.IsNotRandomPrice && this.SplitOrderParamModel.SplitPriceType != null)
                                {
                                    EnableVolumeValue = this.SplitOrderParamModel.SplitPriceType.Price_type == 99 // 市价
                                                            ? (int)(cBalance / (double)Price) / scale * scale
                                                            : (int)(cBalance / this.SplitOrderParamModel.MaxPrice) / scale * scale;
                                }
                            }
                        }
                    }
                    else if (RealTimeData != null)
                    {
                        // Unpriced types with a quote follow the same target-mode rules as the
                        // priced branch above.
                        if (IsAimRatio)
                        {
                            double HoldQty = 0;

                            if (CalcPositon != null)
                            {
                                HoldQty = CalcPositon.OrderAvailableQty;
                            }
                            long checkValue = Volume != null && Volume > 0.00001 ? CalcOneQtyv() : 0;
                            EnableVolumeName = checkValue < 0.00001 ? "可卖数量" : "可买数量";
                            EnableVolumeValue = checkValue < 0.00001 ? (int)HoldQty : (int)(cBalance / _lastPrice) / scale * scale;

                            if (this.SplitOrderParamModel.IsDoSplitOrder && this.SplitOrderParamModel.IsNotRandomPrice && this.SplitOrderParamModel.SplitPriceType != null)
                            {
                                EnableVolumeValue = this.SplitOrderParamModel.SplitPriceType.Price_type == 99 // 市价
                                    ? (checkValue < 0.00001 ? (int)HoldQty : (int)(cBalance / (double)Price) / scale * scale)
                                    : checkValue < 0.00001
                                        ? (int)HoldQty
                                        : (int)(cBalance / this.SplitOrderParamModel.MaxPrice) / scale * scale;
                            }
                        }
                        else
                        {
                            // Without a typed price the buy capacity is funds divided by the upper
                            // limit price, floored to lots; a limit that is not positive gives 0.
                            EnableVolumeValue = RealTimeData.UpperLimitPrice > 0 ? (int)(cBalance / RealTimeData.UpperLimitPrice) / scale * scale : 0;

                            if (this.SplitOrderParamModel.IsDoSplitOrder && this.SplitOrderParamModel.IsNotRandomPrice && this.SplitOrderParamModel.SplitPriceType != null)
                            {
                                EnableVolumeValue = this.SplitOrderParamModel.SplitPriceType.Price_type == 99 // 市价
                                                        ? (int)(cBalance / (double)Price) / scale * scale
                                                        : (int)(cBalance / this.SplitOrderParamModel.MaxPrice) / scale * scale;
                            }
                        }
                    }
                }
            }
            // CalaOrderVoume runs on every path that gets this far, including sells and unpriced
            // types without a quote.
            CalaOrderVoume();

            // Only types 1 and 2 cap the volume input here; ratio types keep the cap of 100 set in
            // ChangedQtyType.
            if (this.QtyTypeInfo != null)
            {
                if (this.QtyTypeInfo.Qty_type == 1)
                {
                    this.VolumeMaxnum = EnableVolumeValue;
                }
                else if (this.QtyTypeInfo.Qty_type == 2)
                {
                    this.VolumeMaxnum = (int)(BanlanceValue / 10000);
                }

            }

        }


        /// <summary>
        /// Converts Volume in the current quantity type into a share count: positive for a buy, and
        /// in target mode negative for a sell. It picks a sizing price, maps the type to a raw
        /// quantity, then caps buys by ReferAvailable / price, rounds to lots of MinUnit and
        /// applies the minimum-quantity rules for codes that IsSTARMarketCode matches. KCBErrorMsg
        /// and NeedStop keep the outcome of the last call, and DoOrder reads them.
        /// </summary>
        private long CalcOneQtyv()
        {

            if (AccountInfo == null || QtyTypeInfo == null)
            {
                return 0;
            }

            // Cleared on each call so a message from an earlier quantity cannot block the current
            // one.
            KCBErrorMsg = "";
            NeedStop = false;

            double price = (double)Price;
            if (this.PriceTypeInfo != null)
            {
                // For price types other than 1 and 12 with a quote and Price 0, buys size at the
                // upper limit and sells at the lower limit, each falling back to LastPrice when
                // not positive, and target mode uses LastPrice. For example a buy with upper limit
                // 11.00 sizes at 11.00.
                if (this.PriceTypeInfo.Price_type != 1 && this.PriceTypeInfo.Price_type != 12 && this.RealTimeData != null)
                {
                    price = Price != 0 ? (double)Price : (IsSelectBuy ? (RealTimeData.UpperLimitPrice <= 0 ? RealTimeData.LastPrice : RealTimeData.UpperLimitPrice) : (IsSelectSell ? (RealTimeData.LowerLimitPrice <= 0 ? RealTimeData.LastPrice : RealTimeData.LowerLimitPrice) : RealTimeData.LastPrice));
                }
            }
            // When splitting is on, a fixed split price type overrides the price above. Market
            // type 99 uses the typed Price. Otherwise a sell is sized at MinPrice and a buy or
            // target at MaxPrice, so a buy is never sized at a price lower than the most it may pay.
            if (this.SplitOrderParamModel.IsDoSplitOrder && this.SplitOrderParamModel.IsNotRandomPrice && this.SplitOrderParamModel.SplitPriceType != null)
            {
                if (this.SplitOrderParamModel.SplitPriceType.Price_type == 99) // 市价
                {
                    price = (double)Price;
                }
                else
                {
                    price = this.IsSelectSell
                                    ? this.SplitOrderParamModel.MinPrice
                                    : this.SplitOrderParamModel.MaxPrice;
                }

            }
            long qty = 0;
            // Lot size is the code's MinUnit, with 100 when there is no code or MinUnit is 0, so
            // the lot divisions below never divide by zero.
            int iMul = 100;
            if (SelectedContractCode != null)
            {
                iMul = SelectedContractCode.MinUnit;
            }

            if (iMul == 0)
            {
                iMul = 100;
            }


            // Without an account object every type yields 0.
            var account = this.CalcAccount;
            if (account == null)
            {
                return 0;
            }

            switch (this.QtyTypeInfo.Qty_type)
            {
                case 1: // 绝对数量
                    // Type 1 takes Volume as the share count, truncated: 1,234.7 gives 1,234
                    // before lot handling.
                    qty = (long)this.Volume;
                    break;
                case 2: // 绝对金额

                    // Type 2 counts Volume in units of 10,000: 3.5 at price 12.5 gives 35,000 /
                    // 12.5 = 2,800 shares. The added 0.000001 lifts a result such as 2,799.9999999
                    // above 2,800 before truncation.
                    if (price > 0.000001)
                    {
                        qty = (long)((double)this.Volume * 10000 / price + 0.000001);
                    }

                    break;
                case 3: // 交易组净值比例
                case 9: // 交易组昨日估值净值比例
                case 11: // 产品净值比例
                case 17: // 交易组总资产比例
                case 27: // 产品调整资产比例
                    // The base value depends on the type through GetNAVByQtyType, for example NAV
                    // for 3 and AllAsset for 17.
                    var nav = GetNAVByQtyType(account, this.QtyTypeInfo.Qty_type);

                    if (IsSelectBuy && price > 0)
                    {
                        // Buy: Volume percent of the base divided by the price, so 5% of 2,000,000
                        // at 25 gives 4,000 shares.
                        qty = (long)((((double)Volume / 100) * nav) / price);
                    }
                    else if (IsSelectSell && price > 0)
                    {
                        qty = (long)(((double)Volume / 100 * nav) / price + 0.000001);

                    }
                    else if (IsAimRatio && _lastPrice > 0)
                    {
                        // Target: allAmt is the target value, Volume percent of the base, minus
                        // the holding valued at _lastPrice; positive means buy, negative means
                        // sell, and the sign is kept. Target 10% of 1,000,000 is 100,000; a
                        // holding of 5,000 at 30 is 150,000; allAmt is −50,000 and qty −1,666,
                        // unless BuyLess forces 0.
                        StockPosiData currPosition = CalcPositon;

                        double positionAmt = 0;

                        if (currPosition != null)
                        {
                            positionAmt = currPosition.HoldQty * _lastPrice;
                        }


                        if (_lastPrice > 0.0000001)
                        {
                            double allAmt = (double)Volume / 100 * nav - positionAmt;

                            if (allAmt > 0.0000001)
                            {
                                if (SellMore)
                                {
                                    qty = 0;
                                }
                                else
                                {
                                    qty = (long)(((double)allAmt) / _lastPrice);
                                }
                            }
                            else
                            {
                                if (BuyLess)
                                {
                                    qty = 0;
                                }
                                else
                                {
                                    qty = (long)(((double)allAmt) / _lastPrice);
                                }
                            }
                        }
                    }
                    break;
                case 4: // 持仓比例

                    var currPosi = CalcPositon;

                    if (currPosi != null)
                    {
                        // Type 4 takes Volume percent of HoldQty: 50% of 1,250 gives 625 before
                        // lot handling; with no position the quantity stays 0.
                        qty = (long)(((double)this.Volume / 100 * currPosi.HoldQty) + 0.000001);
                    }

                    break;
                case 5:
                    if (price > 0)
                    {
                        // Type 5 takes Volume percent of ReferAvailable and converts it to shares
                        // at the price.
                        qty = (long)(((double)this.Volume / 100 * account.ReferAvailable) / price);
                    }
                    break;
                case 6:
                    if (price > 0)
                    {
                        // Type 6 takes ReferAvailable minus Volume and divides by the price:
                        // 50,000 funds, Volume 10,000, price 20 give 2,000.
                        qty = (long)((account.ReferAvailable - (double)this.Volume) / price);
                    }
                    break;
                case 23: // 期初可用比例
                    // Type 23: buys take Volume percent of BeginAmt over the price, sells take
                    // Volume percent of BeginQty from a freshly read position, which also replaces
                    // CalcPositon; target mode gives 0. The price must be positive for either
                    // side.
                    if (price > 0)
                    {
                        if (IsSelectBuy)
                        {
                            qty = (long)(((double)this.Volume / 100 * account.BeginAmt) / price);
                        }
                        else if (IsSelectSell)
                        {
                            CalcPositon = GetHoldData();

                            if (CalcPositon != null)
                            {
                                qty = (long)((double)this.Volume / 100 * CalcPositon.BeginQty);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            if (IsSelectBuy)
            {
                //买入时
                double enableQty = 0;

                bool isKCB = true;

                AccountDC.Ins.FastFindFirst(new AccountKey(account.ProductNo, account.AssetAccoNo, account.ExchGroupNo));
                // Buys are capped at ReferAvailable / price whole shares; a zero price leaves the
                // cap at 0, so any positive quantity becomes 0.
                double balance = account.ReferAvailable;

                if (price > 0)
                {
                    enableQty = (long)(balance / price);
                }

                if (qty > enableQty && isKCB)
                {
                    qty = (long)enableQty;
                }

                // A code that IsSTARMarketCode matches with a quantity under MinQty sets NeedStop,
                // which makes DoOrder alert and stop instead of asking.
                if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode) && qty < SelectedContractCode.MinQty)
                {
                    KCBErrorMsg = "买入数量不符合科创板交易规则。";
                    NeedStop = true;
                }

                // Lot flooring comes after the minimum check, so the check sees the unfloored
                // quantity; 2,345 with a lot of 100 becomes 2,300.
                qty = qty / iMul * iMul;
            }
            else if (IsSelectSell)
            {
                //卖出时
                StockPosiData position = CalcPositon;

                // With no position the sell quantity is only floored to lots and returned,
                // skipping the sellable cap and the minimum-quantity checks.
                if (position == null)
                {
                    qty = qty / iMul * iMul;

                    return qty;
                }

                // Odd-lot tolerance: a quantity over OrderAvailableQty by less than one lot
                // becomes exactly OrderAvailableQty, so 1,300 with 1,250 sellable and a lot of 100
                // becomes 1,250. Larger excesses stay and CheckData reports them.
                if (qty > position.OrderAvailableQty) // 数量大于可卖数量时
                {
                    if ((qty - position.OrderAvailableQty) < iMul) // 可卖数量可能不是100整数倍
                    {
                        qty = (int)position.OrderAvailableQty;
                    }
                }

                // For codes IsSTARMarketCode matches: if the holding reaches MinQty, a quantity
                // under MinQty gets a warning; otherwise any quantity other than the full holding
                // does. NeedStop stays false, so DoOrder only asks for confirmation. Either way
                // the quantity is floored to lots.
                if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                {
                    if (position.HoldQty >= SelectedContractCode.MinQty)
                    {
                        if (qty < SelectedContractCode.MinQty)
                        {
                            KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                        }
                        qty = qty / iMul * iMul;

                    }
                    else
                    {
                        if (qty != position.HoldQty)
                        {
                            KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                        }
                        qty = qty / iMul * iMul;
                    }
                }
                else
                {
                    // Other codes keep an odd remainder only when it equals the holding's
                    // remainder, so an odd-lot tail can be sold. Holding 1,250 and quantity 1,250:
                    // 50 equals 50, kept. Quantity 1,230: 30 differs from 50, floored to 1,200.
                    if (Math.Abs(qty % iMul) != position.HoldQty % iMul)//将不足100的股数不能交易的情况考虑在内
                    {
                        qty = qty / iMul * iMul;
                    }
                }

                if (qty < 0)
                {
                    qty = 0;
                }
            }
            else
            {
                // Target mode: the sign picks the branch. A positive quantity follows the buy
                // rules above; zero or negative follows the sell rules on absolute values, and the
                // sign is kept.
                if (qty > 0)
                {
                    //买入时
                    double enableQty = 0;

                    bool isKCB = true;

                    AccountDC.Ins.FastFindFirst(new AccountKey(account.ProductNo, account.AssetAccoNo, account.ExchGroupNo));


                    double balance = account.ReferAvailable;



                    if (price > 0)
                    {
                        enableQty = (long)(balance / price);
                    }

                    if (qty > enableQty && isKCB)
                    {
                        qty = (long)enableQty;
                    }

                    if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode) && qty < SelectedContractCode.MinQty)
                    {
                        KCBErrorMsg = "买入数量不符合科创板交易规则。";
                        NeedStop = true;
                    }
                    qty = qty / iMul * iMul;
                }
                else
                {


                    //卖出时
                    StockPosiData position = CalcPositon;

                    // In target mode a sell without a position returns 0.
                    if (position == null)
                    {
                        return 0;
                    }

                    if (Math.Abs(qty) > position.OrderAvailableQty) // 数量大于可卖数量时
                    {
                        if ((Math.Abs(qty) - position.OrderAvailableQty) < iMul) // 可卖数量可能不是100整数倍
                        {
                            // The odd-lot tolerance here sets the quantity to minus
                            // OrderAvailableQty, keeping the sell sign.
                            qty = (-1) * (long)position.OrderAvailableQty;
                        }
                    }


                    if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                    {
                        if (position.HoldQty >= SelectedContractCode.MinQty)
                        {
                            if (Math.Abs(qty) < SelectedContractCode.MinQty)
                            {
                                KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                            }
                            // Integer division truncates toward zero, so negative quantities are
                            // floored toward zero too: −1,666 / 100 × 100 = −1,600.
                            qty = qty / iMul * iMul;

                        }
                        else
                        {
                            if (Math.Abs(qty) != position.HoldQty)
                            {
                                KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                            }
                            qty = qty / iMul * iMul;
                        }
                    }
                    else
                    {
                        // Math.Abs makes the remainder non-negative before comparing: −1,250 % 100
                        // is −50, whose absolute value 50 matches a holding of 1,250, so the odd
                        // lot is kept.
                        if (Math.Abs(qty % iMul) != position.HoldQty % iMul)//将不足100的股数不能交易的情况考虑在内
                        {
                            qty = qty / iMul * iMul;
                        }
                    }

                }
            }

            return qty;
        }

        /// <summary>
        /// Maps a quantity-type code to the account value used as the percentage base; unlisted
        /// codes return 0, which makes ratio quantities 0. Code 22 sums RMBMarketValue over
        /// positions of StockType 1 in the account's product whose product, asset account and
        /// trading group all have status "1"; code 27 asks ProductAssetChangeDC for the product's
        /// value.
        /// </summary>
        public double GetNAVByQtyType(AccountInfo account, int QtyType)
        {
            switch(QtyType)
                {
                case 3: // 交易组净值比例
                    return account.NAV;
                case 8:
                    return account.BeginNAV;
                case 9: // 交易组昨日估值净值比例
                    return account.BeginEvaluNAVAsset;
                case 10:
                    return account.ProductBeginEvaluNAVAsset;
                case 11: // 产品净值比例
                case 21:
                    return account.ProductNAV;
                case 15:
                    return account.FirstAsset;
                case 16:
                    return account.ProductFirstAsset;
                case 17: // 交易组总资产比例
                    return account.AllAsset;
                case 19:
                    return account.PdAllAsset;
                case 22: // 产品持仓市值
                    return PosiDC.Ins.StockPosi.FindAll(o => o.Code != null && o.Code.CodeInfo.StockType == 1 && o.Account.Product.No == account.ProductNo && "1".Equals( o.Account.Product.Status)&& "1".Equals(o.Account.AssetAccount.Status)&& "1".Equals(o.Account.ExchGroup.Status)).Sum(o=>o.RMBMarketValue);
                case 27: // 产品调整资产比例
                    return ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.ProductNo);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Price bounds computed by CheckRegistLimitCallAuction (the Call pair) and
        /// CheckRegistLimitContinAuction (the other pair); 0 means no bound. The continuous-auction
        /// check also reads the Call pair, and in one branch writes it.
        /// </summary>
        private double RegistCallLimitMaxPrice;
        private double RegistCallLimitMinPrice;
        private double RegistLimitMaxPrice;
        private double RegistLimitMinPrice;

        /// <summary>
        /// Logs a warning when the typed price leaves the auction band, for price type 1 and
        /// StockType 1 codes where IfLimitPrice is true. From 9:15 to 9:25, exchange 1 codes not
        /// matched by IsSTARMarketCode use 0.5 to 9 × PrevClose, and exchange 2 codes not matched
        /// by IsSTARTSZGEMMarketCode use 9 × PrevClose with no floor; from 14:57 to 15:00 both use
        /// 0.9 to 1.1 × LastPrice.
        /// </summary>
        private void CheckRegistLimitCallAuction()
        {
            RegistCallLimitMaxPrice = 0;
            RegistCallLimitMinPrice = 0;
            if (PriceTypeInfo == null || PriceTypeInfo.Price_type != 1)
                return;
            if (SelectedContractCode == null)
                return;
            if (SelectedContractCode.StockType != 1)
                return;


            // Time of day truncated to whole seconds; the window tests are strict, so exactly
            // 9:15:00 or 9:25:00 falls outside.
            TimeSpan currtime = new TimeSpan(DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, DateTime.Now.TimeOfDay.Seconds);

            var begin1 = new TimeSpan(9, 15, 0);
            var end1 = new TimeSpan(9, 25, 0);
            var begin2 = new TimeSpan(14, 57, 0);
            var end2 = new TimeSpan(15, 00, 0);
            // IfLimitPrice returns true only when RealTimeData is set, so the quote fields read
            // below are present.
            if (SelectedContractCode != null && IfLimitPrice(SelectedContractCode.CodeNo))
            {
                if (currtime > begin1 && currtime < end1)
                {
                    if (SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                    {
                        // PrevClose 10.00 gives a band of 5.00 to 90.00.
                        RegistCallLimitMaxPrice = RealTimeData.PrevClose * 9;
                        RegistCallLimitMinPrice = RealTimeData.PrevClose * 0.5;
                    }
                    else if (SelectedContractCode.ExchangeNo == 2 && !ContractCodeCenter.IsSTARTSZGEMMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                    {
                        RegistCallLimitMaxPrice = RealTimeData.PrevClose * 9;
                        RegistCallLimitMinPrice = 0;
                    }
                }
                else if (currtime > begin2 && currtime < end2)
                {
                    if ((SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode)) || (SelectedContractCode.ExchangeNo == 2 && !ContractCodeCenter.IsSTARTSZGEMMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode)))
                    {
                        // LastPrice 20.00 gives a band of 18.00 to 22.00.
                        RegistCallLimitMaxPrice = RealTimeData.LastPrice * 1.1;
                        RegistCallLimitMinPrice = RealTimeData.LastPrice * 0.9;
                    }
                }
            }
            // Bounds are rounded to 2 decimals with midpoints away from zero before the
            // comparison.
            RegistCallLimitMaxPrice = Math.Round(RegistCallLimitMaxPrice, 2, MidpointRounding.AwayFromZero);
            RegistCallLimitMinPrice = Math.Round(RegistCallLimitMinPrice, 2, MidpointRounding.AwayFromZero);

            string msg = null;
            // Price is nullable; with no value both lifted comparisons are false, so no warning is
            // logged. The message is logged only when RegistTradePriceMsg is on.
            if ((RegistCallLimitMaxPrice != 0 && Price > RegistCallLimitMaxPrice)
                || (RegistCallLimitMinPrice != 0 && Price < RegistCallLimitMinPrice))
            {
                if (_localConfig.RegistTradePriceMsg)
                {
                    msg = string.Format("输入价格{0:N2}超过注册制规则限制范围价格[{1:N2},{2:N2}]!", Price, RegistCallLimitMinPrice, RegistCallLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(msg);
                }
            }
        }

        /// <summary>
        /// Decides whether the price-band checks apply. When the quote has both limits at 0, it
        /// queries pubL_1_78 synchronously on the DB channel and returns true when the stored down
        /// and up limits both fall outside 0.01 to 999,999.99. It also returns true when
        /// BeginDelistinglDate or OnPublicAgainDate equals the operator's InitDate; otherwise
        /// false, and false when there is no quote.
        /// </summary>
        private bool IfLimitPrice(int iStockCodeNo)
        {
            if (RealTimeData != null)
            {
                if (RealTimeData.UpperLimitPrice == 0 && RealTimeData.LowerLimitPrice == 0)
                {
                    RequestpubL_1_78 request = new RequestpubL_1_78(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                    request.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(request.CommonDTO.function_code);
                    request.stock_code_no = iStockCodeNo;
                    ResponsepubL_1_78 response = CommServiceHelper.Ins[Channel.DB].SyncExecute<ResponsepubL_1_78>(request);
                    if (response.IsSuccess)
                    {
                        var item = response as ResponsepubL_1_78;
                        if (item != null && item.DataList.Count > 0)
                        {
                            //这里有可能上市首日 没有涨跌停价格，我们以常识为判断标准
                            if (item.DataList[0].down_limit_price > 0.01
                                && item.DataList[0].down_limit_price < 999999.99) { }
                            //如果是没有跌停价格 则继续判断
                            else if (item.DataList[0].up_limit_price > 0.01
                                && item.DataList[0].up_limit_price < 999999.99) { }
                            //如果没有涨跌停价格 则不需要判断
                            else
                            { return true; }
                        }
                    }

                }
            }
            if (RealTimeData != null)
            {
                //如果是上市首日 则表示不算超过价格
                if (RealTimeData.BeginDelistinglDate == OperatorManager.Instance.GetOperatorInfo().InitDate
                    || RealTimeData.OnPublicAgainDate == OperatorManager.Instance.GetOperatorInfo().InitDate)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks the typed price against continuous-auction bands from 9:30 to 11:30 and 13:00 to
        /// 14:57, for price type 1 and StockType 1. With no quote or StopFlag 4 it may set the Call
        /// pair to 0.9 to 1.1 × LastPrice; otherwise it sets a one-sided cap for buys or floor for
        /// sells from a reference price.
        /// </summary>
        private void CheckRegistLimitContinAuction(bool isBuy)
        {
            RegistLimitMaxPrice = 0;
            RegistLimitMinPrice = 0;
            if (PriceTypeInfo == null || PriceTypeInfo.Price_type != 1)
                return;
            if (SelectedContractCode == null)
                return;
            if (SelectedContractCode.StockType != 1)
                return;
            TimeSpan currtime = new TimeSpan(DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, DateTime.Now.TimeOfDay.Seconds);
            var begin1 = new TimeSpan(9, 30, 0);
            var end1 = new TimeSpan(11, 30, 0);
            var begin2 = new TimeSpan(13, 00, 0);
            var end2 = new TimeSpan(14, 57, 0);

            if ((currtime > begin1 && currtime < end1) || (currtime > begin2 && currtime < end2))
            {
                // With no quote IfLimitPrice returns false, so the LastPrice read in this branch
                // is reached only when a quote exists.
                if (this.RealTimeData == null || RealTimeData.StopFlag == 4)
                {
                    if (IfLimitPrice(SelectedContractCode.CodeNo))
                    {
                        if ((SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode)) || (SelectedContractCode.ExchangeNo == 2 && !ContractCodeCenter.IsSTARTSZGEMMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode)))
                        {
                            RegistCallLimitMaxPrice = RealTimeData.LastPrice * 1.1;
                            RegistCallLimitMinPrice = RealTimeData.LastPrice * 0.9;
                        }
                    }
                }
                else
                {
                    double referPrice = 0;
                    // Codes matched by IsSTARMarketCode: buys are capped 2% above the best ask
                    // (else bid, last, previous close), sells floored 2% below the best bid chain.
                    // If 2% is under one price step, one step is used: reference 0.40 with step
                    // 0.01 gives 0.008, so the cap is 0.41.
                    if ((SelectedContractCode.ExchangeNo == 1 && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode)))
                    {
                        if (isBuy)
                        {
                            referPrice = RealTimeData.SellPrice1 != 0 ? RealTimeData.SellPrice1 : (RealTimeData.BuyPrice1 != 0 ? RealTimeData.BuyPrice1 : (RealTimeData.LastPrice != 0 ? RealTimeData.LastPrice : RealTimeData.PrevClose));
                            RegistLimitMaxPrice = referPrice * 1.02;
                            RegistLimitMinPrice = 0;
                            if (Math.Abs(RegistLimitMaxPrice - referPrice) < this.PriceStepValue)
                            {
                                RegistLimitMaxPrice = referPrice + this.PriceStepValue;
                            }
                        }
                        else
                        {
                            referPrice = RealTimeData.BuyPrice1 != 0 ? RealTimeData.BuyPrice1 : (RealTimeData.SellPrice1 != 0 ? RealTimeData.SellPrice1 : (RealTimeData.LastPrice != 0 ? RealTimeData.LastPrice : RealTimeData.PrevClose));
                            RegistLimitMaxPrice = 0;
                            RegistLimitMinPrice = referPrice * 0.98;
                            if (Math.Abs(RegistLimitMinPrice - referPrice) < this.PriceStepValue)
                            {
                                RegistLimitMinPrice = referPrice - this.PriceStepValue;
                            }
                        }
                    }
                    else if ((SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode)) || SelectedContractCode.ExchangeNo == 2)
                    {
                        // Other exchange 1 codes and all exchange 2 codes use the wider of 2% and
                        // ten price steps: a buy reference of 5.00 with step 0.01 gives max(5.10,
                        // 5.10) = 5.10; 20.00 gives max(20.40, 20.10) = 20.40.
                        if (isBuy)
                        {
                            RegistLimitMinPrice = 0;
                            referPrice = RealTimeData.SellPrice1 != 0 ? RealTimeData.SellPrice1 : (RealTimeData.BuyPrice1 != 0 ? RealTimeData.BuyPrice1 : (RealTimeData.LastPrice != 0 ? RealTimeData.LastPrice : RealTimeData.PrevClose));
                            RegistLimitMaxPrice = Math.Max(referPrice * 1.02, referPrice + 10 * this.PriceStepValue);
                        }
                        else
                        {
                            RegistLimitMaxPrice = 0;
                            referPrice = RealTimeData.BuyPrice1 != 0 ? RealTimeData.BuyPrice1 : (RealTimeData.SellPrice1 != 0 ? RealTimeData.SellPrice1 : (RealTimeData.LastPrice != 0 ? RealTimeData.LastPrice : RealTimeData.PrevClose));
                            RegistLimitMinPrice = Math.Min((referPrice * 0.98), (referPrice - 10 * this.PriceStepValue));
                        }
                    }
                }
            }

            // Bounds are rounded to 2 decimals with midpoints away from zero.
            RegistLimitMaxPrice = Math.Round(RegistLimitMaxPrice, 2, MidpointRounding.AwayFromZero);
            RegistLimitMinPrice = Math.Round(RegistLimitMinPrice, 2, MidpointRounding.AwayFromZero);

            string msg = null;
            // The Call pair is checked first; it may still hold values from
            // CheckRegistLimitCallAuction, which DoOK and OnPriceChanged run just before this
            // method. Only when it passes is the one-sided cap or floor checked.
            if (_localConfig.RegistTradePriceMsg)
            {
                //先判断集合竞价规则
                if ((RegistCallLimitMaxPrice != 0 && Price > RegistCallLimitMaxPrice)
            || (RegistCallLimitMinPrice != 0 && Price < RegistCallLimitMinPrice))
                {
                    msg = string.Format("输入价格{0:N2}超过注册制规则限制范围价格[{1:N2},{2:N2}]!", Price, RegistCallLimitMinPrice, RegistCallLimitMaxPrice);
                    MessageLogCenter.Instance.AddErrorMessage(msg);
                }
                else if (isBuy)
                {
                    if (RegistLimitMaxPrice != 0 && Price > RegistLimitMaxPrice)
                    {
                        msg = string.Format("输入价格{0:N2}高于注册制规则限制最高价格{1:N2}!", Price, RegistLimitMaxPrice);
                        MessageLogCenter.Instance.AddErrorMessage(msg);
                        return;
                    }
                }
                else
                {
                    if (RegistLimitMinPrice != 0 && Price < RegistLimitMinPrice)
                    {
                        msg = string.Format("输入价格{0:N2}低于注册制规则限制最低价格{1:N2}!", Price, RegistLimitMinPrice);
                        MessageLogCenter.Instance.AddErrorMessage(msg);
                    }
                }
            }
        }

        private ParamNameValue _quicksellPriceType;

        public ParamNameValue QuickSellPriceType
        {
            get { return this._quicksellPriceType; }
            set
            {
                // Null and same-instance assignments are ignored, so the object made in the
                // constructor stays in place and DoSetParam updates its ParamValue directly.
                if (!object.ReferenceEquals(this._quicksellPriceType, value) && value != null)
                {
                    this.SetProperty(ref this._quicksellPriceType, value);
                }
            }

        }

        private ParamNameValue _quickbuyPriceType;

        public ParamNameValue QuickBuyPriceType
        {
            get { return this._quickbuyPriceType; }
            set
            {
                // Same guard as QuickSellPriceType.
                if (!object.ReferenceEquals(this._quickbuyPriceType, value) && value != null)
                {
                    this.SetProperty(ref this._quickbuyPriceType, value);
                }
            }

        }

        /// <summary>
        /// 输出配置
        /// </summary>
        public override void DoSetParam()
        {
            // Shows the parameter dialog; only on true does it reload config and reapply what the
            // dialog controls: price types, quick price captions, button name, goal policy, link
            // flag, shortcut keys and quick quantities. It then publishes OnParamChangedEventArgs,
            // republishes the account and calls NotifyControlFocusHandler with ParamUpdate.
            StockBasicaramDlgViewModel dialogVM = new StockBasicaramDlgViewModel();

            if (base.ShowDialog<StockBasicaramDlgView>(dialogVM) == true)
            {
                this.LoadConfig(ConfigType);

                _localConfig.BuyPriceType = ConfigCenter.Instance.GetConfigInt(ConfigType, "buy_price_type", 0);
                _localConfig.SellPriceType = ConfigCenter.Instance.GetConfigInt(ConfigType, "sell_price_type", 0);

                QuickBuyPriceType.ParamValue = ConfigCenter.Instance.GetConfigStr(ConfigType, "quick_buy_pirce_key");
                QuickSellPriceType.ParamValue = ConfigCenter.Instance.GetConfigStr(ConfigType, "quick_sell_pirce_key");

                // The caption follows the direction: a buy with quick price label P reads 买入(P), a
                // blank label gives 买入, and target mode reads 目标.
                if (IsSelectBuy)
                {
                    if (string.IsNullOrWhiteSpace(QuickBuyPriceType.ParamValue))
                    {
                        BtnName = "买入";
                    }
                    else
                    {
                        BtnName = "买入(" + QuickBuyPriceType.ParamValue + ")";
                    }

                }
                else if (IsSelectSell)
                {
                    if (string.IsNullOrWhiteSpace(QuickSellPriceType.ParamValue))
                    {
                        BtnName = "卖出";
                    }
                    else
                    {
                        BtnName = "卖出(" + QuickSellPriceType.ParamValue + ")";
                    }
                }
                else
                {
                    BtnName = "目标";
                }
                // Same achieve_goal mapping as the constructor, read from the reloaded config.
                int iGoalConfig = ConfigCenter.Instance.GetConfigInt(ConfigType, "achieve_goal", 3);
                if (iGoalConfig == 1)
                {
                    BuyLess = true;
                    this.ApproachGoal = this.SellMore = false;
                }
                else if (iGoalConfig == 2)
                {
                    SellMore = true;
                    this.BuyLess = this.ApproachGoal = false;
                }
                else
                {
                    ApproachGoal = true;
                    this.SellMore = this.BuyLess = false;
                }

                _linkHold = ConfigCenter.Instance.GetConfigBool(ConfigType, "link_hold", _linkHold);

                ShortCutKeyInit();
                ChangeKJQ();

                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs() { ClientType = this._clientType });

                SelectAccount();

                NotifyControlFocusHandler("ParamUpdate");
            }
        }

        protected override void ChangeKJQ()
        {
            // With isdiffdir, buy, sell and target each use their own template slots, 1 to 5, 6 to
            // 10 and 11 to 15; otherwise slots 1 to 5 serve every direction. Values are rounded to
            // _quickQtyDec places.
            if (isdiffdir)
            {
                base.ChangeKJQ();
                if (IsSelectBuy)
                {
                    //买入设置配置文件的快捷方式
                    KJQty1 = Math.Round(_localConfig.ShortCutValue1, this._quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue2, this._quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue3, this._quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue4, this._quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue5, this._quickQtyDec);
                }
                else if (IsSelectSell)
                {
                    //卖出快捷设置
                    KJQty1 = Math.Round(_localConfig.ShortCutValue6, this._quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue7, this._quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue8, this._quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue9, this._quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue10, this._quickQtyDec);
                }
                else if (IsAimRatio)
                {
                    //目标设置配置文件的快捷方式
                    KJQty1 = Math.Round(_localConfig.ShortCutValue11, this._quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue12, this._quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue13, this._quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue14, this._quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue15, this._quickQtyDec);
                }
            }
            else
            {
                KJQty1 = Math.Round(_localConfig.ShortCutValue1, this._quickQtyDec);
                KJQty2 = Math.Round(_localConfig.ShortCutValue2, this._quickQtyDec);
                KJQty3 = Math.Round(_localConfig.ShortCutValue3, this._quickQtyDec);
                KJQty4 = Math.Round(_localConfig.ShortCutValue4, this._quickQtyDec);
                KJQty5 = Math.Round(_localConfig.ShortCutValue5, this._quickQtyDec);
            }
            // All five quick buttons are deselected, and each label gets a % suffix unless its
            // ShortCutType flag is true: 25 with the flag off reads 25%. The flags are always
            // ShortCutType1 to 5, whichever slot group was read.
            this.IsSelectKJQ1 = this.IsSelectKJQ2 = this.IsSelectKJQ3 = this.IsSelectKJQ4 = this.IsSelectKJQ5 = false;
            KJQty1_Content = Math.Round(KJQty1, this._quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, this._quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, this._quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, this._quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, this._quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");
        }

        public AccountInfo GetAccountData()
        {
            if (AccountInfo != null)
            {
                // Looks up the selected account in AccountDC by product, asset account and trading
                // group and wraps it in a new AccountInfo; null when nothing is selected or found.
                var account = AccountDC.Ins.FastFindFirst(new AccountKey(AccountInfo.Product_No, AccountInfo.AssetAccoNo, AccountInfo.Exch_group_No));

                if (account != null)
                {
                    return new AccountInfo(account);
                }
            }

            return null;
        }

        public StockPosiData GetHoldData()
        {

            // Position for the selected account and code from PosiDC, or null unless both are
            // selected.
            if (SelectedContractCode != null && AccountInfo != null)
            {
                return PosiDC.Ins.StockPosi.FastFindFirst(AccountInfo.Product_No, AccountInfo.AssetAccoNo, AccountInfo.Exch_group_No, SelectedContractCode.CodeNo);
            }

            return null;
        }

        /// <summary>
        /// 计算账户的可交易数量
        /// </summary>
        private void CalaOrderVoume()
        {
            // Fills the order quantity and amount under the ticket; nothing happens without
            // PriceTypeInfo. Priced types need an account, code, quantity type and Price above
            // 0.0000001 and value the order at Price; unpriced types need a quote and value it at
            // UpperLimitPrice. Missing inputs set both figures to 0.
            if (PriceTypeInfo != null)
            {
                if (NeedPrice())
                {
                    if (AccountInfo != null && this.Price > 0.0000001 && this.QtyTypeInfo != null && this.SelectedContractCode != null)
                    {
                        OrderVoumeValue = 0;
                        OrderAmtValue = 0;
                        OrderVoumeUnit = "";

                        var qty = CalcOneQtyv();

                        // The quantity shown is the absolute value of CalcOneQtyv: a target sell
                        // of −1,600 shows 1,600, and at price 12.5 an amount of 20,000.
                        OrderVoumeValue = Math.Abs(qty);

                        OrderAmtValue = (this.Price * OrderVoumeValue);

                        OrderVoumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";

                        if (this.SelectedContractCode == null)
                        {
                            OrderVoumeValue = 0;
                            OrderAmtValue = 0;
                        }
                    }
                    else
                    {
                        OrderVoumeValue = 0;
                        OrderAmtValue = 0;
                    }
                }
                else
                {
                    if (AccountInfo != null && RealTimeData != null && this.QtyTypeInfo != null && this.SelectedContractCode != null)
                    {
                        OrderVoumeValue = 0;
                        OrderAmtValue = 0;
                        OrderVoumeUnit = "";

                        var qty = CalcOneQtyv();

                        OrderVoumeValue = Math.Abs(qty);
                        OrderAmtValue = (RealTimeData.UpperLimitPrice * qty);

                        OrderVoumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";

                        if (this.SelectedContractCode == null)
                        {
                            OrderVoumeValue = 0;
                            OrderAmtValue = 0;
                        }
                    }
                    else
                    {
                        OrderVoumeValue = 0;
                        OrderAmtValue = 0;
                    }
                }
            }
        }
        #endregion

        #region 核心方法

        /// <summary>
        /// Collects non-blocking warnings from CheckData, comma separated; DoOrder and OrderConfirm
        /// show it in their confirmation panel, and a non-empty value makes OrderConfirm ask even
        /// when befor_confirm is off.
        /// </summary>
        private string ErrorMsg = "";
        /// <summary>
        /// Set by CalcOneQtyv for the minimum-quantity rules; DoOrder alerts and stops when
        /// NeedStop is true, otherwise it asks for confirmation with this text.
        /// </summary>
        private string KCBErrorMsg = "";
        private bool NeedStop;
        /// <summary>
        /// The shuffled child orders of the latest multi-order send; the direct-send callback path
        /// finds entries here by Str_Temp.
        /// </summary>
        private List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();

        /// <summary>
        /// Returns false after an alert on hard failures: no account, no code, missing price for
        /// priced types, no volume outside target mode, no quantity types, or a computed quantity
        /// of 0. Softer problems (price outside the limits, quantity above the available figure,
        /// fees above available funds) go into ErrorMsg and do not block.
        /// </summary>
        private bool CheckData()
        {
            ErrorMsg = "";
            if (this.AccountInfo == null)
            {
                Alert("请选择一个账户");
                return false;
            }

            if (this.SelectedContractCode == null)
            {
                Alert("请输入证券代码！");
                return false;
            }

            if (Price < 0.000001 && NeedPrice())
            {
                Alert("请输入" + this.PriceText + "！");
                return false;
            }

            if (Volume <= 0.000001 && !IsAimRatio)
            {
                Alert("请输入数量参数！");
                return false;
            }
            if (this.QtyTypeInfo == null || this.QtyTypeInfos == null || this.QtyTypeInfos.Count == 0)
            {
                Alert("未设置数量策略，无法下达订单");
                return false;
            }
            if (RealTimeData != null && NeedPrice())
            {
                // Limit checks skip StockType 21 to 49, and a limit of 0 on either side counts as
                // absent.
                if (SelectedContractCode.StockType < 21 || SelectedContractCode.StockType > 49)
                {
                    if ((Price < RealTimeData.LowerLimitPrice && RealTimeData.LowerLimitPrice > 0) || (Price > RealTimeData.UpperLimitPrice && RealTimeData.UpperLimitPrice > 0))
                    {
                        string strMsgInfo = this.PriceText + "超过涨跌停限制";
                        ErrorMsg = ErrorMsg + strMsgInfo + ",";
                    }
                }
            }
            var qty = CalcOneQtyv();
            var IsMoreLimit = false;

            // EnableVolumeValue is the figure CalcEnableDatav last displayed, so a quantity of
            // 3,000 against 2,500 buyable adds the funds or quantity warning.
            if (Math.Abs(qty) > this.EnableVolumeValue && Math.Abs(qty) > 0)
            {
                IsMoreLimit = true;
                if (qty > 0 && IsSelectBuy)
                {
                    ErrorMsg = ErrorMsg + "订单可用资金不足,";
                }
                else
                {
                    ErrorMsg = ErrorMsg + "订单数量超过" + this.EnableVolumeName + ",";
                }
            }


            // 买入时校验资金是否足够
            if (qty > 0 && IsAimRatio || IsSelectBuy)
            {
                if (WELVAVEX.Client.DataCenter.ConfigCenter.GetOrderFee(AccountInfo.AssetAccoNo, SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode, 1, qty, (double)Price, 0) > this.CalcAccount.Available && !IsMoreLimit)
                {
                    ErrorMsg = ErrorMsg + "订单可用资金不足,";
                }
            }

            // A zero quantity is a hard stop, with the message chosen by direction: sell, buy, or
            // 订单数量为0 in target mode.
            if (Math.Abs(qty) <= 0.000001)
            {
                // 未计算出数量
                string info = "数量不足";
                if (IsSelectSell)
                {
                    info = "订单卖出" + info;
                }
                else if (IsSelectBuy)
                {
                    info = "订单买入" + info;
                }
                else
                {
                    info = "订单数量为0";
                }
                Alert(info);
                return false;
            }

            if (this.AccountInfo == null)
            {
                Alert("账户不存在，请先添加！");
                return false;
            }


            if (!ErrorMsg.Equals(""))
            {

                // The suffix closes the warning list; split orders alert it here, other routes
                // show it in their confirmation panel. CheckData still returns true, so warnings
                // never stop the order on their own.
                ErrorMsg = ErrorMsg + "委托可能不会成功!";
                if (this.SplitOrderParamModel.IsDoSplitOrder)
                {
                    Alert(ErrorMsg);
                }

            }
            return true;
        }



        public override void DoRiskCalc()
        {
            // Runs CheckData, then sends an asynchronous risk trial for the computed quantity;
            // when CheckData fails, ordering is re-enabled at once and nothing is sent.
            if (this.CheckData())
            {
                var isBuy = IsSelectBuy;
                var qty = CalcOneQtyv();

                if (IsAimRatio)
                {
                    // Target mode turns the signed quantity into a side and an absolute amount:
                    // −1,600 becomes a sell of 1,600.
                    isBuy = qty > 0;
                    qty = Math.Abs(qty);
                }

                //先进行风险试算
                RequestrksecuL_4_7 request = new RequestrksecuL_4_7(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                request.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(request.CommonDTO.function_code);
                request.co_no = request.CommonDTO.opor_co_no;
                request.pd_no = AccountInfo.Product_No;
                request.exch_group_no = AccountInfo.Exch_group_No;
                request.asset_acco_no = AccountInfo.AssetAccoNo;
                request.exch_no = SelectedContractCode.ExchangeNo;
                request.stock_code = SelectedContractCode.StockCode;
                request.order_dir = isBuy ? 1 : 2;
                request.order_qty = qty;
                // The trial price is Price for priced types, else the quote's upper limit; without
                // a quote order_price stays unset.
                if (NeedPrice())
                {
                    request.order_price = (double)Price;
                }
                else
                {
                    if (RealTimeData != null)
                    {
                        request.order_price = RealTimeData.UpperLimitPrice;
                    }
                }
                request.trig_stage_type = 2;
                // The reply is handled by Instance_OnRiskReceviedCallBack; IsOrderEnable stays
                // false until that handler runs.
                CommServiceHelper.Ins[Channel.DB].AsyncExecute<ResponserksecuL_4_7>(request, result =>
                 {
                     Instance_OnRiskReceviedCallBack(result);
                 });
            }
            else
            {
                IsOrderEnable = true;
            }

        }

        private void Instance_OnRiskReceviedCallBack(BaseResponse response)
        {
            // Handles the trial reply on the work dispatcher. No rows, or only action "0" among
            // rows with compli_trig_id 0, counts as clear, and DoOrder() runs with isRisk true,
            // which shows its own confirmation panel. Otherwise the triggered rules are listed
            // and, on yes, DoOrder(false, false, false) runs, which skips OrderConfirm's dialog.
            // Failures are logged.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID,
                () =>
                {
                    if (response.IsSuccess)
                    {
                        var resp = response as ResponserksecuL_4_7;
                        var rowCount = resp.DataList.Count(); //是否触发合规规则
                        string strMsgInfo = "";
                        if (rowCount <= 0)
                        {
                            strMsgInfo = "试算成功，没有触发任何风控，是否立即下单？";
                            IsOrderEnable = true;
                            DoOrder();
                            return;
                        }
                        //先判断 这个是否有合规触发
                        var num = resp.DataList.Where(p => p.risk_rule_action == "0" && p.compli_trig_id == 0).Count();
                        // Three rows with compli_trig_id 0, all with action "0", pass as clear;
                        // one row with any other action sends the flow to the rule list below.
                        if (num == resp.DataList.Where(o => o.compli_trig_id == 0).Count())
                        {
                            strMsgInfo = "试算成功，没有触发任何风控，是否立即下单？";
                            IsOrderEnable = true;
                            DoOrder();
                            return;
                        }
                        var result = from p in resp.DataList
                                     where p.risk_rule_action != "0" && p.compli_trig_id == 0
                                     select p;
                        foreach (var item in result)
                        {
                            var risk_rule_action = item.risk_rule_action;//风控类型
                            var remark_info = item.remark_info;//备注
                            var remark_infoname = DataDictionaryCenter.Instance.GetNameByFieldValue("risk_rule_action", risk_rule_action);
                            // Rows with an empty remark are left out; a single-space remark shows
                            // as 无, and a dictionary name of "0" is replaced by a no-risk text.
                            if (remark_info != "")
                            {
                                if (remark_info == " ") remark_info = "无";
                                if (remark_infoname == "0") remark_infoname = "无触发任何风险类型";
                                string attachInfo = string.Format("合规触发类型：{0}\n合规触发信息：{1}\n风险合规序号：{2}\n\n"
                                        , remark_infoname, remark_info, item.client_risk_rule_id);
                                strMsgInfo += attachInfo;
                            }

                        }


                        var focus_type = ConfigCenter.Instance.GetConfigInt(ConfigType, "focus_type", 1);
                        CreateMessageBoxEventArg.DefaultButtonFocus ButtonFocus = focus_type == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Confirm : CreateMessageBoxEventArg.DefaultButtonFocus.Cancel;


                        bool? isConfirm = new Nullable<bool>(false);


                        // Invoke blocks until the user answers, so isConfirm holds the answer for
                        // the check below; a closed dialog (null) counts as no.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            StackPanel panel = CreateStackPanel("", strMsgInfo);
                            isConfirm = ConfirmObject(panel, "风险试算完毕,是否立即下单", ButtonFocus, true);
                        }), "Instance_OnRiskReceviedCallBack");



                        if ((!isConfirm.HasValue) || (!isConfirm.Value))
                        {
                            IsOrderEnable = true;
                            return;
                        }
                        IsOrderEnable = true;
                        DoOrder(false, false, false);
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(response.ErrorInfo);
                        IsOrderEnable = true;
                    }
                }
                );
        }
        /// <summary>
        /// 下单
        /// </summary>
        public override void DoOK()
        {
            // Disables ordering, validates, logs price-band warnings, then trades with or without
            // a prior risk trial as _localConfig.BeforOrderDoRisk says. In target mode the side
            // for the band check comes from the sign of CalcOneQtyv. DoOrder(false, false) uses
            // isRisk false and isNeedConfirm true, so OrderConfirm decides whether to ask.
            IsOrderEnable = false;
            if (!CheckData())
            {
                IsOrderEnable = true;
                return;
            }

            CheckRegistLimitCallAuction();

            bool isBuy = IsSelectBuy;
            if (IsAimRatio)
            {
                isBuy = CalcOneQtyv() > 0;
            }
            CheckRegistLimitContinAuction(isBuy);

            // 委托前风险试算
            if (_localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
            }
            else
            {
                DoOrder(false, false);
            }
        }

        public void DoOrder(bool isComm = false, bool isRisk = true, bool isNeedConfirm = true)
        {
            // Runs synchronously on the UI dispatcher. It recomputes the quantity, applies the
            // protective-price and minimum-quantity checks, then splits via DoOKForSplitMult,
            // sends several orders via DoOKForMult when the quantity exceeds the per-order
            // maximum, or sends one order. isRisk true shows a confirmation panel with ErrorMsg;
            // otherwise OrderConfirm or the befor_confirm dialog applies.
            base.Dispatcher.Invoke(new Action(() =>
            {
                var isBuy = IsSelectBuy;
                var qty = CalcOneQtyv();

                if (IsAimRatio)
                {
                    isBuy = qty > 0;
                    qty = Math.Abs(qty);
                }

                bool? isConfirm;
                // With a protective price of 0 a quote is required whose limit on the order's side
                // is positive; an upper limit above 99,999 or a lower limit below 0.02 blocks the
                // order on either side.
                if (IsProtectPrice && Price == 0)
                {
                    if (this.RealTimeData == null)
                    {
                        IsOrderEnable = true;
                        Alert("保护限价为0且没有行情，不允许下单！");
                        return;
                    }
                    else
                    {
                        if ((isBuy && RealTimeData.UpperLimitPrice <= 0) || (!isBuy && RealTimeData.LowerLimitPrice <= 0) || RealTimeData.UpperLimitPrice > 99999 || RealTimeData.LowerLimitPrice < 0.02)
                        {
                            IsOrderEnable = true;
                            Alert("保护限价为0且获取不到涨跌停，不允许下单！");
                            return;
                        }
                    }
                }

                // NeedStop blocks outright; otherwise the message needs an answer, and only an
                // explicit false stops, so a null answer continues.
                if (!string.IsNullOrWhiteSpace(KCBErrorMsg))
                {
                    if (NeedStop)
                    {
                        IsOrderEnable = true;
                        Alert(KCBErrorMsg);
                        return;
                    }

                    isConfirm = base.Confirm(KCBErrorMsg, "下单确认", CreateMessageBoxEventArg.DefaultButtonFocus.Confirm);
                    if (isConfirm == false)
                    {
                        IsOrderEnable = true;
                        return;
                    }
                }
                if ((this.SplitOrderParamModel.IsDoSplitOrder))
                {
                    // Rounding writes back into Price, so the ticket shows the value rounded to
                    // the code's Precision.
                    Price = Math.Round(Price.Value, SelectedContractCode.Precision);
                    var tempprice = this.Price.HasValue ? (double)this.Price.Value : 0;
                    var dirstr = isBuy ? "买入" : "卖出";
                    var msg = this.AccountInfo.ToString() + "\n证券代码：" + this.SelectedContractCode.StockCode + "\n买卖方向：" + dirstr + "\n" + this.PriceText + "：" + tempprice + "\n订单数量：" + qty.ToString("N0");
                    int focus_type = ConfigCenter.Instance.GetConfigInt(ConfigType, "focus_type", 1);
                    CreateMessageBoxEventArg.DefaultButtonFocus focus = focus_type == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Confirm : CreateMessageBoxEventArg.DefaultButtonFocus.Cancel;
                    // Without isRisk no panel is shown here and confirmation is left to the
                    // befor_confirm dialog in DoOKForSplitMult.
                    isConfirm = new Nullable<bool>(true);
                    if (isRisk)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            StackPanel panel = CreateStackPanel(ErrorMsg, msg);
                            isConfirm = ConfirmObject(panel, "风险试算通过,是否立即下单", focus, true);
                        }), "DoOrder");
                    }

                    if (true == isConfirm)
                    {
                        DoOKForSplitMult(qty, isBuy ? 1 : 2, isRisk);
                    }
                    else
                    {
                        IsOrderEnable = true;
                    }
                    return;
                }
                // Unsplit quantities above the maximum for the price type go out as several orders
                // through DoOKForMult.
                if (IsOrderQtyMoreThanMaxQty(qty))
                {
                    Price = Math.Round(Price.Value, SelectedContractCode.Precision);
                    var tempprice = this.Price.HasValue ? (double)this.Price.Value : 0;
                    var dirstr = isBuy ? "买入" : "卖出";
                    var msg = this.AccountInfo.ToString() + "\n证券代码：" + this.SelectedContractCode.StockCode + "\n买卖方向：" + dirstr + "\n" + this.PriceText + "：" + tempprice + "\n订单数量：" + qty.ToString("N0");
                    int focus_type = ConfigCenter.Instance.GetConfigInt(ConfigType, "focus_type", 1);
                    CreateMessageBoxEventArg.DefaultButtonFocus focus = focus_type == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Confirm : CreateMessageBoxEventArg.DefaultButtonFocus.Cancel;
                    isConfirm = new Nullable<bool>(true);
                    if (isRisk)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            StackPanel panel = CreateStackPanel(ErrorMsg, msg);
                            isConfirm = ConfirmObject(panel, "风险试算通过,是否立即下单", focus, true);
                        }), "DoOrder");
                    }

                    if (true == isConfirm)
                    {
                        DoOKForMult(qty, isBuy ? 1 : 2, isRisk);
                    }
                    else
                    {
                        IsOrderEnable = true;
                    }
                    return;
                }

                int bachno = 0;
                Operator info = OperatorManager.Instance.GetOperatorInfo();
                if (info != null)
                {
                    bachno = info.GetOrderBatchNo();
                    // A batch number of 0 stops the order with an alert and re-enables ordering.
                    if (bachno == 0)
                    {
                        Alert("获取批号失败");
                        IsOrderEnable = true;
                        return;
                    }
                }

                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_138DTO order = new ReqFunctdsecuL_4_138DTO(operatorInfo.CommonDTO);
                order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);
                order.order_oper_way = "11";
                order.exch_group_no = (int)AccountInfo.Exch_group_No;
                order.asset_acco_no = (int)AccountInfo.AssetAccoNo;
                // The combo code is sent only when the combo selector is visible; otherwise a
                // single space is sent.
                order.combo_code = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
                order.exch_no = SelectedContractCode.ExchangeNo;
                order.stock_code = SelectedContractCode.StockCode;
                order.order_batch_no = bachno;
                if (isBuy)
                {
                    order.order_dir = 1;
                }
                else
                {
                    order.order_dir = 2;
                }
                order.order_qty = qty;
                order.price_type = PriceTypeInfo != null ? PriceTypeInfo.Price_type : 1;

                // Price 0 is sent for unpriced types, except on codes IsSTARMarketCode matches and
                // on exchange 1 non-bond codes, which always carry a price: the typed Price, or
                // with Price 0 the upper limit for a buy and the lower limit for a sell, rounded
                // to the code's Precision.
                if (!NeedPrice() && !ContractCodeCenter.IsSTARMarketCode(order.exch_no, order.stock_code) &&
                    !(SelectedContractCode.ExchangeNo == 1 && !SelectedContractCode.IsBond)) // 1为上海 2为深圳，暂时统一处理
                {
                    order.order_price = 0;
                }
                else
                {
                    var tempordorprice = (double)this.Price;
                    double ordorPrice = Price != 0 ? tempordorprice : (order.order_dir == 1 ? RealTimeData.UpperLimitPrice : RealTimeData.LowerLimitPrice);
                    order.order_price = Math.Round(ordorPrice, SelectedContractCode.Precision);
                }

                // IntTag carries the product number with the request.
                order.IntTag = AccountInfo.Product_No;
                var dirText = isBuy ? "买入" : "卖出";
                var orderMsg = this.AccountInfo.ToString() + "\n证券代码：" + order.stock_code + "\n买卖方向：" + dirText + "\n" + this.PriceText + "：" + order.order_price + "\n订单数量：" + order.order_qty.ToString("N0");
                int focusType = ConfigCenter.Instance.GetConfigInt(ConfigType, "focus_type", 1);
                CreateMessageBoxEventArg.DefaultButtonFocus ButtonFocus1 = focusType == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Confirm : CreateMessageBoxEventArg.DefaultButtonFocus.Cancel;
                isConfirm = new Nullable<bool>(false);
                if (isRisk)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        StackPanel panel = CreateStackPanel(ErrorMsg, orderMsg);
                        isConfirm = ConfirmObject(panel, "风险试算通过,是否立即下单", ButtonFocus1, true);
                    }), "DoOrder");
                }
                else
                {
                    // OrderConfirm returns true at once when isNeedConfirm is false, or when
                    // befor_confirm is off and ErrorMsg is empty.
                    isConfirm = OrderConfirm(order, isBuy, isNeedConfirm);
                }
                if ((isConfirm != null) && ((bool)isConfirm == true))
                {

                    // The private overload sends asynchronously; IsOrderEnable is restored in
                    // Instance_OnReceviedCallBack or right away when the send fails.
                    DoOrder(order, operatorInfo);
                }
                else
                {
                    IsOrderEnable = true;
                }


            }), "DoOrder");

        }
        /// <summary>
        /// 判断订单数量是否超过单笔最大数量
        /// </summary>
        /// <param name="nEntrustQty"></param>
        /// <returns></returns>
        private bool IsOrderQtyMoreThanMaxQty(long nEntrustQty)
        {
            // Compares with the maximum for the price type: MaxQty for type 1 or no type,
            // AfterMarketMaxQty for 12, MarketPriceMaxQty for 2 to 7, MaxQty otherwise. 1,500,000
            // against a MaxQty of 1,000,000 gives true.
            if (this.PriceTypeInfo == null || this.PriceTypeInfo.Price_type == 1)
            {
                return nEntrustQty > SelectedContractCode.MaxQty;
            }
            if (this.PriceTypeInfo.Price_type == 12)
            {
                return nEntrustQty > SelectedContractCode.AfterMarketMaxQty;
            }
            if (this.PriceTypeInfo.Price_type == 2 ||
                 this.PriceTypeInfo.Price_type == 3 ||
                 this.PriceTypeInfo.Price_type == 4 ||
                 this.PriceTypeInfo.Price_type == 5 ||
                 this.PriceTypeInfo.Price_type == 6 ||
                 this.PriceTypeInfo.Price_type == 7)
            {
                return nEntrustQty > SelectedContractCode.MarketPriceMaxQty;
            }

            return nEntrustQty > SelectedContractCode.MaxQty;
        }

        /// <summary>
        /// 获取单次下单最大值
        /// </summary>
        /// <returns></returns>
        private int GetMaxQty()
        {
            // Same mapping as IsOrderQtyMoreThanMaxQty, as an int chunk size for DoOKForMult and
            // the unsplit pre-order path; 1,000,000 when no code is selected.
            if (SelectedContractCode == null)
            {
                return 1000000;
            }
            if (PriceTypeInfo == null)
            {
                return (int)SelectedContractCode.MaxQty;
            }
            if (PriceTypeInfo.Price_type == 12)
            {
                return (int)SelectedContractCode.AfterMarketMaxQty;
            }
            if (PriceTypeInfo.Price_type == 2 ||
                 PriceTypeInfo.Price_type == 3 ||
                 PriceTypeInfo.Price_type == 4 ||
                 PriceTypeInfo.Price_type == 5 ||
                 PriceTypeInfo.Price_type == 6 ||
                 PriceTypeInfo.Price_type == 7)
            {
                return (int)SelectedContractCode.MarketPriceMaxQty;
            }
            return (int)SelectedContractCode.MaxQty;
        }
        /// <summary>
        /// 下单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="operatorInfo"></param>
        private void DoOrder( ReqFunctdsecuL_4_138DTO order, WELVAVEX.Client.DataCenter.Operator operatorInfo)
        {
            string errorInfo;
            // A failed send is logged and re-enables ordering; after a successful one,
            // Instance_OnReceviedCallBack finishes the flow.
            if (!operatorInfo.TradeLogic.AsyncSend(order, out errorInfo, Instance_OnReceviedCallBack))
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo);
                IsOrderEnable = true;
            }
        }

        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaches itself first, so each request delivers at most one more reply to this
            // handler.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                // On success the first returned row's order id is shown, then the clean_code,
                // clean_price and clean_qty options clear the ticket; clean_qty defaults to true,
                // the other two to false.
                var result = WELVAVEX.Client.Contract.TrdSecuTrd.GetFunctdsecuL_4_138Models(req, unpacker);

                Dispatcher.Invoke(new Action(() => { AlertSucceed("下单成功！\n订单编号：" + result[0].order_id, 13); }), "Instance_OnReceviedCallBack");
                if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_code", false))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.CodeText = "";
                        this.RealTimeData = null;
                        this.SelectedContractCode = null;
                        EnableVolumeValue = 0;
                    }), "Instance_OnReceviedCallBack");
                }
                if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_price", false))
                {
                    Price = 0;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Price is cleared for both sides, but the order figures and the available
                        // quantity only for a buy.
                        if (IsSelectBuy)
                        {
                            OrderAmtValue = OrderVoumeValue = 0;
                            EnableVolumeValue = 0;
                        }

                    }), "Instance_OnReceviedCallBack");
                }
                if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_qty", true))
                {
                    Dispatcher.Invoke(new Action(() => { Volume = 0; }), "Instance_OnReceviedCallBack");
                }
            }
            else
            {
                Dispatcher.Invoke(new Action(() => { AlertError(req.ErrorMessage, 13); }), "Instance_OnReceviedCallBack");
            }
            // Ordering is re-enabled after success or failure alike.
            IsOrderEnable = true;
        }
        /// <summary>
        /// Number of successful child-order replies; DoOKForSplitMult resets it and
        /// Instance_OnReceviedCallBackForMult compares it plus FailCount with TotalSendCount.
        /// </summary>
        public int SuceessCount
        {
            get { return suceessCount; }
            set { suceessCount = value; }
        }
        int suceessCount;
        private void DoOKForMult(long orderqty, int orderdir, bool isRisk = false)
        {
            _ = IsSelectBuy;
            // Splits orderqty into children of at most GetMaxQty shares, remainder first:
            // 2,500,000 with a maximum of 1,000,000 gives 500,000, 1,000,000 and 1,000,000. The
            // do-while always yields at least one child. An optional befor_confirm dialog is
            // skipped when isRisk is true.
            long llCount = 0;
            List<OrderInfoRsp> orderrsps = new List<OrderInfoRsp>();


            int i = 0;
            int bachno = 0;
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            if (info != null)
            {
                bachno = info.GetOrderBatchNo();
                if (bachno == 0)
                {
                    Alert("获取批号失败");
                    IsOrderEnable = true;
                    return;
                }
            }

            long unorder = orderqty;
            int mul = GetMaxQty();
            do
            {
                i++;
                OrderInfoRsp infoRsp = new OrderInfoRsp();
                infoRsp.SendID = i;
                infoRsp.Product_No = AccountInfo.Product_No;
                infoRsp.Exch_group_No = AccountInfo.Exch_group_No;
                infoRsp.Asset_account_No = AccountInfo.AssetAccoNo;
                infoRsp.ComboCode = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
                infoRsp.Exchange_no = SelectedContractCode.ExchangeNo;
                // The stock account comes from the account's holder code for the code's exchange;
                // with none, StockAccount stays unset.
                var holdcode = AccountInfo.HoldCodeList.FirstOrDefault(p => p.ExchNo == SelectedContractCode.ExchangeNo);
                if (holdcode != null)
                {
                    infoRsp.StockAccount = holdcode.StockAcco;
                }
                infoRsp.StockCode = SelectedContractCode.StockCode;
                infoRsp.Direction = orderdir;
                infoRsp.Batch_no = bachno;

                infoRsp.VolumeTotalOriginal = unorder % mul == 0 ? mul : unorder % mul;
                infoRsp.PriceType = PriceTypeInfo != null ? PriceTypeInfo.Price_type : 1;
                // Unpriced children on codes IsSTARMarketCode does not match carry price 0 and an
                // amount valued at the upper limit, or 0 without a quote.
                if (!NeedPrice() && !ContractCodeCenter.IsSTARMarketCode(infoRsp.Exchange_no, infoRsp.StockCode))
                {
                    infoRsp.LimitPrice = 0;
                    infoRsp.Execution_amt = RealTimeData == null ? 0 : RealTimeData.UpperLimitPrice * infoRsp.VolumeTotalOriginal;//如果市价的使用涨停价格
                }
                else
                {
                    infoRsp.LimitPrice = (double)this.Price;
                    infoRsp.Execution_amt = (double)this.Price * infoRsp.VolumeTotalOriginal;
                }

                infoRsp.Product_Name = AccountInfo.Product_Name;
                infoRsp.Exch_Group_Name = AccountInfo.Exch_group_Name;
                infoRsp.StockName = SelectedContractCode.StockName;
                infoRsp.OperatorID = AccountInfo.OperatorID;

                infoRsp.OrderMsg = "下单中。。。";
                infoRsp.Str_Temp = i.ToString();
                llCount += infoRsp.VolumeTotalOriginal;
                orderrsps.Add(infoRsp);

                unorder = unorder - (int)infoRsp.VolumeTotalOriginal;
            } while (unorder >= mul);

            if (!isRisk && ConfigCenter.Instance.GetConfigBool(ConfigType, "befor_confirm", true))
            {
                OrderConfirmViewModel vm = new OrderConfirmViewModel(false);
                vm.OrderPrice = this.Price.ToString();
                vm.StockCode = SelectedContractCode.StockCode;
                vm.StockName = SelectedContractCode.StockName;
                vm.OrderQty = llCount;
                vm.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.ExchangeNo.ToString());
                double orderamt = (double)this.Price * llCount;
                vm.OrderAmt = orderamt;
                vm.CallType = this._configType;
                vm.ShowOrderInfoRsps(orderrsps, 0, 0);

                if (base.ShowDialog<OrderConfirmView>(vm) != true)
                {
                    IsOrderEnable = true;
                    return;
                }
            }

            // Each child is inserted at a random index among Count + 1 positions, which shuffles
            // the send order; the generator is seeded from the clock ticks.
            var rand = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (OrderInfoRsp p in orderrsps)
            {
                sendOrderInfos.Insert(rand.Next(sendOrderInfos.Count + 1), p);
            }
            // With after_confirm on, the modal hint dialog raises OnSendOrderInfo to send the
            // children; the handler is detached once the dialog closes. Otherwise SendOrderInfo
            // sends them at once.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType, "after_confirm", true))
            {
                NewStockOrderHintViewModel vm = new NewStockOrderHintViewModel(false);
                vm.OnSendOrderInfo += SendOrderInfo;
                vm.TitilText = "订单下达反馈";
                vm.ShowOrderInfoRsps(sendOrderInfos, SuceessCount, FailCount, vm);

                base.ShowDialog<NewStockOrderHintView>(vm);
                vm.OnSendOrderInfo -= SendOrderInfo;
                vm = null;
            }
            else
            {
                SendOrderInfo(sendOrderInfos);
            }
        }

        /// <summary>
        /// 发送拆单信息
        /// </summary>
        private void DoOKForSplitMult(long orderqty, int orderdir, bool isRisk = false)
        {
            _ = IsSelectBuy;
            // Builds split children in multiples of MinUnit: fixed at mul lots, or random between
            // minmul and mul lots, with the last child taking what remains. 2,550 shares with
            // fixed 10 lots of 100 give 1,000, 1,000 and 550. The children are confirmed, shuffled
            // and handed to SendSplitOrderInfo.
            long llCount = 0;
            double amount = 0;
            List<OrderInfoRsp> orderrsps = new List<OrderInfoRsp>();


            int i = 0;
            int bachno = 0;
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            if (info != null)
            {
                bachno = info.GetOrderBatchNo();
                if (bachno == 0)
                {
                    IsOrderEnable = true;
                    Alert("获取批号失败");
                    return;
                }
            }

            int round = SelectedContractCode.MinUnit;
            long unorder = orderqty;
            // mul and minmul are counted in lots of MinUnit shares, not in shares. For example,
            // MaxQty 10000 with MinUnit 100 gives mul = 100 lots. A value below one lot counts as 1.
            int mul = this.SplitOrderParamModel.MaxQty < round ? 1 : (int)(this.SplitOrderParamModel.MaxQty / round);
            int minmul = this.SplitOrderParamModel.MinQty < round ? 1 : this.SplitOrderParamModel.MinQty / round;



            do
            {
                // Seeds are the clock ticks plus the child index, and Thread.Sleep(1) below gives
                // Ticks time to move between children.
                var random = new Random((int)DateTime.Now.Ticks + i);
                var otherRandom = new Random((int)DateTime.Now.Ticks + i);
                i++;
                OrderInfoRsp infoRsp = new OrderInfoRsp();
                infoRsp.SendID = i;
                infoRsp.Product_No = AccountInfo.Product_No;
                infoRsp.Exch_group_No = AccountInfo.Exch_group_No;
                infoRsp.Asset_account_No = AccountInfo.AssetAccoNo;
                infoRsp.ComboCode = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
                infoRsp.Exchange_no = SelectedContractCode.ExchangeNo;
                var holdcode = AccountInfo.HoldCodeList.FirstOrDefault(p => p.ExchNo == SelectedContractCode.ExchangeNo);
                if (holdcode != null)
                {
                    infoRsp.StockAccount = holdcode.StockAcco;
                }
                Thread.Sleep(1);
                infoRsp.StockCode = SelectedContractCode.StockCode;
                infoRsp.StockCodeNo = SelectedContractCode.CodeNo;
                infoRsp.Direction = orderdir;
                infoRsp.Batch_no = bachno;
                // Random sizing: a remainder at or below minmul lots goes out whole; otherwise
                // Random.Next draws from minmul up to the smaller of mul and the remaining lots,
                // inclusive, times MinUnit. Remaining 750, lot 100, minmul 2, mul 10 gives Next(2,
                // 8): 2 to 7 lots, 200 to 700 shares.
                infoRsp.VolumeTotalOriginal = this.SplitOrderParamModel.IsRandomQty
                                                ? unorder <= minmul * round
                                                    ? unorder
                                                    : random.Next(minmul, (int)(unorder <= mul * round ? unorder / round : mul) + 1) * round
                                                : unorder >= mul * round ? mul * round : unorder;
                infoRsp.PriceType = PriceTypeInfo != null ? PriceTypeInfo.Price_type : 1;
                if (NeedPrice())
                {
                    // Random price: an integer step count from MinPrice / StepPrice up to, but
                    // excluding, MaxPrice / StepPrice, times StepPrice, rounded to PriceDecimal.
                    // With 10.0 to 12.0 and step 0.5 the result is 10.0 to 11.5.
                    infoRsp.LimitPrice = Math.Round(this.SplitOrderParamModel.IsRandomPrice
                         ? (double)otherRandom.Next((int)(this.SplitOrderParamModel.MinPrice / SelectedContractCode.StepPrice),
                                      (int)(this.SplitOrderParamModel.MaxPrice / SelectedContractCode.StepPrice)
                                    )
                         * (double)SelectedContractCode.StepPrice : (double)this.Price, PriceDecimal);

                    infoRsp.Execution_amt = infoRsp.LimitPrice * infoRsp.VolumeTotalOriginal;
                }
                else
                {

                    infoRsp.LimitPrice = 0;
                    infoRsp.Execution_amt = RealTimeData == null ? 0 : RealTimeData.UpperLimitPrice * infoRsp.VolumeTotalOriginal;//如果市价的使用涨停价格
                }

                // With a fixed split price type each child also carries MaxPrice, MinPrice and the
                // type, and its amount becomes a reference value at MaxPrice, marked （参考）.
                if (this.SplitOrderParamModel.IsNotRandomPrice && this.SplitOrderParamModel.SplitPriceType != null)
                {
                    infoRsp.MaxPrice = (double)this.SplitOrderParamModel.MaxPrice;
                    infoRsp.MinPrice = (double)this.SplitOrderParamModel.MinPrice;
                    infoRsp.SplitPriceType = this.SplitOrderParamModel.SplitPriceType.Price_type;
                    infoRsp.LimitPriceStr = this.SplitOrderParamModel.SplitPriceType.Name_type;
                    infoRsp.Execution_amt = (double)this.SplitOrderParamModel.MaxPrice * infoRsp.VolumeTotalOriginal;
                    infoRsp.Execution_amt_str += "（参考）";
                }
                infoRsp.Product_Name = AccountInfo.Product_Name;
                infoRsp.Exch_Group_Name = AccountInfo.Exch_group_Name;
                infoRsp.Asset_account_No = AccountInfo.AssetAccoNo;
                infoRsp.Asset_Account_Name = AccountInfo.AssetAccoName;
                infoRsp.StockName = SelectedContractCode.StockName;
                infoRsp.OperatorID = AccountInfo.OperatorID;

                infoRsp.OrderMsg = "下单中。。。";
                infoRsp.Str_Temp = i.ToString();
                llCount += infoRsp.VolumeTotalOriginal;
                amount += infoRsp.Execution_amt;
                orderrsps.Add(infoRsp);

                // The loop ends when the remainder reaches 0.
                unorder = unorder - (int)infoRsp.VolumeTotalOriginal;
            } while (unorder > 0);

            if (!isRisk && ConfigCenter.Instance.GetConfigBool(ConfigType, "befor_confirm", true))
            {
                OrderConfirmViewModel vm = new OrderConfirmViewModel(false)
                {
                    OrderPrice = this.Price.ToString(),
                    StockCode = SelectedContractCode.StockCode,
                    StockName = SelectedContractCode.StockName,
                    OrderQty = llCount,
                    ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.ExchangeNo.ToString()),
                    OrderAmt = amount,
                    CallType = this._configType
                };

                vm.ShowOrderInfoRsps(orderrsps, 0, 0);

                if (base.ShowDialog<OrderConfirmView>(vm) != true)
                {
                    IsOrderEnable = true;
                    return;
                }
            }

            var rand = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (OrderInfoRsp p in orderrsps)
            {
                sendOrderInfos.Insert(rand.Next(sendOrderInfos.Count + 1), p);
            }

            // The counters are reset before sending so the reply callback can tell when every
            // child has answered.
            this.TotalSendCount = 0;
            this.FailCount = 0;
            this.SuceessCount = 0;

            //拆单

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The hint dialog or the direct send is queued with BeginInvoke, so this method
                // returns before sending starts.
                if (ConfigCenter.Instance.GetConfigBool(ConfigType, "after_confirm", true))
                {
                    NewStockOrderHintViewModel vm = new NewStockOrderHintViewModel(false);
                    vm.OnSendOrderInfo += SendSplitOrderInfo;
                    vm.TitilText = "订单下达反馈";
                    vm.ShowOrderInfoRsps(sendOrderInfos, this.SuceessCount, this.FailCount, vm);

                    base.ShowDialog<NewStockOrderHintView>(vm);
                    vm.OnSendOrderInfo -= SendSplitOrderInfo;
                    vm = null;
                }
                else
                {
                    SendSplitOrderInfo(sendOrderInfos);
                }
            }), "DoOKForSplitMult");
        }
        /// <summary>
        /// 发送拆单指令
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        /// <param name="HintViewModel"></param>
        private void SendSplitOrderInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            // Describes the whole split order from the first child plus the split timing;
            // TotalSplitOrderQty sums all children. The parameter shares the field's name and
            // hides it here, and it must be non-empty because FirstOrDefault() is dereferenced.
            SplitOrderModel splitorder = new SplitOrderModel()
            {
                Dir = sendOrderInfos.FirstOrDefault().Direction,
                Exch_No = sendOrderInfos.FirstOrDefault().Exchange_no,
                SendOrderList = sendOrderInfos.ToList(),
                Product_No = sendOrderInfos.FirstOrDefault().Product_No,
                Exch_group_No = sendOrderInfos.FirstOrDefault().Exch_group_No,
                AssetAccoNo = sendOrderInfos.FirstOrDefault().Asset_account_No,
                Product_Name = sendOrderInfos.FirstOrDefault().Product_Name,
                Exch_group_name = sendOrderInfos.FirstOrDefault().Exch_Group_Name,
                Asset_account_name = sendOrderInfos.FirstOrDefault().Asset_Account_Name,
                ComboCode=sendOrderInfos.FirstOrDefault().ComboCode,
                StockCode = sendOrderInfos.FirstOrDefault().StockCode,
                StockCodeNo = sendOrderInfos.FirstOrDefault().StockCodeNo,
                StockName = sendOrderInfos.FirstOrDefault().StockName,
                IntervalTimeMax = this.SplitOrderParamModel.IntervalTimeMax,
                IntervalTimeMin = this.SplitOrderParamModel.IntervalTimeMin,
                MaxPrice = sendOrderInfos.FirstOrDefault().MaxPrice,
                MinPrice = sendOrderInfos.FirstOrDefault().MinPrice,
                SplitPriceType = sendOrderInfos.FirstOrDefault().SplitPriceType,
                TotalSplitOrderQty = sendOrderInfos.Sum(p => p.VolumeTotalOriginal),
                Order_Batch_No = sendOrderInfos.FirstOrDefault().Batch_no,
                price_type = (int)sendOrderInfos.FirstOrDefault().PriceType,
                PriceDecimal = (int)PriceDecimal,
                order_oper_way = "11",
            };

            // TotalSendCount counts children, not the single hand-off, so the callback finishes
            // after that many replies.
            TotalSendCount = sendOrderInfos.Count();

            // A zero total is marked as a failure on the first child instead of being handed to
            // SplitOrderDataCenter, whose replies go to Instance_OnReceviedCallBackForMult.
            if (splitorder.TotalSplitOrderQty > 0)
            {
                SplitOrderDataCenter.GetInstance().AddSplitOrderInfo(splitorder, Instance_OnReceviedCallBackForMult, HintViewModel);
            }
            else
            {
                sendOrderInfos.FirstOrDefault().OrderMsg = "拆单数量存在问题，请检查！";
                FailCount++;
            }

            IsOrderEnable = true;
        }

        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos, object hintView = null)
        {
            // Sends each child as its own asynchronous order, tagged with Str_Temp so the reply
            // can be matched, and counts sends that went out in TotalSendCount. A failed send is
            // marked on the child and logged but not counted, so the completion check compares
            // replies only with children actually sent.
            foreach (var order in sendOrderInfos)
            {
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                var req = new ReqFunctdsecuL_4_138DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "11";
                req.exch_group_no = (int)order.Exch_group_No;
                req.asset_acco_no = (int)order.Asset_account_No;
                req.combo_code = order.ComboCode;
                req.exch_no = SelectedContractCode.ExchangeNo;
                req.stock_code = SelectedContractCode.StockCode;
                req.order_dir = (int)order.Direction;
                // The quantity is cast to int; each child is at most GetMaxQty, itself an int.
                req.order_qty = (int)order.VolumeTotalOriginal;
                req.order_price = order.LimitPrice;
                req.price_type = order.PriceType;
                req.order_batch_no = order.Batch_no;
                req.StrTag = order.Str_Temp;
                req.IntTag = order.Product_No;
                req.HintViewModel = hintView;
                string errorInfo;
                if (operatorInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnReceviedCallBackForMult))
                {
                    TotalSendCount++;
                }
                else
                {
                    order.ReturnFlag = false;
                    order.OrderMsg = errorInfo;
                    MessageLogCenter.Instance.AddErrorMessage(errorInfo);
                    IsOrderEnable = true;
                }
            }
        }

        private void Instance_OnReceviedCallBackForMult(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Handles replies for both the multi-order and split paths. With after_confirm on, the
            // hint dialog's handler updates its rows; otherwise the entry in sendOrderInfos is
            // marked directly.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBackForMult;
            if (ConfigCenter.Instance.GetConfigBool(ConfigType, "after_confirm", true))
            {
                var hintViewModel = req.HintViewModel as NewStockOrderHintViewModel;
                if (hintViewModel != null)
                {
                    hintViewModel.Instance_OnReceviedCallBack(req, unpacker);
                }
            }
            else
            {
                // Str_Temp holds the child's 1-based index as text, which SendOrderInfo copies
                // into StrTag.
                var data = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (data != null)
                {
                    data.ReturnFlag = req.IsSuccess;
                    data.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess)
                    {
                        data.OrderMsg = "订单下达成功";
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
                    }
                }
            }

            if (req.IsSuccess)
            {
                SuceessCount++;
            }
            else
            {
                FailCount++;
            }
            // With three children the block runs on the third reply, whatever the mix of successes
            // and failures; it re-enables ordering, applies the clean options and recomputes.
            if (FailCount + SuceessCount == TotalSendCount)
            {
                IsOrderEnable = true;
                if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_code", false))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.CodeText = "";
                        this.RealTimeData = null;
                        this.SelectedContractCode = null;
                        EnableVolumeValue = 0;
                    }), "Instance_OnReceviedCallBackForMult");
                }
                if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_price", false))
                {
                    Price = 0;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (IsSelectBuy)
                        {
                            OrderAmtValue = OrderVoumeValue = 0;
                            EnableVolumeValue = 0;
                        }

                    }), "Instance_OnReceviedCallBackForMult");
                }
                if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_qty", true))
                {
                    Dispatcher.Invoke(new Action(() => { Volume = 0; }), "Instance_OnReceviedCallBackForMult");
                }

                CalcEnableDatav();
            }
        }

        private System.Windows.Visibility _IsPreOrder;
        /// <summary>
        /// 条件单按钮是否显示
        /// </summary>
        public System.Windows.Visibility IsPreOrder
        {
            // Visibility of the conditional-order button, set once in the constructor from
            // ConfigDataCenter.IsPreOrder.
            get { return _IsPreOrder; }
            set { SetProperty(ref _IsPreOrder, value); }
        }

        /// <summary>
        /// Open pre-order feedback dialog; Instance_OnPreOrderReceviedCallBack forwards replies to
        /// it and drops them once it is set back to null after the dialog closes.
        /// </summary>
        private PreOrderHintViewModel prehintView;
        private List<PreOrderInfo> preOrderConfirmInfos;
        private ICommand okPreOrderCommand;

        /// <summary>
        /// 条件单下单
        /// </summary>
        public ICommand OKPreOrderCommand
        {
            get
            {
                // The command is created on first read and reused afterwards.
                if (okPreOrderCommand == null)
                {
                    okPreOrderCommand = new Telerik.Windows.Controls.DelegateCommand(DoPreOrderOK);
                }
                return okPreOrderCommand;
            }
        }

        private void DoPreOrderOK(object obj)
        {
            // Builds conditional pre-orders from the ticket. It needs the pre-order right,
            // CheckData and a pre-order batch number, then splits the quantity like
            // DoOKForSplitMult or, without splitting, like DoOKForMult, shows the confirmation and
            // feedback dialogs and applies the clean options. It does not change IsOrderEnable.
            if (!ConfigDataCenter.IsPreOrder)
            {
                Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            if (!CheckData())
            {
                return;
            }

            var isBuy = IsSelectBuy;
            var qty = CalcOneQtyv();
            if (IsAimRatio)
            {
                isBuy = qty > 0;
                qty = Math.Abs(qty);
            }

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ulong preBatchNo = operatorInfo.GetPreOrderBatchNo();
            if (preBatchNo == 0)
            {
                Alert("获取条件单批号失败");
                return;
            }

            preOrderConfirmInfos = new List<PreOrderInfo>();
            // Flags passed to each PreOrderInfo and to the confirmation dialog: exchange 3 or 4,
            // and StockType 21 to 49 except 27.
            bool isSpecialExchange = SelectedContractCode.ExchangeNo == 3 || SelectedContractCode.ExchangeNo == 4;
            bool isSpecialStockType = SelectedContractCode.StockType >= 21 && SelectedContractCode.StockType <= 49 && SelectedContractCode.StockType != 27;
            var qtyRandom = new Random((int)DateTime.Now.Ticks);
            var priceRandom = new Random((int)DateTime.Now.Ticks);
            int sendId = 0;

            if (this.SplitOrderParamModel.IsDoSplitOrder)
            {
                int round = SelectedContractCode.MinUnit;
                long unorder = qty;
                int mul = this.SplitOrderParamModel.MaxQty < round ? 1 : (int)(this.SplitOrderParamModel.MaxQty / round);
                int minmul = this.SplitOrderParamModel.MinQty < round ? 1 : this.SplitOrderParamModel.MinQty / round;
                // Same sizing and random-price rules as DoOKForSplitMult; every entry shares
                // preBatchNo and order_oper_way 2011.
                do
                {
                    sendId++;
                    PreOrderInfo preOrderInfo = new PreOrderInfo(isSpecialExchange, isSpecialStockType, false, null, false);
                    preOrderInfo.SendId = sendId;
                    preOrderInfo.comm_opor = operatorInfo.CommonDTO.opor_no;
                    preOrderInfo.pd_no = AccountInfo.Product_No;
                    preOrderInfo.Product_Name = AccountInfo.Product_Name;
                    preOrderInfo.exch_group_no = AccountInfo.Exch_group_No;
                    preOrderInfo.Exch_Group_Name = AccountInfo.Exch_group_Name;
                    preOrderInfo.asset_acco_no = AccountInfo.AssetAccoNo;
                    preOrderInfo.AssetAccoName = AccountInfo.AssetAccoName;
                    preOrderInfo.combo_code = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
                    preOrderInfo.StockCode = SelectedContractCode.StockCode;
                    preOrderInfo.StockName = SelectedContractCode.StockName;
                    preOrderInfo.exch_no = SelectedContractCode.ExchangeNo;
                    preOrderInfo.Exchange_name = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", SelectedContractCode.ExchangeNo.ToString());
                    preOrderInfo.OrderDirection = isBuy ? 1 : 2;
                    preOrderInfo.OrderVolume = (long)(this.SplitOrderParamModel.IsRandomQty
                                                    ? unorder <= minmul * round
                                                        ? (int)unorder
                                                        : qtyRandom.Next(minmul, (int)(unorder <= mul * round ? unorder / round : mul) + 1) * round
                                                    : unorder >= mul * round ? mul * round : (int)unorder);
                    preOrderInfo.price_type = PriceTypeInfo != null ? PriceTypeInfo.Price_type : 1;
                    if (NeedPrice())
                    {
                        preOrderInfo.OrderPrice = Math.Round(this.SplitOrderParamModel.IsRandomPrice
                             ? (double)priceRandom.Next((int)(this.SplitOrderParamModel.MinPrice / SelectedContractCode.StepPrice),
                                          (int)(this.SplitOrderParamModel.MaxPrice / SelectedContractCode.StepPrice))
                             * (double)SelectedContractCode.StepPrice : (double)this.Price, PriceDecimal);
                    }
                    else
                    {
                        preOrderInfo.OrderPrice = 0;
                    }
                    if (SelectedContractCode != null)
                    {
                        preOrderInfo.OrderPriceMinUnit = (double)SelectedContractCode.StepPrice;
                        preOrderInfo.OffsetMinUnit = (double)SelectedContractCode.StepPrice;
                        preOrderInfo.VolumeDecimal = SelectedContractCode.Precision;
                    }
                    preOrderInfo.pre_batch_no = preBatchNo;
                    preOrderInfo.order_oper_way = "2011";
                    preOrderInfo.is_strategy_pre = 0;
                    unorder = unorder - (int)preOrderInfo.OrderVolume;
                    preOrderConfirmInfos.Add(preOrderInfo);
                } while (unorder > 0);
            }
            else
            {
                // Remainder-first chunking as in DoOKForMult, but a quantity within the maximum
                // also comes through here as a single entry, for example 300 shares as one.
                long unorder = qty;
                int mul = GetMaxQty();
                do
                {
                    sendId++;
                    PreOrderInfo preOrderInfo = new PreOrderInfo(isSpecialExchange, isSpecialStockType, false, null, false);
                    preOrderInfo.SendId = sendId;
                    preOrderInfo.comm_opor = operatorInfo.CommonDTO.opor_no;
                    preOrderInfo.pd_no = AccountInfo.Product_No;
                    preOrderInfo.Product_Name = AccountInfo.Product_Name;
                    preOrderInfo.exch_group_no = AccountInfo.Exch_group_No;
                    preOrderInfo.Exch_Group_Name = AccountInfo.Exch_group_Name;
                    preOrderInfo.asset_acco_no = AccountInfo.AssetAccoNo;
                    preOrderInfo.AssetAccoName = AccountInfo.AssetAccoName;
                    preOrderInfo.combo_code = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
                    preOrderInfo.StockCode = SelectedContractCode.StockCode;
                    preOrderInfo.StockName = SelectedContractCode.StockName;
                    preOrderInfo.exch_no = SelectedContractCode.ExchangeNo;
                    preOrderInfo.Exchange_name = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", SelectedContractCode.ExchangeNo.ToString());
                    preOrderInfo.OrderDirection = isBuy ? 1 : 2;
                    preOrderInfo.OrderVolume = unorder % mul == 0 ? mul : unorder % mul;
                    preOrderInfo.price_type = PriceTypeInfo != null ? PriceTypeInfo.Price_type : 1;
                    if (NeedPrice())
                    {
                        preOrderInfo.OrderPrice = (double)this.Price;
                    }
                    else
                    {
                        preOrderInfo.OrderPrice = 0;
                    }
                    if (SelectedContractCode != null)
                    {
                        preOrderInfo.OrderPriceMinUnit = (double)SelectedContractCode.StepPrice;
                        preOrderInfo.OffsetMinUnit = (double)SelectedContractCode.StepPrice;
                        preOrderInfo.VolumeDecimal = SelectedContractCode.Precision;
                    }
                    preOrderInfo.pre_batch_no = preBatchNo;
                    preOrderInfo.order_oper_way = "2011";
                    preOrderInfo.is_strategy_pre = 0;
                    unorder = unorder - (int)preOrderInfo.OrderVolume;
                    preOrderConfirmInfos.Add(preOrderInfo);
                } while (unorder >= mul);
            }

            if (preOrderConfirmInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() => { Alert("没有可下单的账户！"); }), "DoPreOrderOK");
                return;
            }

            PreOrderConfirmDlgViewModel confirmVM = new PreOrderConfirmDlgViewModel();
            // The dialog receives the entries, the template, Price and the two flags; anything but
            // true ends the method without sending.
            confirmVM.LoaderPreOrderInfos(preOrderConfirmInfos, _localConfig, (double)this.Price, true, isSpecialExchange, isSpecialStockType, null);
            if (base.ShowDialog<PreOrderConfirmDlgView>(confirmVM) != true)
            {
                return;
            }

            // The feedback dialog raises OnSendOrderInfo with the requests to send; prehintView
            // stays set while it is open so replies can reach it.
            prehintView = new PreOrderHintViewModel();
            prehintView.OnSendOrderInfo += SendPreOrderInfo;
            prehintView.TitilText = "条件单下达反馈";
            prehintView.ShowOrderInfoRsps(preOrderConfirmInfos, confirmVM.PreOrderList);
            base.ShowDialog<PreOrderHintView>(prehintView);
            prehintView.OnSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;

            // The clean options apply right after the dialog closes, whether or not any pre-order
            // reply has arrived.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_code", false))
            {
                this.CodeText = "";
                this.RealTimeData = null;
                this.SelectedContractCode = null;
            }
            if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_price", false))
            {
                Price = 0;
            }
            if (ConfigCenter.Instance.GetConfigBool(ConfigType, "clean_qty", true))
            {
                Volume = 0;
            }
        }

        /// <summary>
        /// 发送条件单指令
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        private void SendPreOrderInfo(List<ReqFunctdsecuL_4_42DTO> sendOrderInfos)
        {
            // Sends the confirmed requests inside a Task.Factory.StartNew task, so the dialog is
            // not held while sending; a failed send is only logged, and replies go to
            // Instance_OnPreOrderReceviedCallBack.
            Task.Factory.StartNew(() =>
            {
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                foreach (var order in sendOrderInfos)
                {
                    string errorInfo;
                    if (!operatorInfo.TradeLogic.AsyncSend(order, out errorInfo, Instance_OnPreOrderReceviedCallBack))
                    {
                        MessageLogCenter.Instance.AddErrorMessage(errorInfo);
                    }
                }
            });
        }

        private void Instance_OnPreOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaches itself first; a reply arriving after the dialog closed finds prehintView
            // null and is ignored.
            req.OnReceviedCallBack -= Instance_OnPreOrderReceviedCallBack;
            if (prehintView != null)
            {
                prehintView.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        #region 价格类型切换
        /// <summary>
        /// 从实时行情中更新
        /// </summary>
        /// <param name="PriceType">价格类型</param>
        /// <returns></returns>
        private double UpdateDefaultPrice(int PriceType)
        {
            // Maps a configured price-type code to a quote field: 0 last, 1 average, 3 upper
            // limit, 4 lower limit, 11 to 15 ask levels 1 to 5, 21 to 25 bid levels 1 to 5,
            // anything else last. RealTimeData must not be null; UpdatePriceForDir checks that
            // first.
            double PriceTemp = 0;
            switch (PriceType)
            {
                case 0: //最新价
                    PriceTemp = RealTimeData.LastPrice;
                    break;
                case 1: //均价
                    PriceTemp = RealTimeData.AvgPrice;
                    break;
                case 3: //涨停价
                    PriceTemp = ContractCodeCenter.GetLimitMaxPrice(RealTimeData);
                    break;
                case 4: //跌停价
                    PriceTemp = ContractCodeCenter.GetLimitMinPrice(RealTimeData);
                    break;
                case 11: //卖价
                    PriceTemp = RealTimeData.SellPrice1;
                    break;
                case 12: //卖价2
                    PriceTemp = RealTimeData.SellPrice2;
                    break;
                case 13: //卖价3
                    PriceTemp = RealTimeData.SellPrice3;
                    break;
                case 14: //卖价4
                    PriceTemp = RealTimeData.SellPrice4;
                    break;
                case 15: //卖价5
                    PriceTemp = RealTimeData.SellPrice5;
                    break;
                case 21: //买价
                    PriceTemp = RealTimeData.BuyPrice1;
                    break;
                case 22: //买价2
                    PriceTemp = RealTimeData.BuyPrice2;
                    break;
                case 23: //买价3
                    PriceTemp = RealTimeData.BuyPrice3;
                    break;
                case 24: //买价4
                    PriceTemp = RealTimeData.BuyPrice4;
                    break;
                case 25: //买价5
                    PriceTemp = RealTimeData.BuyPrice5;
                    break;
                default:
                    PriceTemp = RealTimeData.LastPrice;
                    break;

            }
            return PriceTemp;

        }
        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="dir"></param>
        private void UpdatePriceForDir(int dir)
        {
            // The buy and sell price types are reread before the quote check, so _localConfig is
            // updated even without a quote. Sells swap ask and bid codes by 10: a sell configured
            // as 11 (ask 1) uses 21 (bid 1), and 23 uses 13. Other directions leave Price
            // unchanged.
            this._localConfig.BuyPriceType = ConfigCenter.Instance.GetConfigInt(ConfigType, "buy_price_type", 0);
            this._localConfig.SellPriceType = ConfigCenter.Instance.GetConfigInt(ConfigType, "sell_price_type", 0);
            if (RealTimeData == null)
                return;
            //买入
            if (dir == 1)
            {
                Price = UpdateDefaultPrice(_localConfig.BuyPriceType);
            }
            //卖出
            else if (dir == 2)
            {
                int sellpricetype = this._localConfig.SellPriceType;
                if (this._localConfig.SellPriceType >= 11 && this._localConfig.SellPriceType <= 15)
                {
                    sellpricetype = sellpricetype + 10;
                }
                else if (this._localConfig.SellPriceType >= 21 && this._localConfig.SellPriceType <= 25)
                {
                    sellpricetype = sellpricetype - 10;
                }
                Price = UpdateDefaultPrice(sellpricetype);
            }
        }

        #region 公共方法
        /// <summary>
        /// 订单二次确认
        /// </summary>
        /// <param name="order"></param>
        /// <param name="isBuy"></param>
        /// <param name="isNeedConfirm"></param>
        /// <returns></returns>
        private bool? OrderConfirm(ReqFunctdsecuL_4_138DTO  order, bool isBuy, bool isNeedConfirm = true)
        {
            // Returns true without asking when isNeedConfirm is false, or when befor_confirm is
            // off and CheckData left no warning. Otherwise it shows the order summary with
            // ErrorMsg and returns the answer, which may be null; only a yes is logged.
            if (!isNeedConfirm)
            {
                return true;
            }
            if (!ConfigCenter.Instance.GetConfigBool(ConfigType, "befor_confirm", true) && ErrorMsg.Equals(""))
                return true;
            string dirstr = string.Empty;

            if (isBuy)
                dirstr = "买入";
            else
                dirstr = "卖出";

            string msg = this.AccountInfo.ToString() + "\n证券代码：" + order.stock_code + "\n买卖方向：" + dirstr + "\n" + this.PriceText + "：" + order.order_price + "\n订单数量：" + order.order_qty.ToString("N0");
            int focus_type = ConfigCenter.Instance.GetConfigInt(ConfigType, "focus_type", 1);
            CreateMessageBoxEventArg.DefaultButtonFocus focus = focus_type == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Confirm : CreateMessageBoxEventArg.DefaultButtonFocus.Cancel;

            StackPanel panel = CreateStackPanel(ErrorMsg, msg);
            bool? isConfirm = ConfirmObject(panel, "订单二次确认", focus, false);

            if (isConfirm != null && (bool)isConfirm == true)
            {
                Logger.Info(msg);
            }
            return isConfirm;
        }
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            if (isChanged)
            {
                // _calcParam takes the new code when it exists; otherwise GetCalcParam builds it.
                if (this._calcParam != null)
                {
                    this._calcParam.Stockcode = code;
                }
                else
                {
                    this.GetCalcParam();
                }
            }
            // The position is read for the new code before the quantity display is reset, so later
            // recomputes use it.
            CalcPositon = GetHoldData();
            if (this.SplitOrderParamModel != null && code != null && isChanged)
            {
                this.SplitOrderParamModel.SetSplitLimitMaxQty(this._calcParam);
            }
            if (code != null)
            {
                CrossButtonVisibility = System.Windows.Visibility.Visible;
                // Type 1 steps the volume by the code's lot; ChangedQtyType then resets Volume to
                // 0 and the rest of the spinner.
                if (QtyTypeInfo != null
                    && QtyTypeInfo.Qty_type == 1)
                {
                    this.VolumeStepValue = SelectedContractCode.MinUnit;
                }
                ChangedQtyType();
            }
            else
            {
                CrossButtonVisibility = System.Windows.Visibility.Hidden;
            }
            this.ReqLastQuotation();

            // Any non-buy side, target mode included, counts as a sell here, so its default price
            // uses the sell mapping.
            int direction = this.IsSelectBuy ? 1 : 2; // 买卖方向
            // StockType 21 to 49, except 27, hides the price-type selector; other codes read
            // IsCheckOrderPriceType and rebuild the price types.
            if (SelectedContractCode != null &&
                (SelectedContractCode.StockType >= 21
                 && SelectedContractCode.StockType <= 49 && SelectedContractCode.StockType != 27)
                )
            {
                IsPriceTypeVisiable = false;
            }
            else
            {
                IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool((ConfigType)1999, "IsCheckOrderPriceType", false);//控制是否显示价格类型

                PriceTypeInfosInit();
            }
            if (NeedPrice())
            {
                UpdatePriceForDir(direction);
            }

            // The call-auction band is checked last, after the default price for the new code has
            // been set.
            this.SetPriceText();

            // 计算价格类型选择注册制价格限制下单
            CheckRegistLimitCallAuction();
        }
        #endregion

        protected override void OnDirChanged(int dir)
        {
            // Sets the caption and the available-quantity label for the new side (1 buy, 2 sell,
            // other target), passes the side to the split model, lets the base class apply it,
            // recomputes the figures and gives the split model the current ButtonStyle.
            if (dir == 1)
            {
                if (string.IsNullOrWhiteSpace(QuickBuyPriceType.ParamValue))
                {
                    BtnName = "买入";
                }
                else
                {
                    BtnName = "买入(" + QuickBuyPriceType.ParamValue + ")";
                }
                EnableVolumeName = "可买数量";
            }
            else if (dir == 2)
            {
                if (string.IsNullOrWhiteSpace(QuickSellPriceType.ParamValue))
                {
                    BtnName = "卖出";
                }
                else
                {
                    BtnName = "卖出(" + QuickSellPriceType.ParamValue + ")";
                }
                EnableVolumeName = "可卖数量";
            }
            else
            {
                BtnName = "目标";
            }
            if (this.SplitOrderParamModel != null)
            {
                this.SplitOrderParamModel.SetDir(dir);
            }
            base.OnDirChanged(dir);
            CalcEnableDatav();
            if (this.SplitOrderParamModel != null)
            {
                this.SplitOrderParamModel.SetButtonStyle(this.ButtonStyle);
            }
        }
        public override void OnPriceChanged(bool isChanged, double value)
        {

            // For a positive price on a code IsSTARMarketCode does not match and outside exchange
            // 6, a typed price resets the price type to the list's first entry, except on exchange
            // 1 non-bond codes or when the type is 12.
            if (SelectedContractCode != null
                   && value > 0.0000001
                    && !(ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                    && SelectedContractCode.ExchangeNo != 6)
            {

                if (SelectedContractCode.ExchangeNo != 1
                    || SelectedContractCode.IsBond)
                {
                    if (PriceTypeInfo.Price_type != 12)
                    {
                        PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
                    }
                }

            }

            // Both band checks run on each price change, the call-auction check first, since the
            // continuous check also reads its bounds.
            CheckRegistLimitCallAuction();
            CalcEnableDatav();

            // 价格改变时进行注册制连续竞价下单判断
            bool isBuy = IsSelectBuy;
            if (IsAimRatio)
            {
                // In target mode the side for the band check comes from the sign of CalcOneQtyv
                // after the recompute above.
                isBuy = CalcOneQtyv() > 0;
            }
            CheckRegistLimitContinAuction(isBuy);
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            if (isChanged)
            {
                // Only a real change resets Volume and the spinner, then applies the volume
                // limits, allocation and config check for the new type.
                ChangedQtyType();

                SetVolumeLimitValue(qtytype, SelectedContractCode);
                QtyTypeSetAllocationType(qtytype);
                VerifyChangeConfig();
            }
        }

        public override void OnVolumeChanged(bool isChanged, double value)
        {
            // Volume edits recompute the displayed order quantity and amount.
            if (isChanged)
                CalcEnableDatav();
        }

        /// <summary>
        /// 行情返回 可用数量 和可卖数量要重新反算
        /// </summary>
        /// <param name="marketData">行情数据返回</param>
        /// <param name="StockCode">证券代码</param>
        /// <param name="ExchangeNo">市场代码</param>
        /// <param name="AutoPrice">是否自动变更价格</param>
        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            // After the base class handles the quote, a non-null quote is also passed to
            // _calcParam and to the split model.
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);

            if (marketData != null)
            {
                if (this._calcParam != null)
                {
                    this._calcParam.RealTimeData = marketData;
                }

                this.SplitOrderParamModel.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            }

        }

        public override void UnInit()
        {
            // Teardown: detach data and event handlers, drop the quote subscription, save the
            // template while the selection is still set, then run the base cleanup.
            UnSubscribe();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            SaveSetConfig();
            base.UnInit();
        }
        #endregion
    }
}

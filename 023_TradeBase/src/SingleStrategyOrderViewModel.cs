/*
 * Drives a single-security algorithmic strategy order ticket. It tracks the selected account,
 * security, direction (buy, sell or aim-to-target ratio) and quantity mode, turns the entered
 * volume into a share count, and sends a strategy order, a risk trial or a conditional pre-order
 * to the trade channel. Pushed capital, position, account and combo data arrive through
 * DataChangedHelper subscriptions and are moved onto the work and UI dispatchers before they touch
 * the cached CalcAccount and CalcPositon snapshots. CalcEnableDatav is the shared recalculation
 * that most setters and change hooks end with; it refreshes the balances and the buyable or
 * sellable limit, then calls CalaOrderVoume, which runs CalcOneQtyv. Init must run after
 * construction to load accounts and create StrategyParamModel, and UnInit unsubscribes and saves
 * the lock settings to the server.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TradeBase
{
  public class SingleStrategyOrderViewModel : TradeBaseViewModel
  {
    public int ModelCount = 0;
    private StrategyParamModel _strategyParamModel = (StrategyParamModel) null;
    /// <summary>
    /// Every account that passed the filter in Init, in load order; AccountInfos holds the same
    /// objects sorted, and that collection is what the view binds to and what every lookup in this
    /// class searches.
    /// </summary>
    public List<AccountInfoModel> AccountInfoList = new List<AccountInfoModel>();
    private ObservableCollection<AccountInfoModel> accountInfos = new ObservableCollection<AccountInfoModel>();
    /// <summary>
    /// Tokens returned by DataChangedHelper.Subscribe, kept so UnSubscribe can detach the four data
    /// feeds that Subscribe registers.
    /// </summary>
    private SubscriptionToken CapitalToken;
    private SubscriptionToken PosiToken;
    private SubscriptionToken ExchGroupToken;
    private SubscriptionToken AccountToken;
    private SubscriptionToken CombSubscriToken;
    private AccountInfoModel accountInfo;
    /// <summary>
    /// _linkHold is read from the link_hold config in Init, and together with _needPush it decides
    /// whether SelectAccount publishes the chosen account to other views. _needPush is false only
    /// while DoUpdateBySelectedPosition assigns AccountInfo.
    /// </summary>
    private bool _linkHold = false;
    private bool _needPush = true;
    private string btnName;
    public bool IsProtectPrice = false;
    private bool qtyTypeEnabled = true;
    /// <summary>
    /// Label and value of the buyable or sellable quantity shown beside the volume box.
    /// CalcEnableDatav switches the label by direction, and in aim-ratio mode by the sign of the
    /// computed target quantity.
    /// </summary>
    private string enableVolumeName = "可买数量";
    private long enableVolumeValue = 0;
    private string enableVolumeUnit;
    private string orderVoumeUnit;
    private string orderVoumeName = "订单金额";
    /// <summary>
    /// Share count and order amount shown for the current inputs, both derived by CalaOrderVoume
    /// from CalcOneQtyv; their setters store null as 0.
    /// </summary>
    private double? orderVoumeValue = new double?(0.0);
    private double? orderAmtValue = new double?(0.0);
    /// <summary>
    /// Mirrors the account's Available cash. In amount mode it also caps the volume box after
    /// division by 10000, so 250000 gives a maximum of 25.
    /// </summary>
    private double banlanceValue = 0.0;
    private double navValue = 0.0;
    private double beginEvaluNavValue = 0.0;
    /// <summary>
    /// Exactly one of these three is set by the constructor from the achieve_goal config.
    /// CalcOneQtyv reads BuyLess and SellMore in aim-ratio mode to zero out one side of the
    /// adjustment.
    /// </summary>
    private bool ApproachGoal = false;
    private bool BuyLess = false;
    private bool SellMore = false;
    /// <summary>
    /// ErrorMsg collects non-blocking warnings from CheckData that are shown inside the
    /// confirmation dialog. KCBErrorMsg is set by CalcOneQtyv when the quantity breaks the
    /// minimum-quantity rule checked for codes that IsSTARMarketCode flags.
    /// </summary>
    private string ErrorMsg = "";
    private string KCBErrorMsg = "";
    /// <summary>
    /// Fraction applied by SetVolumByCheck: the chosen quick-quantity button value divided by 100,
    /// so a button of 50 gives 0.5.
    /// </summary>
    private double CurrentDenominator = 1.0;
    /// <summary>
    /// Snapshots of the selected account's capital and of its position in the selected code.
    /// CalcEnableDatav and CalcOneQtyv read these instead of querying the stores on every
    /// recalculation; the push handlers, the AccountInfo setter and SetVolumByCheck refresh them.
    /// </summary>
    private StockPosiData calcPositon = (StockPosiData) null;
    private AccountInfo calcAccount = (AccountInfo) null;
    /// <summary>
    /// Price bands from CheckRegistLimitCallAuction (the Call pair) and
    /// CheckRegistLimitContinAuction (the plain pair), where 0 means no band. CalcPrice is the
    /// price last checked against them, and the two flags record a breach that IfCanOrder turns
    /// into logged messages.
    /// </summary>
    public double RegistCallLimitMaxPrice = 0.0;
    public double RegistCallLimitMinPrice = 0.0;
    public double RegistLimitMaxPrice = 0.0;
    public double RegistLimitMinPrice = 0.0;
    public double CalcPrice = 0.0;
    public bool IfRegistMaxPriceLimit = false;
    public bool IfRegistMinPriceLimit = false;
    /// <summary>
    /// Set by CalcOneQtyv when a buy quantity is below the minimum for codes that IsSTARMarketCode
    /// flags; DoOrder then shows KCBErrorMsg and stops instead of asking for confirmation.
    /// </summary>
    private bool NeedStop = false;
    /// <summary>
    /// Quick price types read from config in the constructor; OnDirChanged appends their ParamValue
    /// to the buy or sell button label.
    /// </summary>
    private ParamNameValue _quicksellPriceType = (ParamNameValue) null;
    private ParamNameValue _quickbuyPriceType = (ParamNameValue) null;
    /// <summary>
    /// Set only while the cancel feedback dialog in DoOrder is open. Cancel responses are forwarded
    /// through a null-conditional call, so responses that arrive after it is cleared go nowhere.
    /// </summary>
    private StrategyOptHintViewModel hintoptHintVM = (StrategyOptHintViewModel) null;
    private Visibility _IsPreOrder;
    /// <summary>
    /// Set only while the pre-order feedback dialog is open; Instance_OnPreOrderReceviedCallBack
    /// forwards responses to it and ignores them once it is cleared.
    /// </summary>
    private PreOrderHintViewModel prehintView = (PreOrderHintViewModel) null;
    private List<PreOrderInfo> preOrderConfirmInfos = (List<PreOrderInfo>) null;
    private ICommand okPreOrderCommand = (ICommand) null;

    /// <summary>
    /// Clears the selected account and asks the view to focus the account control.
    /// </summary>
    public DelegateCommand<object> DownExpandCommand { get; private set; }

    public StrategyParamModel StrategyParamModel
    {
      get
      {
        return this._strategyParamModel;
      }
      set
      {
        this.SetProperty<StrategyParamModel>(ref this._strategyParamModel, value, "StrategyParamModel");
      }
    }

    public SingleStrategyOrderViewModel()
    {
      // Subscriptions start here, before Init has loaded AccountInfos; Init later replaces that
      // collection with a freshly sorted one, so rows added by early pushes do not survive into
      // it.
      this._clientType = ClientType.IntelligenceStock;
      this._configType = ConfigType.IntelligenceStrategy;
      this.Subscribe();
      this.DownExpandCommand = new DelegateCommand<object>(new Action<object>(this.OnDownExpandCommandExecuted));
      // achieve_goal 1 sets BuyLess, 2 sets SellMore, and any other value, including the default
      // 3, sets ApproachGoal. The other two flags are always cleared, so exactly one holds.
      int configInt = ConfigCenter.Instance.GetConfigInt(this._configType, "achieve_goal", 3);
      if (configInt == 1)
      {
        this.BuyLess = true;
        this.SellMore = this.ApproachGoal = false;
      }
      else if (configInt == 2)
      {
        this.SellMore = true;
        this.ApproachGoal = this.BuyLess = false;
      }
      else
      {
        this.ApproachGoal = true;
        this.BuyLess = this.SellMore = false;
      }
      this.QuickBuyPriceType = new ParamNameValue() { ParamValue = ConfigCenter.Instance.GetConfigStr(this._configType, "quick_buy_pirce_key") };
      this.QuickSellPriceType = new ParamNameValue() { ParamValue = ConfigCenter.Instance.GetConfigStr(this._configType, "quick_sell_pirce_key") };
      // _localConfig is the setup template stored on the server. It carries the lock flags, the
      // saved account and the direction that IntSetConfig applies and SaveSetConfig writes back,
      // plus the quick-quantity values and price-type settings.
      this._localConfig = SetupTemplateHelper.LoadFromServer(this._configType);
      this.IsPreOrder = ConfigDataCenter.IsPreOrder ? Visibility.Visible : Visibility.Collapsed;
      this.IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderShortCutSetting, "IsCheckOrderPriceType", false);
    }

    protected override void Subscribe()
    {
      // Four data feeds filtered by FilterData.组合 plus four aggregator events; each one has a
      // matching removal in UnSubscribe, which UnInit calls.
      this.CapitalToken = DataChangedHelper.Subscribe<CapitalData>(FilterData.组合, new Action<DataChangedEventArgs<CapitalData>>(this.CapitalChanged));
      this.PosiToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.组合, new Action<DataChangedEventArgs<StockPosiData>>(this.PosiDataChanged));
      this.AccountToken = DataChangedHelper.Subscribe<AccountData>(FilterData.组合, new Action<DataChangedEventArgs<AccountData>>(this.AccountDataChanged));
      this.CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.组合, new Action<DataChangedEventArgs<CombInfoData>>(this.CombPosiChanged));
      this.EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(new Action<StockPosiInfoViewModelInitedEventArgs>(this.DoHoldLinkDisplay));
      this.EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(new Action<DoubleClickStockPositionEventArgs>(this.DoUpdateBySelectedPosition));
      this.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(new Action<SysParamSetArg>(this.OnSysParamChanged));
      this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(new Action<StopWorkEventArg>(this.ForceToSave));
    }

    protected override void UnSubscribe()
    {
      DataChangedHelper.Unsubscribe<CapitalData>(this.CapitalToken);
      DataChangedHelper.Unsubscribe<StockPosiData>(this.PosiToken);
      DataChangedHelper.Unsubscribe<AccountData>(this.AccountToken);
      DataChangedHelper.Unsubscribe<CombInfoData>(this.CombSubscriToken);
      // Each removal builds a new delegate over the same instance method, and delegates over the
      // same target and method compare equal, so these match the ones added in Subscribe.
      this.EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(new Action<StockPosiInfoViewModelInitedEventArgs>(this.DoHoldLinkDisplay));
      this.EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(new Action<DoubleClickStockPositionEventArgs>(this.DoUpdateBySelectedPosition));
      this.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(new Action<SysParamSetArg>(this.OnSysParamChanged));
      this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(new Action<StopWorkEventArg>(this.ForceToSave));
    }

    private void CapitalChanged(DataChangedEventArgs<CapitalData> capitalData)
    {
      // Runs on the work dispatcher. Each capital record is matched to an account row by product,
      // exchange group and asset account number, and its Available is copied onto the row; only a
      // match on the selected account rebuilds the snapshot and recalculates.
      WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, (Action) (() =>
      {
        foreach (CapitalData capital in capitalData.Datas)
        {
          CapitalData capit = capital;
          AccountInfoModel accountInfoModel = this.AccountInfos.FirstOrDefault<AccountInfoModel>((Func<AccountInfoModel, bool>) (o =>
          {
            if (o.Product_No == capit.GetAccount().Product.No && capit.GetAccount().ExchGroup.No == o.Exch_group_No)
              return capit.GetAccount().AssetAccount.No == o.AssetAccoNo;
            return false;
          }));
          if (accountInfoModel != null)
          {
            accountInfoModel.Available = capit.Available;
            if (accountInfoModel == this.AccountInfo)
            {
              // The snapshot is rebuilt from the account carried by this capital record rather
              // than refetched from the store, so the recalculation reflects this push.
              this.CalcAccount = new AccountInfo(capit.Account);
              this.CalcEnableDatav();
            }
          }
        }
      }));
    }

    private void PosiDataChanged(DataChangedEventArgs<StockPosiData> posiData)
    {
      WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, (Action) (() =>
      {
        // Nothing can be matched without a selected code and account, so the push is ignored;
        // otherwise only the first position in the batch for the selected code, exchange group and
        // asset account is used.
        if (posiData == null || this.SelectedContractCode == null || this.AccountInfo == null)
          return;
        StockPosiData newPosition = posiData.Datas.FirstOrDefault<StockPosiData>((Func<StockPosiData, bool>) (p =>
        {
          if (p.codeNo == this.SelectedContractCode.CodeNo && p.Account.ExchGroup.No == this.AccountInfo.Exch_group_No)
            return p.Account.AssetAccount.No == this.AccountInfo.AssetAccoNo;
          return false;
        }));
        if (newPosition == null)
          return;
        // The snapshot swap and recalculation are posted to the UI dispatcher because
        // CalcEnableDatav sets bound properties.
        this.Dispatcher.BeginInvoke((Action) (() =>
        {
          this.CalcPositon = newPosition;
          this.CalcEnableDatav();
        }), "PosiDataChanged", 150);
      }));
    }

    /// <summary>
    /// Accounts arriving here are filtered like those in Init. A rejected account is skipped and
    /// the rest of the batch is still processed.
    /// </summary>
    private void AccountDataChanged(DataChangedEventArgs<AccountData> accountData)
    {
      WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, (Action) (() =>
      {
        foreach (AccountData account in accountData.Datas)
        {
          // An account is skipped when the product filter rejects it, when its asset account type
          // is 4, or when ExterComm_flag is not 1; skipping moves on to the next record.
          if (!FilterAccountHelper.filterOrderAccountByPdNo(account.Product.No))
            continue;
          if (account.AssetAccount.Type == 4)
            continue;
          if (account.AssetAccount.ExterComm_flag != 1)
            continue;
          AccountInfoModel accountInfoModel = this.AccountInfos.FirstOrDefault<AccountInfoModel>((Func<AccountInfoModel, bool>) (p =>
          {
            if (p.Product_No == account.Product.No && p.Exch_group_No == account.ExchGroup.No)
              return p.AssetAccoNo == account.AssetAccount.No;
            return false;
          }));
          // An unseen account is appended at the end of AccountInfos. SetPinYin is not called for
          // it as it is in Init, so SorAccounts has no pinyin key for it.
          if (accountInfoModel == null)
            this.AccountInfos.Add(new AccountInfoModel()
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
          // When the matched row is the selected account, NavValue is taken straight from the
          // exchange group and the snapshot is rebuilt from this record before recalculating.
          if (accountInfoModel == this.AccountInfo)
          {
            this.NavValue = account.ExchGroup.NavAsset;
            this.CalcAccount = new AccountInfo(account);
            this.CalcEnableDatav();
          }
        }
      }));
    }

    public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
    {
      // The current selection's code is captured first so the selection can be restored after the
      // list is replaced; with nothing selected the key is " ", the code of the placeholder entry.
      string combocode = this.SelectComboInfo == null ? " " : this.SelectComboInfo.ComboCode;
      // The argument is never read: every call rebuilds the whole list from the combo store, which
      // is why Init can pass null. Public combos are listed for everyone, private ones only when
      // their OporNo matches the logged-in operator account.
      IList<CombInfoData> combList = WELVAVEX.Client.DataCenter.DC.CombInfoDC.Ins.FindAll((Predicate<CombInfoData>) (o =>
      {
        if (o.isPublic != 1)
          return o.OporNo.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount;
        return true;
      }));
      // A new collection is assigned so the view rebinds. The placeholder with code " " is
      // inserted at index 0 after the real combos are added, so it always heads the list.
      this.ComboInfos = new ObservableCollection<StockGroupUnitModel>();
      StockGroupUnitModel allmodel = new StockGroupUnitModel();
      allmodel.CombName = "无";
      allmodel.ComboCode = " ";
      allmodel.IsAll = true;
      // Invoke waits for the UI thread, so the list and selection are rebuilt before this method
      // returns.
      this.Dispatcher.Invoke((Action) (() =>
      {
        foreach (CombInfoData combInfoData in (IEnumerable<CombInfoData>) combList)
        {
          CombInfoData combinfo = combInfoData;
          this.ComboInfos.Add(new StockGroupUnitModel()
          {
            CombName = combinfo.CombName,
            ComboCode = combinfo.ComboCode,
            IsAll = false
          });
        }
        this.ComboInfos.Insert(0, allmodel);
        // Restores the previous combo by code, falling back to the placeholder when that combo is
        // no longer listed.
        this.SelectComboInfo = this.ComboInfos.FirstOrDefault<StockGroupUnitModel>((Func<StockGroupUnitModel, bool>) (o => o.ComboCode == combocode));
        if (this.SelectComboInfo != null)
          return;
        this.SelectComboInfo = this.ComboInfos.FirstOrDefault<StockGroupUnitModel>();
      }), "CombPosiChanged", 215);
    }

    private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
    {
      // When the position view of the same client type announces it is ready, the current account
      // is pushed to it so both views show the same account.
      if (args == null || args.ClientType != this._clientType || this.AccountInfos == null)
        return;
      this.SelectAccount();
    }

    private void SelectAccount()
    {
      // Publishes only when an account is chosen, account linking is enabled by config and no
      // position-driven selection is in progress.
      if (this.AccountInfo == null || !this._linkHold || !this._needPush)
        return;
      this.EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Publish(new AccountSelectionChangedEventArgs()
      {
        ClientType = this._clientType,
        AccountInfoList = new List<AccountBaseInfo>()
        {
          new AccountBaseInfo()
          {
            Product_No = this.AccountInfo.Product_No,
            AssetAccoNo = this.AccountInfo.AssetAccoNo,
            Exch_group_No = this.AccountInfo.Exch_group_No
          }
        }
      });
    }

    private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
    {
      // Fills the ticket from a double-clicked position: it finds the account, loads the code,
      // switches to selling unless the direction is locked, and converts the position's
      // order-available quantity into the current quantity mode.
      if (args == null || (int) args.ClientType != (int) this._clientType)
        return;
      if (this.AccountInfos == null)
        return;
      // NeedUpdate is held false so that each property set below does not trigger a recalculation
      // with half-updated state. It is restored on every path, including the catch and the early
      // returns.
      this.NeedUpdate = false;
      this._needPush = false;
      // While _needPush is false the AccountInfo setter does not publish, so a selection taken
      // from a position event is not sent back out as a new account selection.
      this.AccountInfo = this.AccountInfos.FirstOrDefault<AccountInfoModel>((Func<AccountInfoModel, bool>) (p =>
      {
        if (p.Product_No == args.ProductNo && p.Exch_group_No == args.ExchGroupNo)
          return p.AssetAccoNo == args.AssetAccoNo;
        return false;
      }));
      this._needPush = true;
      if (this.AccountInfo == null)
      {
        this.NeedUpdate = true;
      }
      else
      {
        // FastFindFirst can return null, and the null-conditional then leaves no code; the volume
        // conversion is skipped but the recalculation below still runs.
        this.SelectedContractCode = WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(args.StockCodeNo)?.CodeInfo;
        if (this.SelectedContractCode != null)
        {
          try
          {
            this.CodeText = this.SelectedContractCode.StockCode;
            if (!this.IsLockDir)
            {
              this.IsSelectBuy = false;
              this.IsSelectSell = true;
            }
            // Each case converts args.OrderAvaiQty into the mode's unit. Case 2 gives
            // ten-thousands of currency: 2000 shares at price 10 give 2.0. The percentage cases
            // divide position value by the mode's base: 2000 at 10 against a NAV of 400000 give 5.
            // Case 4 is a share of the holding: 500 of 2000 gives 25. A base below 1E-06 gives 0
            // instead of dividing.
            switch (this.QtyTypeInfo.Qty_type)
            {
              case 1:
                this.Volume = new double?(args.OrderAvaiQty);
                break;
              case 2:
                this.Volume = args.OrderAvaiQty * this.Price / 10000.0;
                break;
              case 3:
                AccountInfo accountData = this.GetAccountData();
                // A missing account record returns at once; the finally block still restores
                // NeedUpdate, but the recalculation after the try is skipped.
                if (accountData == null)
                  return;
                if (accountData.NAV < 1E-06)
                  this.Volume = new double?(0.0);
                else
                  this.Volume = args.OrderAvaiQty * this.Price / accountData.NAV * 100.0;
                // After the percentage is computed, Price is reset to the last quote price held in
                // _lastPrice; the percentage itself was computed with the Price in effect before.
                this.Price = new double?(this._lastPrice);
                break;
              case 4:
                StockPosiData holdData = this.GetHoldData();
                if (holdData == null)
                  return;
                this.Volume = holdData.HoldQty >= 1E-06 ? new double?(args.OrderAvaiQty / holdData.HoldQty * 100.0) : new double?(0.0);
                break;
              case 9:
                AccountInfo beginNavAccountData = this.GetAccountData();
                if (beginNavAccountData == null)
                  return;
                if (beginNavAccountData.BeginEvaluNAVAsset < 1E-06)
                  this.Volume = new double?(0.0);
                else
                  this.Volume = args.OrderAvaiQty * this.Price / beginNavAccountData.BeginEvaluNAVAsset * 100.0;
                this.Price = new double?(this._lastPrice);
                break;
              case 17:
                AccountInfo allAssetAccountData = this.GetAccountData();
                if (allAssetAccountData == null)
                  return;
                if (allAssetAccountData.AllAsset < 1E-06)
                  this.Volume = new double?(0.0);
                else
                  this.Volume = args.OrderAvaiQty * this.Price / allAssetAccountData.AllAsset * 100.0;
                this.Price = new double?(this._lastPrice);
                break;
              case 11:
                AccountInfo productNavAccountData = this.GetAccountData();
                if (productNavAccountData == null)
                  return;
                if (productNavAccountData.ProductNAV < 1E-06)
                  this.Volume = new double?(0.0);
                else
                  this.Volume = args.OrderAvaiQty * this.Price / productNavAccountData.ProductNAV * 100.0;
                this.Price = new double?(this._lastPrice);
                break;
            }
            this.NeedUpdate = true;
          }
          catch
          {
            this.NeedUpdate = true;
          }
          finally
          {
            this.NeedUpdate = true;
          }
        }
        this.NeedUpdate = true;
        this.CalcEnableDatav();
      }
    }

    private void OnDownExpandCommandExecuted(object obj)
    {
      // Assigning null runs every AccountInfo setter side effect with no account; the view is then
      // asked to focus the account control.
      this.AccountInfo = (AccountInfoModel) null;
      this.NotifyControlFocusHandler("AccountInfo");
    }

    public void SetQuickQtyType(int qtyType)
    {
      // Switches the quantity mode by its number; an unknown number, or no list yet, leaves the
      // current mode in place.
      if (this.QtyTypeInfos == null)
        return;
      OrderQtyTypeInfo orderQtyTypeInfo = this.QtyTypeInfos.FirstOrDefault<OrderQtyTypeInfo>((Func<OrderQtyTypeInfo, bool>) (p => p.Qty_type == qtyType));
      if (orderQtyTypeInfo == null)
        return;
      this.QtyTypeInfo = orderQtyTypeInfo;
    }

    public void Init()
    {
      // Base initialisation for this config type runs first; the shortcut keys are set up before
      // accounts are loaded.
      this.Init(this._configType, false, false, ConfigType.Default);
      this.AccountInfoList = new List<AccountInfoModel>();
      this.ShortCutKeyInit();
      // If the account store has not finished loading, Init returns here with no accounts, no
      // StrategyParamModel and no combo list.
      if (!WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.Inited)
        return;
      foreach (AccountData current in WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.AllStockAccount())
      {
        // Only accounts passing the product filter, with ExterComm_flag 1 and asset account type 1
        // or 5, are offered.
        if (FilterAccountHelper.filterOrderAccountByPdNo(current.Product.No) && current.AssetAccount.ExterComm_flag == 1 && (current.AssetAccount.Type == 1 || current.AssetAccount.Type == 5))
        {
          AccountInfoModel accountInfoModel = new AccountInfoModel()
          {
            HoldCodeList = current.AssetAccount.HoldCodeList,
            Product_No = current.Product.No,
            AssetAccoNo = current.AssetAccount.No,
            CoNo = current.Product.CoNo,
            Exch_group_Name = current.ExchGroup.Name,
            Exch_group_No = current.ExchGroup.No,
            Product_Name = current.Product.Name,
            AssetAccoName = current.AssetAccount.Name
          };
          // SetPinYin fills the PinYin key that the pinyin sort below and in SorAccounts uses.
          accountInfoModel.SetPinYin();
          this.AccountInfoList.Add(accountInfoModel);
        }
      }
      string configStr = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderShortCutSetting, "order_type");
      // An empty order_type or the value 公平交易 sorts by pinyin. Any other value sorts by a
      // per-account index from config, keyed as product-exchangeGroup-assetAccount, for example
      // 12-3-45.
      if (string.IsNullOrEmpty(configStr) || configStr.Equals("公平交易"))
      {
        this.AccountInfos = new ObservableCollection<AccountInfoModel>(this.AccountInfoList.OrderBy<AccountInfoModel, string>((Func<AccountInfoModel, string>) (p => p.PinYin)));
      }
      else
      {
        foreach (AccountInfoModel accountInfo in this.AccountInfoList)
          accountInfo.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Single, 0, accountInfo.Product_No.ToString() + "-" + (object) accountInfo.Exch_group_No + "-" + (object) accountInfo.AssetAccoNo);
        this.AccountInfos = new ObservableCollection<AccountInfoModel>(this.AccountInfoList.OrderBy<AccountInfoModel, ulong>((Func<AccountInfoModel, ulong>) (p => p.Index)));
      }
      // Selecting the first account fires the AccountInfo setter and its recalculation;
      // IntSetConfig may replace it below with the saved account.
      if (this.AccountInfos.Count<AccountInfoModel>() != 0)
        this.AccountInfo = this.AccountInfos.FirstOrDefault<AccountInfoModel>();
      // The menu number passed here is the one OnStrategyParamLockChanged checks, so only lock
      // changes from this ticket's panel replace _localConfig.
      this.StrategyParamModel = new StrategyParamModel(this._localConfig, false, 11014000, this._clientType);
      // OnNeedCalcQty lets the parameter panel request a quantity recalculation; both handlers
      // attached here are removed again in ForceToSave and UnInit.
      this.StrategyParamModel.OnNeedCalcQty += new Action(this.DoCalcQty);
      this.StrategyParamModel.OnLockParamChanged += new Action<SetupTemplateModel, int>(this.OnStrategyParamLockChanged);
      this.StrategyParamModel.IsArithmeticTrade = true;
      // ReLoadViewByConfigChange writes into StrategyParamModel, so it must run after the model is
      // created.
      this.ReLoadViewByConfigChange();
      // link_hold is read before IntSetConfig because IntSetConfig's AccountInfo assignment
      // already calls SelectAccount, which checks this flag.
      this._linkHold = ConfigCenter.Instance.GetConfigBool(this._configType, "link_hold", this._linkHold);
      this.IntSetConfig();
      this.SelectAccount();
      this.PriceTypeInfosInit();
      this.CombPosiChanged((DataChangedEventArgs<CombInfoData>) null);
    }

    private void IntSetConfig()
    {
      if (this._localConfig == null)
        return;
      if (this.AccountInfos != null)
      {
        // The saved account is found by asset account, company, exchange group and product; if it
        // no longer exists the first account is used.
        this.AccountInfo = this.AccountInfos.FirstOrDefault<AccountInfoModel>((Func<AccountInfoModel, bool>) (o =>
        {
          if (o.AssetAccoNo == this._localConfig.AssetAccoNo && o.CoNo == this._localConfig.CoNo && (o.Exch_group_No == this._localConfig.Exch_group_No && o.Product_No == this._localConfig.Product_No))
            return true;
          return false;
        }));
        if (this.AccountInfo == null)
          this.AccountInfo = this.AccountInfos.FirstOrDefault<AccountInfoModel>();
      }
      this.IsLockAccount = this._localConfig.IsLockAccount;
      // Dir 1 selects buy, 2 sell, 3 aim ratio, and any other value buy; SaveSetConfig writes the
      // same codes back.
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
      this.IsLockDir = this._localConfig.IsLockDir;
      this.IsLockQtyType = this._localConfig.IsLockQtyType;
      this.IsLockOperator = this._localConfig.IsLockOperator;
    }

    public void SaveSetConfig()
    {
      this._localConfig.IsLockAccount = this.IsLockAccount;
      this._localConfig.IsLockDir = this.IsLockDir;
      this._localConfig.IsLockQtyType = this.IsLockQtyType;
      this._localConfig.IsLockOperator = this.IsLockOperator;
      // With no account selected the previously saved account is kept unchanged in the template.
      if (this.AccountInfo != null)
      {
        this._localConfig.AssetAccoNo = this.AccountInfo.AssetAccoNo;
        this._localConfig.Product_No = this.AccountInfo.Product_No;
        this._localConfig.Exch_group_No = this.AccountInfo.Exch_group_No;
        this._localConfig.CoNo = this.AccountInfo.CoNo;
      }
      // Sell takes precedence when writing Dir, then aim ratio (3) over buy (1), matching the
      // codes IntSetConfig reads.
      if (this.IsSelectSell)
        this._localConfig.Dir = 2;
      else
        this._localConfig.Dir = this.IsAimRatio ? 3 : 1;
      // Goal_Qty_type keeps the chosen quantity mode only in aim-ratio mode; in every other
      // direction it is reset to 3.
      if (this.IsAimRatio)
        this._localConfig.Goal_Qty_type = this.QtyTypeInfo.Qty_type;
      else
        this._localConfig.Goal_Qty_type = 3;
      SetupTemplateHelper.SaveToServer(this._localConfig, this._configType);
    }

    private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
    {
      // Lock changes from other menus arrive on the same event; only this ticket's menu number
      // replaces the template, so later saves write the new one.
      if (menuNo != 11014000)
        return;
      this._localConfig = strategyConfig;
    }

    private void OnSysParamChanged(SysParamSetArg sysparam)
    {
      // Accounts are re-sorted first because the changed parameters may include the order type and
      // per-account indexes.
      this.SorAccounts();
      // Price type visibility and its list are refreshed unless the selected code's StockType lies
      // in 21 to 49 other than 27, the same range OnStockCodeChanged treats separately.
      if (this.SelectedContractCode == null || this.SelectedContractCode.StockType < 21 || this.SelectedContractCode.StockType > 49 || this.SelectedContractCode.StockType == 27)
      {
        this.IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderShortCutSetting, "IsCheckOrderPriceType", false);
        this.PriceTypeInfosInit();
      }
      this.StrategyParamModel.SetOptionStrategy();
      this.StrategyParamModel.SetFairTradeType();
    }

    public void SorAccounts()
    {
      // Indexes are recomputed from config with the same product-exchangeGroup-assetAccount key
      // that Init uses.
      foreach (AccountInfoModel accountInfo in (Collection<AccountInfoModel>) this.AccountInfos)
        accountInfo.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Single, 0, accountInfo.Product_No.ToString() + "-" + (object) accountInfo.Exch_group_No + "-" + (object) accountInfo.AssetAccoNo);
      List<AccountInfoModel> accountInfoModelList = new List<AccountInfoModel>();
      // Sorting by pinyin first and then with the stable OrderBy on Index means accounts with
      // equal indexes keep their pinyin order.
      foreach (AccountInfoModel accountInfoModel in this.AccountInfos.OrderBy<AccountInfoModel, string>((Func<AccountInfoModel, string>) (p => p.PinYin)))
        accountInfoModelList.Add(accountInfoModel);
      // The same collection is cleared and refilled rather than replaced, so the bound list object
      // and the selected item object stay the same.
      this.AccountInfos.Clear();
      string configStr = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderShortCutSetting, "order_type");
      if (string.IsNullOrEmpty(configStr) || configStr.Equals("公平交易"))
      {
        foreach (AccountInfoModel accountInfoModel in accountInfoModelList)
          this.AccountInfos.Add(accountInfoModel);
      }
      else
      {
        foreach (AccountInfoModel accountInfoModel in accountInfoModelList.OrderBy<AccountInfoModel, ulong>((Func<AccountInfoModel, ulong>) (p => p.Index)))
          this.AccountInfos.Add(accountInfoModel);
      }
      accountInfoModelList.Clear();
    }

    private void ForceToSave(StopWorkEventArg obj)
    {
      // On the stop-work event the parameter panel's handlers are detached and the lock settings,
      // account and direction are written to the server.
      this.StrategyParamModel.OnNeedCalcQty -= new Action(this.DoCalcQty);
      this.StrategyParamModel.OnLockParamChanged -= new Action<SetupTemplateModel, int>(this.OnStrategyParamLockChanged);
      this.SaveSetConfig();
    }

    protected override void QtyTypeInfosInit()
    {
      List<OrderQtyTypeInfo> orderQtyTypeInfoList = new List<OrderQtyTypeInfo>();
      // Aim-ratio mode offers only percentage modes, because CalcOneQtyv derives the signed
      // adjustment from a target share of a base value; other directions also get absolute
      // quantity, amount, holding ratio and opening-available ratio.
      if (this.IsAimRatio)
      {
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
      }
      else
      {
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("绝对数量", 1));
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("绝对金额", 2));
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("持仓比例", 4));
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
        orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("期初可用比例", 23));
      }
      orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("产品净值比例", 11));
      orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
      orderQtyTypeInfoList.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
      // The list is passed through GetVaildList before it becomes the bound collection, so the
      // offered modes can be fewer than those added here.
      List<OrderQtyTypeInfo> vaildList = SystemFunctionCenter.Instance.GetVaildList(orderQtyTypeInfoList, true);
      this.QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(vaildList);
    }

    public override bool ValidateControl()
    {
      // Returns true when the ticket is not ready (no code or no account) after alerting, and
      // false when both are set; callers treat true as failure.
      if (this.SelectedContractCode == null)
      {
        this.Alert("请先选择一个代码！");
        return true;
      }
      if (this.AccountInfo != null)
        return false;
      this.Alert("请先选择一个账户！");
      return true;
    }

    public void SetVolumByCheck(int index, bool resetcalc = false)
    {
      // On failed validation all five quick buttons are unchecked and no volume is set.
      if (this.ValidateControl())
      {
        this.IsSelectKJQ1 = false;
        this.IsSelectKJQ2 = false;
        this.IsSelectKJQ3 = false;
        this.IsSelectKJQ4 = false;
        this.IsSelectKJQ5 = false;
      }
      else
      {
        if (this.NeedPrice())
        {
          double? price = this.Price;
          // Price stores an empty entry as 0, so a zero or empty price is rejected here, before
          // Price.Value is read below.
          if (price.GetValueOrDefault() < 1E-05 & price.HasValue)
          {
            this.IsSelectKJQ1 = false;
            this.IsSelectKJQ2 = false;
            this.IsSelectKJQ3 = false;
            this.IsSelectKJQ4 = false;
            this.IsSelectKJQ5 = false;
            this.Dispatcher.BeginInvoke((Action) (() => this.Alert("请输入" + this.PriceText + "！")), "SetVolumByCheck", 701);
            return;
          }
        }
        double[] quickQtys = new double[5]{ this.KJQty1, this.KJQty2, this.KJQty3, this.KJQty4, this.KJQty5 };
        // The chosen button's value is a percentage; button 50 gives a fraction of 0.5 for the
        // cases below.
        this.CurrentDenominator = quickQtys[index] / 100.0;
        this.CalcAccount = this.GetAccountData();
        this.CalcPositon = this.GetHoldData();
        AccountInfo calcAccount = this.CalcAccount;
        StockPosiData calcPositon = this.CalcPositon;
        double accountPrice = this.Price.Value;
        // For price types other than 1 and 12 with a quote, buying power is measured at the upper
        // limit price instead of the entered price.
        if (this.PriceTypeInfo != null && this.PriceTypeInfo.Price_type != 1 && (this.PriceTypeInfo.Price_type != 12 && this.RealTimeData != null))
          accountPrice = this.RealTimeData.UpperLimitPrice;
        double available = calcAccount != null ? calcAccount.Available : 0.0;
        double availableQty = calcPositon != null ? calcPositon.OrderAvailableQty : 0.0;
        if (this.QtyTypeInfo == null)
        {
          this.Volume = new double?(0.0);
        }
        else
        {
          // Buy in mode 1: 100000 available at 0.5 and price 10 gives 5000 shares; selling takes
          // half the order-available quantity. Mode 2 works in ten-thousands: 100000 available at
          // 0.5 gives 5. Every percentage mode simply sets the volume to the button value, 50.
          // Nothing is rounded to lots here; CalcOneQtyv rounds later.
          switch (this.QtyTypeInfo.Qty_type)
          {
            case 1:
              if (this.IsSelectBuy)
              {
                this.Volume = new double?(available * this.CurrentDenominator / accountPrice);
                break;
              }
              this.Volume = new double?(availableQty * this.CurrentDenominator);
              break;
            case 2:
              if (this.IsSelectBuy)
              {
                this.Volume = new double?(available / 10000.0 * this.CurrentDenominator);
                break;
              }
              this.Volume = new double?(availableQty * accountPrice * this.CurrentDenominator / 10000.0);
              break;
            case 3:
            case 5:
            case 7:
            case 8:
            case 9:
            case 11:
            case 17:
            case 23:
            case 27:
              this.Volume = new double?(100.0 * this.CurrentDenominator);
              break;
            case 4:
              this.Volume = new double?(100.0 * this.CurrentDenominator);
              break;
          }
        }
      }
    }

    public ObservableCollection<AccountInfoModel> AccountInfos
    {
      get
      {
        return this.accountInfos;
      }
      set
      {
        this.SetProperty<ObservableCollection<AccountInfoModel>>(ref this.accountInfos, value, "AccountInfos");
      }
    }

    public AccountInfoModel AccountInfo
    {
      get
      {
        return this.accountInfo;
      }
      set
      {
        // Every assignment, including null, publishes the selection when linking allows, refetches
        // the capital snapshot, recalculates and re-checks the config, so assign it only when all
        // of these are wanted.
        this.SetProperty<AccountInfoModel>(ref this.accountInfo, value, "AccountInfo");
        this.SelectAccount();
        this.CalcAccount = this.GetAccountData();
        this.CalcEnableDatav();
        this.VerifyChangeConfig();
      }
    }

    public string BtnName
    {
      get
      {
        return this.btnName;
      }
      set
      {
        this.SetProperty<string>(ref this.btnName, value, "BtnName");
      }
    }

    public bool QtyTypeEnabled
    {
      get
      {
        return this.qtyTypeEnabled;
      }
      set
      {
        this.SetProperty<bool>(ref this.qtyTypeEnabled, value, "QtyTypeEnabled");
      }
    }

    private void ChangedQtyType()
    {
      if (this.QtyTypeInfo == null)
        return;
      // Switching modes clears the volume because the old number means something else in the new
      // unit.
      this.Volume = new double?(0.0);
      if (1 == this.QtyTypeInfo.Qty_type)
      {
        // Absolute quantity steps by the code's lot (100 without a code), takes whole numbers and
        // is capped at the buyable or sellable quantity.
        this.VolumeStepValue = this.SelectedContractCode == null ? 100.0 : (double) this.SelectedContractCode.MinUnit;
        this.VolumeDecimal = 0;
        this.VolumeMaxnum = this.EnableVolumeValue;
        this.VolumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";
        if (this.IsSelectBuy)
          this.ShortCutName = "可用资金";
        else if (this.IsSelectSell)
          this.ShortCutName = "可卖数量";
      }
      else
      {
        // Other modes step by 1 with two decimals; amount mode is capped at available cash in
        // ten-thousands and the percentage modes at 100.
        this.VolumeStepValue = 1.0;
        this.VolumeDecimal = 2;
        if (2 == this.QtyTypeInfo.Qty_type)
        {
          this.VolumeMaxnum = (long) (this.BanlanceValue / 10000.0);
          this.VolumeUnit = "万元";
        }
        else
        {
          this.VolumeMaxnum = 100L;
          this.VolumeUnit = "%";
        }
        this.OrderVoumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";
        // Amount mode keeps the cash or sellable label on the shortcut row; the percentage modes
        // label it as quick ratios.
        if (2 == this.QtyTypeInfo.Qty_type)
        {
          if (this.IsSelectBuy)
            this.ShortCutName = "可用资金";
          else if (this.IsSelectSell)
            this.ShortCutName = "可卖数量";
        }
        else
          this.ShortCutName = "快捷比例";
      }
    }

    public string EnableVolumeName
    {
      get
      {
        return this.enableVolumeName;
      }
      set
      {
        this.SetProperty<string>(ref this.enableVolumeName, value, "EnableVolumeName");
        // Changing the label also refreshes the unit from the selected code, defaulting to 股 when
        // no code is selected.
        this.EnableVolumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";
      }
    }

    public long EnableVolumeValue
    {
      get
      {
        return this.enableVolumeValue;
      }
      set
      {
        this.SetProperty<long>(ref this.enableVolumeValue, value, "EnableVolumeValue");
      }
    }

    public string EnableVolumeUnit
    {
      get
      {
        return this.enableVolumeUnit;
      }
      set
      {
        this.SetProperty<string>(ref this.enableVolumeUnit, value, "EnableVolumeUnit");
      }
    }

    public string OrderVoumeUnit
    {
      get
      {
        return this.orderVoumeUnit;
      }
      set
      {
        this.SetProperty<string>(ref this.orderVoumeUnit, value, "OrderVoumeUnit");
      }
    }

    public string OrderVoumeName
    {
      get
      {
        return this.orderVoumeName;
      }
      set
      {
        this.SetProperty<string>(ref this.orderVoumeName, value, "OrderVoumeName");
      }
    }

    public double? OrderVoumeValue
    {
      get
      {
        return this.orderVoumeValue;
      }
      set
      {
        // A null is stored as 0, so the multiplication in CalaOrderVoume and the bound display
        // always have a number.
        if (!value.HasValue)
          value = new double?(0.0);
        this.SetProperty<double?>(ref this.orderVoumeValue, value, "OrderVoumeValue");
      }
    }

    public double? OrderAmtValue
    {
      get
      {
        return this.orderAmtValue;
      }
      set
      {
        if (!value.HasValue)
          value = new double?(0.0);
        this.SetProperty<double?>(ref this.orderAmtValue, value, "OrderAmtValue");
      }
    }

    public double BanlanceValue
    {
      get
      {
        return this.banlanceValue;
      }
      set
      {
        this.SetProperty<double>(ref this.banlanceValue, value, "BanlanceValue");
      }
    }

    public double NavValue
    {
      get
      {
        return this.navValue;
      }
      set
      {
        this.SetProperty<double>(ref this.navValue, value, "NavValue");
      }
    }

    public double BeginEvaluNavValue
    {
      get
      {
        return this.beginEvaluNavValue;
      }
      set
      {
        this.SetProperty<double>(ref this.beginEvaluNavValue, value, "BeginEvaluNavValue");
      }
    }

    private StockPosiData CalcPositon
    {
      get
      {
        return this.calcPositon;
      }
      set
      {
        this.SetProperty<StockPosiData>(ref this.calcPositon, value, "CalcPositon");
      }
    }

    private AccountInfo CalcAccount
    {
      get
      {
        return this.calcAccount;
      }
      set
      {
        this.SetProperty<AccountInfo>(ref this.calcAccount, value, "CalcAccount");
      }
    }

    private void CalcEnableDatav()
    {
      if (!this.NeedUpdate)
        return;
      // Without a code or account only the account figures are refreshed; the buyable quantity is
      // shown as 0 and nothing happens when no snapshot exists.
      if (this.SelectedContractCode == null || this.AccountInfo == null)
      {
        AccountInfo calcAccount = this.CalcAccount;
        if (calcAccount == null)
          return;
        this.NavValue = calcAccount.NAV;
        this.BanlanceValue = calcAccount.Available;
        this.BeginEvaluNavValue = calcAccount.BeginEvaluNAVAsset;
        this.EnableVolumeValue = 0L;
        this.CalaOrderVoume();
      }
      else
      {
        int minUnit = this.SelectedContractCode.MinUnit;
        AccountInfo calcAccount = this.CalcAccount;
        if (calcAccount != null)
        {
          double referAvailable = calcAccount.ReferAvailable;
          this.NavValue = calcAccount.NAV;
          this.BanlanceValue = calcAccount.Available;
          this.BeginEvaluNavValue = calcAccount.BeginEvaluNAVAsset;
          // Selling shows the position's order-available quantity truncated to whole shares, or 0
          // with no position.
          if (this.IsSelectSell)
          {
            this.EnableVolumeName = "可卖数量";
            StockPosiData calcPositon = this.CalcPositon;
            this.EnableVolumeValue = calcPositon == null ? 0L : (long) calcPositon.OrderAvailableQty;
          }
          else
          {
            this.EnableVolumeName = "可买数量";
            // With an entered price the buyable quantity is ReferAvailable over that price,
            // rounded down to whole lots: 105000 at 10 with lot 100 gives 10500 shares.
            if (this.NeedPrice())
            {
              double? price = this.Price;
              if (price.GetValueOrDefault() > 1E-06 & price.HasValue)
              {
                // In aim-ratio mode the label follows the sign of the target quantity from
                // CalcOneQtyv: zero or negative shows the sellable quantity, positive shows whole
                // lots buyable at the last price. Volume must be above 0 for a target to be
                // computed.
                if (this.IsAimRatio)
                {
                  double sellQty = 0.0;
                  if (this.CalcPositon != null)
                    sellQty = this.CalcPositon.OrderAvailableQty;
                  double? volume = this.Volume;
                  long aimQty = volume.GetValueOrDefault() > 1E-05 & volume.HasValue ? this.CalcOneQtyv() : 0L;
                  this.EnableVolumeName = aimQty < 1E-05 ? "可卖数量" : "可买数量";
                  this.EnableVolumeValue = aimQty < 1E-05 ? (long) sellQty : (long) (referAvailable / this._lastPrice / (double) minUnit) * (long) minUnit;
                }
                else
                  this.EnableVolumeValue = (long) (referAvailable / price.Value / (double) minUnit) * (long) minUnit;
              }
            }
            else if (this.RealTimeData != null)
            {
              if (this.IsAimRatio)
              {
                double sellQty = 0.0;
                if (this.CalcPositon != null)
                  sellQty = this.CalcPositon.OrderAvailableQty;
                double? volume = this.Volume;
                long aimQty = volume.GetValueOrDefault() > 1E-05 & volume.HasValue ? this.CalcOneQtyv() : 0L;
                this.EnableVolumeName = aimQty < 1E-05 ? "可卖数量" : "可买数量";
                this.EnableVolumeValue = aimQty < 1E-05 ? (long) sellQty : (long) (referAvailable / this._lastPrice / (double) minUnit) * (long) minUnit;
              }
              else
                this.EnableVolumeValue = this.RealTimeData.UpperLimitPrice > 0.0 ? (long) (referAvailable / this.RealTimeData.UpperLimitPrice / (double) minUnit) * (long) minUnit : 0L;
            }
          }
        }
        // CalaOrderVoume runs even when no snapshot exists, so the order figures are always
        // recomputed or cleared together with the limits.
        this.CalaOrderVoume();
        if (this.QtyTypeInfo == null)
          return;
        // The volume box maximum follows the mode: the buyable or sellable quantity for mode 1,
        // cash in ten-thousands for mode 2, and unchanged for the percentage modes.
        if (this.QtyTypeInfo.Qty_type == 1)
          this.VolumeMaxnum = this.EnableVolumeValue;
        else
        {
          if (this.QtyTypeInfo.Qty_type != 2)
            return;
          this.VolumeMaxnum = (long) (this.BanlanceValue / 10000.0);
        }
      }
    }

    private long CalcOneQtyv()
    {
      // Returns the share quantity for the current inputs, capped and rounded to lots; in
      // aim-ratio mode it is signed, positive to buy and negative to sell. It also resets and may
      // set KCBErrorMsg and NeedStop, which DoOrder and CheckData read right after calling it.
      if (this.AccountInfo == null || this.QtyTypeInfo == null)
        return 0;
      this.KCBErrorMsg = "";
      this.NeedStop = false;
      double accountPrice = this.Price.Value;
      // For price types other than 1 and 12 with a quote, a nonzero entered price is kept. A zero
      // price falls back to the upper limit when buying and the lower limit when selling, each
      // replaced by the last price when unpublished: a market buy at price 0 with upper limit
      // 11.00 is sized at 11.00.
      if (this.PriceTypeInfo != null && this.PriceTypeInfo.Price_type != 1 && (this.PriceTypeInfo.Price_type != 12 && this.RealTimeData != null))
      {
        double marketPrice;
        if (this.Price.Value != 0.0)
          marketPrice = this.Price.Value;
        else
          marketPrice = this.IsSelectBuy ? (this.RealTimeData.UpperLimitPrice <= 0.0 ? this.RealTimeData.LastPrice : this.RealTimeData.UpperLimitPrice) : (this.IsSelectSell ? (this.RealTimeData.LowerLimitPrice <= 0.0 ? this.RealTimeData.LastPrice : this.RealTimeData.LowerLimitPrice) : this.RealTimeData.LastPrice);
        accountPrice = marketPrice;
      }
      long qty = 0;
      // The lot size defaults to 100 with no code or a reported 0, so the rounding divisions below
      // never divide by zero.
      int minUnit = 100;
      if (this.SelectedContractCode != null)
        minUnit = this.SelectedContractCode.MinUnit;
      if (minUnit == 0)
        minUnit = 100;
      AccountInfo calcAccount = this.CalcAccount;
      if (calcAccount == null)
        return 0;
      switch (this.QtyTypeInfo.Qty_type)
      {
        case 1:
          // Mode 1 takes the volume as shares, truncated toward zero.
          qty = (long) this.Volume.Value;
          break;
        case 2:
          // Mode 2 volume is in ten-thousands: 5 at price 10 gives 5 * 10000 / 10 = 5000 shares.
          // The 1E-06 nudge keeps a result such as 4999.9999999 from truncating one share short.
          if (accountPrice > 1E-06)
            qty = (long) (this.Volume * 10000.0 / accountPrice + 1E-06).Value;
          break;
        case 3:
        case 9:
        case 11:
        case 17:
        case 27:
          // A percentage of the base value from GetNAVByQtyType: 10 percent of a NAV of 1000000 at
          // price 20 gives 5000 shares. Only the sell side adds the 1E-06 nudge before truncating.
          double valueByQtyType = this.GetNAVByQtyType(calcAccount, this.QtyTypeInfo.Qty_type);
          if (this.IsSelectBuy && accountPrice > 0.0)
          {
            qty = (long) (this.Volume / 100.0 * valueByQtyType / accountPrice).Value;
            break;
          }
          if (this.IsSelectSell && accountPrice > 0.0)
          {
            qty = (long) (this.Volume / 100.0 * valueByQtyType / accountPrice + 1E-06).Value;
            break;
          }
          // Aim-ratio mode compares the target value with the current holding valued at the last
          // price and converts the difference into shares.
          if (!this.IsAimRatio || this._lastPrice <= 0.0)
            break;
          StockPosiData calcPositon = this.CalcPositon;
          double holdValue = 0.0;
          if (calcPositon != null)
            holdValue = calcPositon.HoldQty * this._lastPrice;
          if (this._lastPrice > 1E-07)
          {
            // Target 10 percent of 1000000 is 100000; holding 3000 at 20 is 60000, so 40000 more
            // gives 2000 to buy. Holding 8000 gives -60000, so -3000 to sell. SellMore turns the
            // buying result into 0 and BuyLess the selling result.
            double diffValue = this.Volume.Value / 100.0 * valueByQtyType - holdValue;
            if (diffValue > 1E-07)
            {
              if (this.SellMore)
                qty = 0L;
              else
                qty = (long) (diffValue / this._lastPrice);
            }
            else if (this.BuyLess)
              qty = 0L;
            else
              qty = (long) (diffValue / this._lastPrice);
          }
          break;
        case 4:
          // Mode 4 is a percentage of the whole holding: 25 of a 2000-share holding gives 500, and
          // 0 with no position.
          StockPosiData holdPosi = this.CalcPositon;
          if (holdPosi != null)
            qty = (long) (this.Volume / 100.0 * holdPosi.HoldQty + 1E-06).Value;
          break;
        case 5:
          // Mode 5 is a percentage of ReferAvailable at the sizing price; mode 6 spends everything
          // above the entered amount, so 100000 available, volume 20000 and price 10 give 8000.
          if (accountPrice > 0.0)
            qty = (long) (this.Volume / 100.0 * calcAccount.ReferAvailable / accountPrice).Value;
          break;
        case 6:
          if (accountPrice > 0.0)
            qty = (long) ((calcAccount.ReferAvailable - this.Volume) / accountPrice).Value;
          break;
        // Mode 23 uses opening figures: BeginAmt cash when buying, and the position's BeginQty
        // when selling, after refreshing the position snapshot.
        case 23:
          if (accountPrice > 0.0)
          {
            if (this.IsSelectBuy)
            {
              qty = (long) (this.Volume / 100.0 * calcAccount.BeginAmt / accountPrice).Value;
            }
            else if (this.IsSelectSell)
            {
              this.CalcPositon = this.GetHoldData();
              if (this.CalcPositon != null)
                qty = (long) (this.Volume / 100.0 * this.CalcPositon.BeginQty).Value;
            }
          }
          break;
      }
      // Buying is capped at the whole shares ReferAvailable pays for at the sizing price: 30000 at
      // price 10 turns 5000 into 3000. The minimum-quantity check sees the capped but not yet
      // lot-rounded amount.
      if (this.IsSelectBuy)
      {
        double maxQty = 0.0;
        // The lookup result is discarded. The cap uses calcAccount.ReferAvailable.
        WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.FastFindFirst(new AccountKey(calcAccount.ProductNo, calcAccount.AssetAccoNo, calcAccount.ExchGroupNo));
        double referAvailable = calcAccount.ReferAvailable;
        if (accountPrice > 0.0)
          maxQty = (double) (long) (referAvailable / accountPrice);
        if ((double) qty > maxQty)
          qty = (long) maxQty;
        // A buy below MinQty on a code that IsSTARMarketCode flags sets NeedStop, so DoOrder
        // refuses it rather than asking.
        if (this.SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode) && qty < this.SelectedContractCode.MinQty)
        {
          this.KCBErrorMsg = "买入数量不符合科创板交易规则。";
          this.NeedStop = true;
        }
        qty = qty / (long) minUnit * (long) minUnit;
      }
      else if (this.IsSelectSell)
      {
        // Selling without a position snapshot only rounds down to whole lots.
        StockPosiData calcPositon = this.CalcPositon;
        if (calcPositon == null)
        {
          qty = qty / (long) minUnit * (long) minUnit;
          return qty;
        }
        // A request that exceeds the order-available quantity by less than one lot snaps to it:
        // 3100 against 3050 available with lot 100 becomes 3050, so the odd remainder can be sold.
        if (qty > (long) calcPositon.OrderAvailableQty && qty - (long) calcPositon.OrderAvailableQty < (long) minUnit)
          qty = (long) calcPositon.OrderAvailableQty;
        if (this.SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode))
        {
          // For codes IsSTARMarketCode flags, a holding of at least MinQty warns when the quantity
          // is below MinQty, and a smaller holding warns unless exactly all of it is sold. Both
          // only warn, and DoOrder asks for confirmation.
          if (calcPositon.HoldQty >= this.SelectedContractCode.MinQty)
          {
            if (qty < this.SelectedContractCode.MinQty)
              this.KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
            qty = qty / (long) minUnit * (long) minUnit;
          }
          else
          {
            if ((double) qty != calcPositon.HoldQty)
              this.KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
            qty = qty / (long) minUnit * (long) minUnit;
          }
        }
        else if ((double) Math.Abs(qty % (long) minUnit) != calcPositon.HoldQty % (double) minUnit)
          qty = qty / (long) minUnit * (long) minUnit;
        if (qty < 0L)
          qty = 0L;
      }
      else if (qty > 0L)
      {
        double maxQty = 0.0;
        WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.FastFindFirst(new AccountKey(calcAccount.ProductNo, calcAccount.AssetAccoNo, calcAccount.ExchGroupNo));
        double referAvailable = calcAccount.ReferAvailable;
        if (accountPrice > 0.0)
          maxQty = (double) (long) (referAvailable / accountPrice);
        if ((double) qty > maxQty)
          qty = (long) maxQty;
        if (this.SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode) && qty < this.SelectedContractCode.MinQty)
        {
          this.KCBErrorMsg = "买入数量不符合科创板交易规则。";
          this.NeedStop = true;
        }
        qty = qty / (long) minUnit * (long) minUnit;
      }
      else
      {
        // An aim-ratio sell keeps its negative sign; a missing position gives 0.
        StockPosiData calcPositon = this.CalcPositon;
        if (calcPositon == null)
          return 0;
        long absQty = Math.Abs(qty);
        // Snapping works on the magnitude: -3100 against 3050 available with lot 100 becomes
        // -3050.
        if (absQty > (long) calcPositon.OrderAvailableQty && absQty - (long) calcPositon.OrderAvailableQty < (long) minUnit)
          qty = -1L * (long) calcPositon.OrderAvailableQty;
        if (this.SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode))
        {
          if (calcPositon.HoldQty >= this.SelectedContractCode.MinQty)
          {
            if (absQty < this.SelectedContractCode.MinQty)
              this.KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
            // Integer division rounds toward zero, so -3050 with lot 100 becomes -3000.
            qty = qty / (long) minUnit * (long) minUnit;
          }
          else
          {
            if ((double) absQty != calcPositon.HoldQty)
              this.KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
            qty = qty / (long) minUnit * (long) minUnit;
          }
        }
        else
        {
          if ((double) Math.Abs(qty % (long) minUnit) == calcPositon.HoldQty % (double) minUnit)
            return qty;
          qty = qty / (long) minUnit * (long) minUnit;
        }
      }
      return qty;
    }

    public double GetNAVByQtyType(AccountInfo account, int QtyType)
    {
      // Maps a quantity mode to the base value its percentage applies to; unmapped modes return 0,
      // which makes a percentage quantity in CalcOneQtyv come out as 0.
      switch (QtyType)
      {
        case 3:
          return account.NAV;
        case 8:
          return account.BeginNAV;
        case 9:
          return account.BeginEvaluNAVAsset;
        case 10:
          return account.ProductBeginEvaluNAVAsset;
        case 11:
        case 21:
          return account.ProductNAV;
        case 15:
          return account.FirstAsset;
        case 16:
          return account.ProductFirstAsset;
        case 17:
          return account.AllAsset;
        case 19:
          return account.PdAllAsset;
        case 22:
          // Mode 22 sums the RMB market value of every position with StockType 1 in the account's
          // product whose product, asset account and exchange group statuses are all "1".
          return ((IEnumerable<StockPosiData>) WELVAVEX.Client.DataCenter.DC.PosiDC.Ins.StockPosi.FindAll((Predicate<StockPosiData>) (o =>
          {
            if (o.Code != null && o.Code.CodeInfo.StockType == 1 && (o.Account.Product.No == account.ProductNo && "1".Equals(o.Account.Product.Status) && ("1".Equals(o.Account.AssetAccount.Status) && "1".Equals(o.Account.ExchGroup.Status))))
              return true;
            return false;
          }))).Sum<StockPosiData>((Func<StockPosiData, double>) (o => o.RMBMarketValue));
        case 27:
          // Mode 27 takes the product's change value from the product asset change store.
          return WELVAVEX.Client.DataCenter.DC.ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.ProductNo);
        default:
          return 0.0;
      }
    }

    private void CheckRegistLimitContinAuction(double calcPrice, int iDir)
    {
      // Records calcPrice, then derives the band for StockType 1 with order type 2 during
      // continuous trading; iDir is 1 for buy and 2 for sell.
      this.CalcPrice = calcPrice;
      if (this.StrategyParamModel.OrdTypeInfo == null || this.StrategyParamModel.OrdTypeInfo.Qty_type != 2 || this.SelectedContractCode == null || this.SelectedContractCode.StockType != 1)
        return;
      TimeSpan timeOfDay = DateTime.Now.TimeOfDay;
      // Seconds are truncated and the bounds are exclusive, so exactly 9:30:00, 11:30:00, 13:00:00
      // or 14:57:00 counts as outside the window.
      TimeSpan nowTime = new TimeSpan(timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
      TimeSpan morningStart = new TimeSpan(9, 30, 0);
      TimeSpan morningEnd = new TimeSpan(11, 30, 0);
      TimeSpan afternoonStart = new TimeSpan(13, 0, 0);
      TimeSpan afternoonEnd = new TimeSpan(14, 57, 0);
      if (nowTime > morningStart && nowTime < morningEnd || nowTime > afternoonStart && nowTime < afternoonEnd)
      {
        // With no quote or StopFlag 4, only the call-auction pair is set, at 10 percent either
        // side of the last price, and only when IfLimitPrice holds for exchange 1 or 2 codes not
        // flagged by the STAR checks.
        if (this.RealTimeData == null || this.RealTimeData.StopFlag == 4)
        {
          if (this.IfLimitPrice() && (this.SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode) || this.SelectedContractCode.ExchangeNo == 2 && !ContractCodeCenter.IsSTARTSZGEMMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode)))
          {
            this.RegistCallLimitMaxPrice = this.RealTimeData.LastPrice * 1.1;
            this.RegistCallLimitMinPrice = this.RealTimeData.LastPrice * 0.9;
          }
        }
        else
        {
          double basePrice = 0.0;
          // For exchange 1 codes IsSTARMarketCode flags, the buy band is 2 percent above the base
          // (best ask, else best bid, else last, else previous close), widened to at least one
          // tick: base 10.00 gives 10.20, while base 0.40 gives 0.408, within a tick of 0.01, so
          // 0.41. Selling mirrors this below the best bid.
          if (this.SelectedContractCode.ExchangeNo == 1 && ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode))
          {
            if (iDir == 1)
            {
              basePrice = this.RealTimeData.SellPrice1 != 0.0 ? this.RealTimeData.SellPrice1 : (this.RealTimeData.BuyPrice1 != 0.0 ? this.RealTimeData.BuyPrice1 : (this.RealTimeData.LastPrice != 0.0 ? this.RealTimeData.LastPrice : this.RealTimeData.PrevClose));
              this.RegistLimitMaxPrice = basePrice * 1.02;
              if (Math.Abs(this.RegistLimitMaxPrice - basePrice) < (double) this.SelectedContractCode.StepPrice)
                this.RegistLimitMaxPrice = basePrice + (double) this.SelectedContractCode.StepPrice;
            }
            else if (iDir == 2)
            {
              basePrice = this.RealTimeData.BuyPrice1 != 0.0 ? this.RealTimeData.BuyPrice1 : (this.RealTimeData.SellPrice1 != 0.0 ? this.RealTimeData.SellPrice1 : (this.RealTimeData.LastPrice != 0.0 ? this.RealTimeData.LastPrice : this.RealTimeData.PrevClose));
              this.RegistLimitMinPrice = basePrice * 0.98;
              if (Math.Abs(this.RegistLimitMinPrice - basePrice) < (double) this.SelectedContractCode.StepPrice)
                this.RegistLimitMinPrice = basePrice - (double) this.SelectedContractCode.StepPrice;
            }
          }
          else if (this.SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode) || this.SelectedContractCode.ExchangeNo == 2)
          {
            if (iDir == 1)
            {
              basePrice = this.RealTimeData.SellPrice1 != 0.0 ? this.RealTimeData.SellPrice1 : (this.RealTimeData.BuyPrice1 != 0.0 ? this.RealTimeData.BuyPrice1 : (this.RealTimeData.LastPrice != 0.0 ? this.RealTimeData.LastPrice : this.RealTimeData.PrevClose));
              this.RegistLimitMaxPrice = Math.Max(basePrice * 1.02, basePrice + 10f * this.SelectedContractCode.StepPrice);
            }
            else if (iDir == 2)
            {
              basePrice = this.RealTimeData.BuyPrice1 != 0.0 ? this.RealTimeData.BuyPrice1 : (this.RealTimeData.SellPrice1 != 0.0 ? this.RealTimeData.SellPrice1 : (this.RealTimeData.LastPrice != 0.0 ? this.RealTimeData.LastPrice : this.RealTimeData.PrevClose));
              this.RegistLimitMinPrice = Math.Min(basePrice * 0.98, basePrice - 10f * this.SelectedContractCode.StepPrice);
            }
            this.RegistLimitMaxPrice = Math.Round(this.RegistLimitMaxPrice, 2, MidpointRounding.AwayFromZero);
            this.RegistLimitMinPrice = Math.Round(this.RegistLimitMinPrice, 2, MidpointRounding.AwayFromZero);
          }
        }
      }
      // A bound of 0 means unset and never flags; a sell price of 0 is also never flagged.
      if (iDir == 1 && this.RegistLimitMaxPrice != 0.0 && calcPrice > this.RegistLimitMaxPrice)
        this.IfRegistMaxPriceLimit = true;
      else if (iDir == 2 && calcPrice != 0.0 && (this.RegistLimitMinPrice != 0.0 && calcPrice < this.RegistLimitMinPrice))
        this.IfRegistMinPriceLimit = true;
    }

    private void CheckRegistLimitCallAuction()
    {
      // The call-auction pair is cleared on every call and rebuilt only for StockType 1 with order
      // type 2.
      this.RegistCallLimitMaxPrice = 0.0;
      this.RegistCallLimitMinPrice = 0.0;
      if (this.StrategyParamModel.OrdTypeInfo == null || this.StrategyParamModel.OrdTypeInfo.Qty_type != 2 || this.SelectedContractCode == null || this.SelectedContractCode.StockType != 1)
        return;
      TimeSpan timeOfDay = DateTime.Now.TimeOfDay;
      TimeSpan nowTime = new TimeSpan(timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
      TimeSpan openAuctionStart = new TimeSpan(9, 15, 0);
      TimeSpan openAuctionEnd = new TimeSpan(9, 25, 0);
      TimeSpan closeAuctionStart = new TimeSpan(14, 57, 0);
      TimeSpan closeAuctionEnd = new TimeSpan(15, 0, 0);
      if (this.IfLimitPrice())
      {
        // Opening auction window, exclusive at both ends: previous close 10 gives 5.00 to 90.00 on
        // exchange 1, and up to 90.00 with no floor on exchange 2, for codes the STAR checks do
        // not flag.
        if (nowTime > openAuctionStart && nowTime < openAuctionEnd)
        {
          if (this.SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode))
          {
            this.RegistCallLimitMaxPrice = this.RealTimeData.PrevClose * 9.0;
            this.RegistCallLimitMinPrice = this.RealTimeData.PrevClose * 0.5;
          }
          else if (this.SelectedContractCode.ExchangeNo == 2 && !ContractCodeCenter.IsSTARTSZGEMMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode))
          {
            this.RegistCallLimitMaxPrice = this.RealTimeData.PrevClose * 9.0;
            this.RegistCallLimitMinPrice = 0.0;
          }
        }
        else if (nowTime > closeAuctionStart && nowTime < closeAuctionEnd && (this.SelectedContractCode.ExchangeNo == 1 && !ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode) || this.SelectedContractCode.ExchangeNo == 2 && !ContractCodeCenter.IsSTARTSZGEMMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode)))
        {
          this.RegistCallLimitMaxPrice = this.RealTimeData.LastPrice * 1.1;
          this.RegistCallLimitMinPrice = this.RealTimeData.LastPrice * 0.9;
        }
      }
      // Both bounds are rounded to two decimals, away from zero at the midpoint.
      this.RegistCallLimitMaxPrice = Math.Round(this.RegistCallLimitMaxPrice, 2, MidpointRounding.AwayFromZero);
      this.RegistCallLimitMinPrice = Math.Round(this.RegistCallLimitMinPrice, 2, MidpointRounding.AwayFromZero);
    }

    private bool IfLimitPrice()
    {
      // True when the code has no usable limits or the operator's trading day equals
      // BeginDelistinglDate or OnPublicAgainDate. If the quote shows both limits as 0, the limits
      // are fetched synchronously from the trade channel with a 5000 timeout, and both at or below
      // 0.01 or at or above 999999.99 count as unset.
      if (this.RealTimeData != null && this.RealTimeData.UpperLimitPrice == 0.0 && this.RealTimeData.LowerLimitPrice == 0.0)
      {
        RequestpubL_1_78 requestpubL178 = new RequestpubL_1_78(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
        requestpubL178.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(requestpubL178.CommonDTO.function_code);
        requestpubL178.stock_code_no = this.SelectedContractCode.CodeNo;
        ResponsepubL_1_78 response = CommServiceHelper.Ins[Channel.tradesecu].SyncExecute<ResponsepubL_1_78>((IRequest<ResponsepubL_1_78>) requestpubL178, 5000);
        if (response.IsSuccess && response != null && response.DataList.Count > 0 && (response.DataList[0].down_limit_price <= 0.01 || response.DataList[0].down_limit_price >= 999999.99) && (response.DataList[0].up_limit_price <= 0.01 || response.DataList[0].up_limit_price >= 999999.99))
          return true;
      }
      if (this.RealTimeData != null && (this.RealTimeData.BeginDelistinglDate == OperatorManager.Instance.GetOperatorInfo().InitDate || this.RealTimeData.OnPublicAgainDate == OperatorManager.Instance.GetOperatorInfo().InitDate))
        return true;
      return false;
    }

    public void IfCanOrder()
    {
      string str = null;
      // These checks only log messages, and only when RegistArithmeticPriceMsg is set in the
      // template; the order goes ahead either way.
      if (this.RegistCallLimitMaxPrice != 0.0 && this.CalcPrice != 0.0 && this.CalcPrice > this.RegistCallLimitMaxPrice || this.RegistCallLimitMinPrice != 0.0 && this.CalcPrice != 0.0 && this.CalcPrice < this.RegistCallLimitMinPrice)
      {
        if (this._localConfig.RegistArithmeticPriceMsg)
        {
          str = string.Format("输入价格{0:N2}超过注册制规则限制范围价格[{1:N2},{2:N2}]!", this.CalcPrice, this.RegistCallLimitMinPrice, this.RegistCallLimitMaxPrice);
          MessageLogCenter.Instance.AddErrorMessage(str, 0, 50, (PlayMusicInfo) null, (List<ulong>) null, false);
        }
      }
      if (this.IfRegistMaxPriceLimit && this._localConfig.RegistArithmeticPriceMsg)
      {
        str = string.Format("输入价格{0:N2}高于注册制规则限制最高价格{1:N2}!", this.CalcPrice, this.RegistLimitMaxPrice);
        MessageLogCenter.Instance.AddErrorMessage(str, 0, 51, (PlayMusicInfo) null, (List<ulong>) null, false);
      }
      if (!this.IfRegistMinPriceLimit || !this._localConfig.RegistArithmeticPriceMsg)
        return;
      str = string.Format("输入价格{0:N2}低于注册制规则限制最低价格{1:N2}!", this.CalcPrice, this.RegistLimitMinPrice);
      MessageLogCenter.Instance.AddErrorMessage(str, 0, 52, (PlayMusicInfo) null, (List<ulong>) null, false);
    }

    public ParamNameValue QuickSellPriceType
    {
      get
      {
        return this._quicksellPriceType;
      }
      set
      {
        // A null or the same object is ignored, so the stored quick price type is never cleared
        // through this setter.
        if (this._quicksellPriceType == value || value == null)
          return;
        this.SetProperty<ParamNameValue>(ref this._quicksellPriceType, value, "QuickSellPriceType");
      }
    }

    public ParamNameValue QuickBuyPriceType
    {
      get
      {
        return this._quickbuyPriceType;
      }
      set
      {
        if (this._quickbuyPriceType == value || value == null)
          return;
        this.SetProperty<ParamNameValue>(ref this._quickbuyPriceType, value, "QuickBuyPriceType");
      }
    }

    public override void DoSetParam()
    {
      StockAlgorithmMotherOrderParamDlgViewModel paramDlgViewModel = new StockAlgorithmMotherOrderParamDlgViewModel();
      bool? dialogResult = this.ShowDialog<StockAlgorithmMotherOrderParamDlgView>(paramDlgViewModel, null);
      // Only a confirmed parameter dialog reloads the ticket from config; cancelling leaves
      // everything as it was.
      if (dialogResult != true)
        return;
      this.ReLoadViewByConfigChange();
    }

    private void ReLoadViewByConfigChange()
    {
      // Reloads base settings and the quick-quantity buttons, then copies the sub-order and cancel
      // parameters into StrategyParamModel, with "lastprice" and "±" as defaults for empty
      // settings.
      this.LoadConfig(this._configType);
      this.ChangeKJQ();
      this.StrategyParamModel.CancleInterval = ConfigCenter.Instance.GetConfigInt(this._configType, "ModifyTime", 10);
      string subOrderPriceType = ConfigCenter.Instance.GetConfigStr(this._configType, "SubOrderPriceType");
      this.StrategyParamModel.SubOrderPriceType = this.StrategyParamModel.SubOrderPriceTypes.FirstOrDefault<CommonDataItem>((Func<CommonDataItem, bool>) (o => o.ParamValue == (string.IsNullOrEmpty(subOrderPriceType) ? "lastprice" : subOrderPriceType)));
      string configStr = ConfigCenter.Instance.GetConfigStr(this._configType, "SubOrderPriceSign");
      this.StrategyParamModel.SubOrderPriceSign = string.IsNullOrEmpty(configStr) ? "±" : configStr;
      this.StrategyParamModel.SubOrderPrice = (Decimal) ConfigCenter.Instance.GetConfigDouble(this._configType, "SubOrderPrice", 0.0);
      this.StrategyParamModel.SingleMaxQty = ConfigCenter.Instance.GetConfigInt(this._configType, "SingleMaxQty", 0);
      this.StrategyParamModel.SubOrderQryMin = ConfigCenter.Instance.GetConfigInt(this._configType, "SubOrderQryMin", 0);
      this.StrategyParamModel.SubOrderQryMax = ConfigCenter.Instance.GetConfigInt(this._configType, "SubOrderQryMax", 0);
      // The buy and sell price types are also copied into the template, where UpdatePriceByConfig
      // reads them again.
      this._localConfig.BuyPriceType = ConfigCenter.Instance.GetConfigInt(this._configType, "buy_price_type", 0);
      this._localConfig.SellPriceType = ConfigCenter.Instance.GetConfigInt(this._configType, "sell_price_type", 0);
      this.StrategyParamModel.AppendOrderPriceIsEdit = !ConfigCenter.Instance.GetConfigBool(this._configType, "FailDelegation", false);
    }

    private void UpdatePriceByConfig()
    {
      // Price type 0 takes the last price, 1 leaves 0, and 2 or any other value takes
      // LimitMaxPrice when buying or LimitMinPrice when selling. Without a quote, or in aim-ratio
      // mode, Price becomes 0.
      this._localConfig.BuyPriceType = ConfigCenter.Instance.GetConfigInt(this._configType, "buy_price_type", 0);
      this._localConfig.SellPriceType = ConfigCenter.Instance.GetConfigInt(this._configType, "sell_price_type", 0);
      double price = 0.0;
      if (this.RealTimeData != null)
      {
        if (this.IsSelectBuy)
        {
          switch (this._localConfig.BuyPriceType)
          {
            case 0:
              price = this.RealTimeData.LastPrice;
              break;
            case 1:
              price = 0.0;
              break;
            case 2:
              price = this.RealTimeData.LimitMaxPrice;
              break;
            default:
              price = this.RealTimeData.LimitMaxPrice;
              break;
          }
        }
        else if (this.IsSelectSell)
        {
          switch (this._localConfig.SellPriceType)
          {
            case 0:
              price = this.RealTimeData.LastPrice;
              break;
            case 1:
              price = 0.0;
              break;
            case 2:
              price = this.RealTimeData.LimitMinPrice;
              break;
            default:
              price = this.RealTimeData.LimitMinPrice;
              break;
          }
        }
      }
      this.Price = new double?(price);
    }

    protected override void ChangeKJQ()
    {
      // Buttons 1 to 5 serve buying, or every direction when separate sets are off; 6 to 10 serve
      // selling and 11 to 15 aim ratio.
      if (this.isdiffdir)
      {
        base.ChangeKJQ();
        if (this.IsSelectBuy)
        {
          this.KJQty1 = Math.Round(this._localConfig.ShortCutValue1, this._quickQtyDec);
          this.KJQty2 = Math.Round(this._localConfig.ShortCutValue2, this._quickQtyDec);
          this.KJQty3 = Math.Round(this._localConfig.ShortCutValue3, this._quickQtyDec);
          this.KJQty4 = Math.Round(this._localConfig.ShortCutValue4, this._quickQtyDec);
          this.KJQty5 = Math.Round(this._localConfig.ShortCutValue5, this._quickQtyDec);
        }
        else if (this.IsSelectSell)
        {
          this.KJQty1 = Math.Round(this._localConfig.ShortCutValue6, this._quickQtyDec);
          this.KJQty2 = Math.Round(this._localConfig.ShortCutValue7, this._quickQtyDec);
          this.KJQty3 = Math.Round(this._localConfig.ShortCutValue8, this._quickQtyDec);
          this.KJQty4 = Math.Round(this._localConfig.ShortCutValue9, this._quickQtyDec);
          this.KJQty5 = Math.Round(this._localConfig.ShortCutValue10, this._quickQtyDec);
        }
        else if (this.IsAimRatio)
        {
          this.KJQty1 = Math.Round(this._localConfig.ShortCutValue11, this._quickQtyDec);
          this.KJQty2 = Math.Round(this._localConfig.ShortCutValue12, this._quickQtyDec);
          this.KJQty3 = Math.Round(this._localConfig.ShortCutValue13, this._quickQtyDec);
          this.KJQty4 = Math.Round(this._localConfig.ShortCutValue14, this._quickQtyDec);
          this.KJQty5 = Math.Round(this._localConfig.ShortCutValue15, this._quickQtyDec);
        }
      }
      else
      {
        this.KJQty1 = Math.Round(this._localConfig.ShortCutValue1, this._quickQtyDec);
        this.KJQty2 = Math.Round(this._localConfig.ShortCutValue2, this._quickQtyDec);
        this.KJQty3 = Math.Round(this._localConfig.ShortCutValue3, this._quickQtyDec);
        this.KJQty4 = Math.Round(this._localConfig.ShortCutValue4, this._quickQtyDec);
        this.KJQty5 = Math.Round(this._localConfig.ShortCutValue5, this._quickQtyDec);
      }
      // The quick-quantity flags are taken from the template after the values are set, and every
      // button is unchecked.
      this.iskjq = this._localConfig.IsKJQ;
      this.isdiffdir = this._localConfig.IsDiffDir;
      this.IsSelectKJQ1 = this.IsSelectKJQ2 = this.IsSelectKJQ3 = this.IsSelectKJQ4 = this.IsSelectKJQ5 = false;
      // ShortCutType true shows the plain value and false adds a percent sign, so 50 becomes
      // "50%".
      this.KJQty1_Content = Math.Round(this.KJQty1, this._quickQtyDec) + (this._localConfig.ShortCutType1 ? "" : "%");
      this.KJQty2_Content = Math.Round(this.KJQty2, this._quickQtyDec) + (this._localConfig.ShortCutType2 ? "" : "%");
      this.KJQty3_Content = Math.Round(this.KJQty3, this._quickQtyDec) + (this._localConfig.ShortCutType3 ? "" : "%");
      this.KJQty4_Content = Math.Round(this.KJQty4, this._quickQtyDec) + (this._localConfig.ShortCutType4 ? "" : "%");
      this.KJQty5_Content = Math.Round(this.KJQty5, this._quickQtyDec) + (this._localConfig.ShortCutType5 ? "" : "%");
    }

    public AccountInfo GetAccountData()
    {
      // Builds a new AccountInfo from the store on every call, or returns null with no selected
      // account or no stored record.
      if (this.AccountInfo != null)
      {
        AccountData accountData = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.FastFindFirst(new AccountKey(this.AccountInfo.Product_No, this.AccountInfo.AssetAccoNo, this.AccountInfo.Exch_group_No));
        if (accountData != null)
          return new AccountInfo(accountData);
      }
      return (AccountInfo) null;
    }

    public StockPosiData GetHoldData()
    {
      // Looks the position up by product, asset account, exchange group and code number; null with
      // no code or account.
      if (this.SelectedContractCode != null && this.AccountInfo != null)
        return WELVAVEX.Client.DataCenter.DC.PosiDC.Ins.StockPosi.FastFindFirst(this.AccountInfo.Product_No, this.AccountInfo.AssetAccoNo, this.AccountInfo.Exch_group_No, this.SelectedContractCode.CodeNo);
      return (StockPosiData) null;
    }

    private void CalaOrderVoume()
    {
      // With no price type chosen the displayed figures are left untouched.
      if (this.PriceTypeInfo == null)
        return;
      if (this.NeedPrice())
      {
        if (this.AccountInfo != null)
        {
          double? price = this.Price;
          // Both figures are zeroed first so a failure part way leaves 0 rather than stale
          // numbers.
          if (price.GetValueOrDefault() > 1E-07 & price.HasValue && this.QtyTypeInfo != null && this.SelectedContractCode != null)
          {
            this.OrderVoumeValue = new double?(0.0);
            this.OrderAmtValue = new double?(0.0);
            this.OrderVoumeUnit = "";
            double qty = (double) this.CalcOneQtyv();
            this.OrderVoumeValue = new double?(Math.Abs(qty));
            // The amount is price times absolute quantity: 3000 shares at 10.5 give 31500.
            this.OrderAmtValue = this.Price * this.OrderVoumeValue;
            this.OrderVoumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";
            if (this.SelectedContractCode != null)
              return;
            this.OrderVoumeValue = new double?(0.0);
            this.OrderAmtValue = new double?(0.0);
            return;
          }
        }
        // A missing account, a zero price, no quantity mode or no code shows 0 for both figures.
        this.OrderVoumeValue = new double?(0.0);
        this.OrderAmtValue = new double?(0.0);
      }
      else if (this.AccountInfo != null && this.RealTimeData != null && (this.QtyTypeInfo != null && this.SelectedContractCode != null))
      {
        this.OrderVoumeValue = new double?(0.0);
        this.OrderAmtValue = new double?(0.0);
        this.OrderVoumeUnit = "";
        long qty = this.CalcOneQtyv();
        this.OrderVoumeValue = new double?((double) Math.Abs(qty));
        // Without an entered price the amount is the upper limit price times the quantity
        // CalcOneQtyv returned.
        this.OrderAmtValue = new double?(this.RealTimeData.UpperLimitPrice * (double) qty);
        this.OrderVoumeUnit = this.SelectedContractCode != null ? this.SelectedContractCode.StockUnit : "股";
        if (this.SelectedContractCode != null)
          return;
        this.OrderVoumeValue = new double?(0.0);
        this.OrderAmtValue = new double?(0.0);
      }
      else
      {
        this.OrderVoumeValue = new double?(0.0);
        this.OrderAmtValue = new double?(0.0);
      }
    }

    private bool CheckData()
    {
      // Blocking problems alert and return false. Warnings only collect in ErrorMsg, shown in the
      // confirmation and ended with a note that the order may not succeed.
      this.ErrorMsg = "";
      if (this.AccountInfo == null)
      {
        this.Alert("请选择一个账户");
        return false;
      }
      if (this.SelectedContractCode == null)
      {
        this.Alert("请输入证券代码！");
        return false;
      }
      double? price = this.Price;
      if (price.GetValueOrDefault() < 1E-06 & price.HasValue && this.NeedPrice())
      {
        this.Alert("请输入" + this.PriceText + "！");
        return false;
      }
      double? volume = this.Volume;
      if (volume.GetValueOrDefault() <= 1E-06 & volume.HasValue && !this.IsAimRatio)
      {
        this.Alert("请输入数量参数！");
        return false;
      }
      if (this.QtyTypeInfo == null || this.QtyTypeInfos == null || this.QtyTypeInfos.Count == 0)
      {
        this.Alert("未设置数量策略，无法下达订单");
        return false;
      }
      // The price is checked against the daily limits only for StockType outside 21 to 49, and
      // only for limits above 0.
      if (this.RealTimeData != null && this.NeedPrice() && ((this.SelectedContractCode.StockType < 21 || this.SelectedContractCode.StockType > 49) && (this.Price < this.RealTimeData.LowerLimitPrice && this.RealTimeData.LowerLimitPrice > 0.0 || this.Price > this.RealTimeData.UpperLimitPrice && this.RealTimeData.UpperLimitPrice > 0.0)))
        this.ErrorMsg = this.ErrorMsg + (this.PriceText + "超过涨跌停限制") + ",";
      // Calling CalcOneQtyv here also refreshes KCBErrorMsg and NeedStop for the order that
      // follows.
      long qty = this.CalcOneQtyv();
      bool isOverEnable = false;
      if (Math.Abs(qty) > this.EnableVolumeValue && Math.Abs(qty) > 0L)
      {
        isOverEnable = true;
        if (qty > 0L && this.IsSelectBuy)
          this.ErrorMsg += "订单可用资金不足,";
        else
          this.ErrorMsg = this.ErrorMsg + "订单数量超过" + this.EnableVolumeName + ",";
      }
      // For buys and aim-ratio buys, the fee from GetOrderFee is compared with available cash; the
      // warning is not added again when the quantity check already reported insufficient funds.
      if (qty > 0L && this.IsAimRatio || this.IsSelectBuy)
      {
        if (ConfigCenter.GetOrderFee(this.AccountInfo.AssetAccoNo, this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode, 1, (double) qty, this.Price.Value, 0) > this.CalcAccount.Available && !isOverEnable)
          this.ErrorMsg += "订单可用资金不足,";
      }
      // A zero quantity is blocking, with a message that depends on the direction.
      if (Math.Abs((double) qty) <= 1E-06)
      {
        string msg = "数量不足";
        string str = !this.IsSelectSell ? (!this.IsSelectBuy ? "订单数量为0" : "订单买入" + msg) : "订单卖出" + msg;
        this.Alert(str);
        return false;
      }
      if (this.AccountInfo == null)
      {
        this.Alert("账户不存在，请先添加！");
        return false;
      }
      if (!this.ErrorMsg.Equals(""))
        this.ErrorMsg += "委托可能不会成功!";
      return true;
    }

    public override void DoRiskCalc()
    {
      // Failed checks only re-enable the order button; nothing is sent.
      if (!this.CheckData())
      {
        this.IsOrderEnable = true;
      }
      else
      {
        bool isBuy = this.IsSelectBuy;
        long qty = this.CalcOneQtyv();
        // Direction and quantity are derived the same way as in DoOrder, so the trial covers the
        // order that would be sent.
        if (this.IsAimRatio)
        {
          isBuy = qty > 0L;
          qty = Math.Abs(qty);
        }
        RequestrksecuL_4_7 requestrksecuL47 = new RequestrksecuL_4_7(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
        requestrksecuL47.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(requestrksecuL47.CommonDTO.function_code);
        requestrksecuL47.co_no = requestrksecuL47.CommonDTO.opor_co_no;
        requestrksecuL47.pd_no = this.AccountInfo.Product_No;
        requestrksecuL47.exch_group_no = this.AccountInfo.Exch_group_No;
        requestrksecuL47.asset_acco_no = this.AccountInfo.AssetAccoNo;
        requestrksecuL47.exch_no = this.SelectedContractCode.ExchangeNo;
        requestrksecuL47.stock_code = this.SelectedContractCode.StockCode;
        requestrksecuL47.order_dir = isBuy ? 1 : 2;
        requestrksecuL47.order_qty = (double) qty;
        // The trial is priced at the entered price, or at the upper limit price for market price
        // types.
        if (this.NeedPrice())
          requestrksecuL47.order_price = this.Price.Value;
        else if (this.RealTimeData != null)
          requestrksecuL47.order_price = this.RealTimeData.UpperLimitPrice;
        requestrksecuL47.trig_stage_type = 4;
        CommServiceHelper.Ins[Channel.tradesecu].AsyncExecute<ResponserksecuL_4_7>((IRequest<ResponserksecuL_4_7>) requestrksecuL47, (Action<BaseResponse>) (result => this.Instance_OnRiskReceviedCallBack(result)), 10000);
      }
    }

    private void Instance_OnRiskReceviedCallBack(BaseResponse response)
    {
      WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, (Action) (() =>
      {
        if (response.IsSuccess)
        {
          ResponserksecuL_4_7 responserksecuL47 = response as ResponserksecuL_4_7;
          int count = responserksecuL47.DataList.Count<FuncrksecuL_4_7Model>();
          string strMsgInfo = "";
          // No rows back from the trial means nothing fired, so the order goes to the confirmation
          // that reports the trial as passed.
          if (count <= 0)
          {
            this.IsOrderEnable = true;
            this.DoOrder(false, true, true);
          }
          else if (responserksecuL47.DataList.Count<FuncrksecuL_4_7Model>((Func<FuncrksecuL_4_7Model, bool>) (p =>
          {
            if (p.risk_rule_action == "0")
              return p.compli_trig_id == 0UL;
            return false;
          })) == responserksecuL47.DataList.Count<FuncrksecuL_4_7Model>((Func<FuncrksecuL_4_7Model, bool>) (o => o.compli_trig_id == 0UL)))
          {
            this.IsOrderEnable = true;
            this.DoOrder(false, true, true);
          }
          else
          {
            foreach (FuncrksecuL_4_7Model secuL47Model in responserksecuL47.DataList.Where<FuncrksecuL_4_7Model>((Func<FuncrksecuL_4_7Model, bool>) (p =>
            {
              if (p.risk_rule_action != "0")
                return p.compli_trig_id == 0UL;
              return false;
            })))
            {
              string riskRuleAction = secuL47Model.risk_rule_action;
              string remarkInfo = secuL47Model.remark_info;
              string nameByFieldValue = DataDictionaryCenter.Instance.GetNameByFieldValue("risk_rule_action", riskRuleAction);
              // Rows with an empty remark are left out; a single-space remark is shown as 无.
              if (remarkInfo != "")
              {
                if (remarkInfo == " ")
                  remarkInfo = "无";
                if (nameByFieldValue == "0")
                  nameByFieldValue = "无触发任何风险类型";
                string hintText = string.Format("合规触发类型：{0}\n合规触发信息：{1}\n风险合规序号：{2}\n\n", nameByFieldValue, remarkInfo, secuL47Model.client_risk_rule_id);
                strMsgInfo += hintText;
              }
            }
            int configInt = ConfigCenter.Instance.GetConfigInt(this._configType, "focus_type", 1);
            CreateMessageBoxEventArg.DefaultButtonFocus buttonFocus = configInt == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Yes : CreateMessageBoxEventArg.DefaultButtonFocus.No;
            bool? isConfirm = new bool?(false);
            // Invoke waits for the dialog to close, so isConfirm is set before it is read on the
            // work dispatcher.
            this.Dispatcher.Invoke((Action) (() =>
            {
              StackPanel stackPanel = this.CreateStackPanel("", strMsgInfo);
              isConfirm = this.ConfirmObject(stackPanel, "风险试算完毕,是否立即下单", buttonFocus, true);
            }), "Instance_OnRiskReceviedCallBack", 2206);
            if (isConfirm != true)
            {
              this.IsOrderEnable = true;
            }
            else
            {
              this.IsOrderEnable = true;
              // isRisk true makes DoOrder confirm with the risk-result dialog rather than
              // OrderConfirm.
              this.DoOrder(false, true, false);
            }
          }
        }
        else
        {
          this.IsOrderEnable = true;
          MessageLogCenter.Instance.AddErrorMessage(response.ErrorInfo, 0, 0, (PlayMusicInfo) null, (List<ulong>) null, false);
        }
      }));
    }

    public override void DoOK()
    {
      // With befor_order_dorisk set the risk trial runs first and its callback calls DoOrder;
      // otherwise the data is checked and DoOrder uses the OrderConfirm path.
      if (ConfigCenter.Instance.GetConfigBool(ConfigType.IntelligenceStrategy, "befor_order_dorisk", false))
      {
        this.DoRiskCalc();
      }
      else
      {
        if (!this.CheckData())
          return;
        this.DoOrder(false, false, true);
      }
    }

    public void DoOrder(bool isComm = false, bool isRisk = true, bool isNeedConfirm = true)
    {
      // Builds and sends one strategy request. Steps, in order: quantity and warnings, direction,
      // lot-rule check, batch numbers, executing broker, price and validity, the parameter string
      // with its checks, confirmation, optional cancelling of competing strategies, then the send.
      // A failed step alerts and returns without sending.
      bool isBuy = this.IsSelectBuy;
      // The continuous-trading band and its flags are reset before the quantity and messages are
      // recomputed.
      this.IfRegistMaxPriceLimit = false;
      this.IfRegistMinPriceLimit = false;
      this.RegistLimitMaxPrice = 0.0;
      this.RegistLimitMinPrice = 0.0;
      ConfigCenter.Instance.ReflashConfig(ConfigType.OrderShortCutSetting);
      long qty = this.CalcOneQtyv();
      if (this.IsShowRegistTips)
      {
        this.IsShowRegistTips = false;
        this.IfCanOrder();
      }
      // In aim-ratio mode the sign of the quantity becomes the direction and the magnitude the
      // quantity.
      if (this.IsAimRatio)
      {
        isBuy = qty > 0L;
        qty = Math.Abs(qty);
      }
      // NeedStop means the buy breaks the minimum-quantity rule and is refused; a sell warning
      // only needs confirmation, and closing the box without an answer continues.
      if (!string.IsNullOrWhiteSpace(this.KCBErrorMsg))
      {
        if (this.NeedStop)
        {
          this.Alert(this.KCBErrorMsg);
          return;
        }
        bool? isKCBConfirm = this.Confirm(this.KCBErrorMsg, "下单确认", CreateMessageBoxEventArg.DefaultButtonFocus.Yes);
        if (isKCBConfirm == false)
          return;
      }
      Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
      int strategyBatchNo = operatorInfo.GetMaxStrategyBatchNo();
      // A batch number of 0 means none could be obtained, and nothing is sent.
      if (strategyBatchNo == 0)
      {
        this.Alert("策略批号失败");
      }
      else
      {
        int orderBatchNo = operatorInfo.GetOrderBatchNo();
        if (orderBatchNo == 0)
        {
          this.Alert("获取订单批号失败");
        }
        else
        {
          RequesttdsecuL_11_11 requesttdsecuL11_11 = new RequesttdsecuL_11_11(operatorInfo.CommonDTO);
          requesttdsecuL11_11.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(requesttdsecuL11_11.CommonDTO.function_code);
          requesttdsecuL11_11.comm_opor = operatorInfo.CommonDTO.opor_no;
          requesttdsecuL11_11.co_no = operatorInfo.CommonDTO.opor_co_no;
          requesttdsecuL11_11.pd_code = this.AccountInfo.Product_No.ToString();
          requesttdsecuL11_11.exch_group_no = this.AccountInfo.Exch_group_No;
          requesttdsecuL11_11.asset_acco_no = this.AccountInfo.AssetAccoNo;
          // Visibility.Visible is 0, so the selected combo's code is sent only while the combo
          // selector is visible; otherwise a single space is sent.
          requesttdsecuL11_11.combo_code = (int) this.IsComboVisiable == 0 ? this.SelectComboInfo.ComboCode : " ";
          if (this.SelectedContractCode != null)
          {
            requesttdsecuL11_11.stock_code = this.SelectedContractCode.StockCode;
            requesttdsecuL11_11.exch_no = this.SelectedContractCode.ExchangeNo;
          }
          else
          {
            this.Alert("无法获取证券信息!");
            return;
          }
          requesttdsecuL11_11.strategy_batch_no = strategyBatchNo;
          requesttdsecuL11_11.target_strategy_type = this.StrategyParamModel.AlgorithmPolicy;
          // With no executing broker a single space and kind 1 are sent.
          if (this.StrategyParamModel.StrategyExecBroker == null)
          {
            requesttdsecuL11_11.strategy_exec_broker = " ";
            requesttdsecuL11_11.strategy_exec_kind = 1;
          }
          else
          {
            requesttdsecuL11_11.strategy_exec_broker = this.StrategyParamModel.StrategyExecBroker.strategy_exec_broker;
            requesttdsecuL11_11.strategy_exec_kind = this.StrategyParamModel.StrategyExecBroker.strategy_exec_kind;
            // With option strategies on, the broker must be authorized for this product and asset
            // account, or for the company. Without either, the fallback broker is used, or without
            // one no strategy is created; an authorized broker forces the strategy type to VWAP.
            if (this.StrategyParamModel.IsOpenOptionStrategy)
            {
              FuncpubL_3_309Model pubL3309Model = this.StrategyParamModel.OrganStrategyAuthInfo.FirstOrDefault<FuncpubL_3_309Model>((Func<FuncpubL_3_309Model, bool>) (p =>
              {
                if (p.pd_no == this.AccountInfo.Product_No && p.asset_acco_no == this.AccountInfo.AssetAccoNo)
                  return p.strategy_exec_broker == this.StrategyParamModel.StrategyExecBroker.strategy_exec_broker;
                return false;
              }));
              FuncpubL_3_309Model data = this.StrategyParamModel.OrganStrategyAuthInfo.FirstOrDefault<FuncpubL_3_309Model>((Func<FuncpubL_3_309Model, bool>) (p =>
              {
                if (p.co_no == this.AccountInfo.CoNo)
                  return p.strategy_exec_broker == this.StrategyParamModel.StrategyExecBroker.strategy_exec_broker;
                return false;
              }));
              if (pubL3309Model == null && data == null)
              {
                if (this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker != "")
                {
                  requesttdsecuL11_11.strategy_exec_broker = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker;
                  requesttdsecuL11_11.strategy_exec_kind = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_kind;
                }
                else
                {
                  this.Alert("该账户没有络町智能算法权限,且没有备选算法，因此不生成策略");
                  return;
                }
              }
              else
                requesttdsecuL11_11.target_strategy_type = "VWAP";
            }
            // allow_types lists maps from exchange number to a ';'-separated list of stock types,
            // and the first map with the exchange decides; "1;2" allows stock types 1 and 2. A
            // missing stock type, an empty list or no map switches to the fallback broker, or
            // stops without one.
            if (this.StrategyParamModel.StrategyExecBroker.allow_types != null && this.StrategyParamModel.StrategyExecBroker.allow_types.Count<Dictionary<int, string>>() != 0)
            {
              string type = "";
              Dictionary<int, string> dict = this.StrategyParamModel.StrategyExecBroker.allow_types.FirstOrDefault<Dictionary<int, string>>((Func<Dictionary<int, string>, bool>) (p => p.TryGetValue(this.SelectedContractCode.ExchangeNo, out type)));
              if (dict != null)
              {
                if (!string.IsNullOrEmpty(type))
                {
                  if (!((IEnumerable<string>) type.Split(';')).Contains<string>(this.SelectedContractCode.StockType.ToString()))
                  {
                    if (this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker != "")
                    {
                      requesttdsecuL11_11.strategy_exec_broker = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker;
                      requesttdsecuL11_11.strategy_exec_kind = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_kind;
                      requesttdsecuL11_11.target_strategy_type = this.StrategyParamModel.AlgorithmPolicy;
                    }
                    else
                    {
                      this.Alert(this.StrategyParamModel.StrategyExecBroker.strategy_name + "算法不支持的证券类型" + (object) this.SelectedContractCode.StockType + "该账户没有选择备选算法，因此不生成策略");
                      return;
                    }
                  }
                }
                else
                {
                  LogHelper.Logger.Warn(this.StrategyParamModel.StrategyExecBroker.strategy_name + "算法不支持的市场" + (object) this.SelectedContractCode.ExchangeNo);
                  if (this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker != "")
                  {
                    requesttdsecuL11_11.strategy_exec_broker = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker;
                    requesttdsecuL11_11.strategy_exec_kind = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_kind;
                    requesttdsecuL11_11.target_strategy_type = this.StrategyParamModel.AlgorithmPolicy;
                  }
                  else
                  {
                    this.Alert(this.StrategyParamModel.StrategyExecBroker.strategy_name + "算法不支持的市场" + (object) this.SelectedContractCode.ExchangeNo + "该账户没有选择备选算法，因此不生成策略");
                    return;
                  }
                }
              }
              else
              {
                LogHelper.Logger.Warn(this.StrategyParamModel.StrategyExecBroker.strategy_name + "算法没有配置相关市场！");
                if (this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker != "")
                {
                  requesttdsecuL11_11.strategy_exec_broker = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_broker;
                  requesttdsecuL11_11.strategy_exec_kind = this.StrategyParamModel.StrategyExecOptionBroker.strategy_exec_kind;
                  requesttdsecuL11_11.target_strategy_type = this.StrategyParamModel.AlgorithmPolicy;
                }
                else
                {
                  this.Alert(this.StrategyParamModel.StrategyExecBroker.strategy_name + "算法没有配置相关市场！该账户没有选择备选算法，因此不生成策略");
                  return;
                }
              }
            }
          }
          requesttdsecuL11_11.strategy_exec_comm_str = " ";
          if (isBuy)
            requesttdsecuL11_11.strategy_dir = 1;
          else
            requesttdsecuL11_11.strategy_dir = 2;
          requesttdsecuL11_11.strategy_qty = (double) qty;
          requesttdsecuL11_11.cash_strategy_qty = 0.0;
          // Price types 2 and 10 send the entered price, rounded to the code's precision and
          // written back to Price; other types send 0.
          if (this.StrategyParamModel.StrategyExecBroker != null && this.StrategyParamModel.StrategyExecBroker.strategy_exec_broker == "citic" && this.StrategyParamModel.OrdTypeInfo.Qty_type == 2 || this.StrategyParamModel.OrdTypeInfo != null && (this.StrategyParamModel.OrdTypeInfo.Qty_type == 2 || this.StrategyParamModel.OrdTypeInfo.Qty_type == 10))
          {
            double? price = this.Price;
            this.Price = price.HasValue ? new double?(Math.Round(price.Value, this.SelectedContractCode.Precision)) : new double?();
            requesttdsecuL11_11.strategy_price = this.Price.Value;
          }
          else
            requesttdsecuL11_11.strategy_price = 0.0;
          // One specific executing broker code forces price type 14; any other broker, or none,
          // sends the order type's number.
          requesttdsecuL11_11.price_type = this.StrategyParamModel.StrategyExecBroker?.strategy_exec_broker != "ldpassive01" ? this.StrategyParamModel.OrdTypeInfo.Qty_type : 14;
          // The strategy amount is quantity times strategy price, so it is 0 for unpriced types.
          requesttdsecuL11_11.strategy_amt = (double) qty * requesttdsecuL11_11.strategy_price;
          // InitDate is an eight-digit year-month-day integer: dividing by 10000 gives the year,
          // /100 % 100 the month and % 100 the day.
          DateTime dateTime = new DateTime(OperatorManager.Instance.GetOperatorInfo().InitDate / 10000, OperatorManager.Instance.GetOperatorInfo().InitDate / 100 % 100, OperatorManager.Instance.GetOperatorInfo().InitDate % 100);
          TimeSpan timeSpan = this.StrategyParamModel.EndDate - dateTime;
          int validDays = 0;
          if (timeSpan.Days > 0)
            validDays = timeSpan.Days;
          // Validity is the whole days from the trading day to EndDate, at least 0, and is sent
          // only when StrategyEffectDate is set.
          requesttdsecuL11_11.strategy_valid_type = !this.StrategyParamModel.StrategyEffectDate ? 0 : validDays;
          requesttdsecuL11_11.strategy_rule_way = "A";
          requesttdsecuL11_11.remark_info = " ";
          requesttdsecuL11_11.margin_trade_type = 0;
          StringBuilder stringBuilder = new StringBuilder();
          // Parameters are appended as "Key;Value^" and the trailing ^ is trimmed at the end:
          // Style 1 and ParticipationRate 20 give "Style;1^ParticipationRate;20".
          string format = "{0};{1}^";
          double plandurationTime = 0.0;
          // Start-and-end mode: both times must fall within 9:30 to 11:30 or 13:00 to 15:00, the
          // session closing at 14:57 on exchange 2.
          if (this.StrategyParamModel.IsShowBANDE)
          {
            int initDate = operatorInfo.InitDate;
            string initDateText = initDate.ToString().PadLeft(8, '0');
            int year;
            int month;
            int day;
            if (initDateText.Length != 8)
            {
              DateTime now = DateTime.Now;
              year = now.Year;
              now = DateTime.Now;
              month = now.Month;
              now = DateTime.Now;
              day = now.Day;
            }
            else
            {
              year = int.Parse(initDateText.Substring(0, 4));
              month = int.Parse(initDateText.Substring(4, 2));
              day = int.Parse(initDateText.Substring(6, 2));
            }
            TimeSpan t1 = new TimeSpan(9, 30, 0);
            TimeSpan t2 = new TimeSpan(11, 30, 0);
            TimeSpan t3 = new TimeSpan(13, 0, 0);
            TimeSpan t4 = new TimeSpan(15, 0, 0);
            if (this.SelectedContractCode.ExchangeNo == 2)
              t4 = new TimeSpan(14, 57, 0);
            DateTime nowDateTime = DateTime.Now;
            TimeSpan timeOfDay = nowDateTime.TimeOfDay;
            int hours = timeOfDay.Hours;
            nowDateTime = DateTime.Now;
            timeOfDay = nowDateTime.TimeOfDay;
            int minutes = timeOfDay.Minutes;
            nowDateTime = DateTime.Now;
            timeOfDay = nowDateTime.TimeOfDay;
            int seconds = timeOfDay.Seconds;
            TimeSpan nowTime = new TimeSpan(hours, minutes, seconds);
            bool isStartValid = true;
            bool isEndValid = true;
            if (this.StrategyParamModel.StartTimeSpan < t1 || this.StrategyParamModel.StartTimeSpan > t4 || this.StrategyParamModel.StartTimeSpan > t2 && this.StrategyParamModel.StartTimeSpan < t3)
              isStartValid = false;
            if (this.StrategyParamModel.EndTimeSpan < t1 || this.StrategyParamModel.EndTimeSpan > t4 || this.StrategyParamModel.EndTimeSpan > t2 && this.StrategyParamModel.EndTimeSpan < t3)
              isEndValid = false;
            if (!isStartValid && !isEndValid)
            {
              this.Dispatcher.Invoke((Action) (() => this.AlertError("开始时间和结束时间均未在交易时段!", 13.0)), "DoOrder", 2527);
              return;
            }
            if (!isEndValid)
            {
              this.Dispatcher.Invoke((Action) (() => this.AlertError("结束时间未在交易时段!", 13.0)), "DoOrder", 2535);
              return;
            }
            if (!isStartValid)
            {
              this.Dispatcher.Invoke((Action) (() => this.AlertError("起始时间未在交易时段!", 13.0)), "DoOrder", 2543);
              return;
            }
            // StartTime is sent only when the start is still ahead. Times are built on the trading
            // day and shifted back 8 hours before formatting as yyyyMMdd-HH:mm:ss.
            if (this.StrategyParamModel.StartTimeSpan > nowTime)
            {
              DateTime startDateTime = new DateTime(year, month, day, this.StrategyParamModel.StartTimeSpan.Hours, this.StrategyParamModel.StartTimeSpan.Minutes, this.StrategyParamModel.StartTimeSpan.Seconds);
              DateTime startUtc = startDateTime.Subtract(new TimeSpan(8, 0, 0));
              string startTimeText = startUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
              stringBuilder.AppendFormat(format, "StartTime", startTimeText);
            }
            if (this.StrategyParamModel.EndTimeSpan < nowTime)
            {
              this.Dispatcher.Invoke((Action) (() => this.AlertError("结束时间必须大于当前时间!(注意检查系统时间是否正确)", 13.0)), "DoOrder", 2558);
              return;
            }
            // An end after the session close is clamped to it; the planned duration uses the
            // unclamped times and feeds the slice check further down.
            TimeSpan endTimeSpan = this.StrategyParamModel.EndTimeSpan;
            if (this.StrategyParamModel.EndTimeSpan > t4)
              endTimeSpan = t4;
            DateTime endDateTime = new DateTime(year, month, day, endTimeSpan.Hours, endTimeSpan.Minutes, endTimeSpan.Seconds);
            DateTime endUtc = endDateTime.Subtract(new TimeSpan(8, 0, 0));
            string endTimeText = endUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
            stringBuilder.AppendFormat(format, "EndTime", endTimeText);
            TimeSpan planDuration = this.StrategyParamModel.EndTimeSpan - this.StrategyParamModel.StartTimeSpan;
            plandurationTime = planDuration.TotalSeconds;
          }
          else if (this.StrategyParamModel.IsShowTimes)
          {
            // Duration mode: the minutes text, with its 分钟 suffix removed, must be an integer;
            // GetStrategySAET derives start and end on this exchange or returns the error text.
            int result = 0;
            if (this.StrategyParamModel.MinuteText == null || !int.TryParse(this.StrategyParamModel.MinuteText.Replace("分钟", "").Trim(), out result))
            {
              this.Dispatcher.Invoke((Action) (() => this.AlertError("方案时间格式不正确!", 13.0)), "DoOrder", 2583);
              return;
            }
            DateTime startTime = DateTime.Now;
            DateTime endTime = startTime;
            string errorMsg = "";
            if (!CalculateHelper.GetStrategySAET((double) result, ref startTime, ref endTime, ref errorMsg, this.SelectedContractCode.ExchangeNo))
            {
              this.Dispatcher.Invoke((Action) (() => this.AlertError(errorMsg, 13.0)), "DoOrder", 2598);
              return;
            }
            DateTime startUtc = startTime.Subtract(new TimeSpan(8, 0, 0));
            string startTimeText = startUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
            stringBuilder.AppendFormat(format, "StartTime", startTimeText);
            DateTime endUtc = endTime.Subtract(new TimeSpan(8, 0, 0));
            string endTimeText = endUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
            stringBuilder.AppendFormat(format, "EndTime", endTimeText);
            stringBuilder.AppendFormat(format, "ExecutionPeriod", result);
            plandurationTime = (double) (result * 60);
          }
          stringBuilder.AppendFormat(format, "Style", this.StrategyParamModel.TradingStyleInfo.Qty_type);
          double participationRate = this.StrategyParamModel.ParticipationRate;
          // Product participation cap from config, where 0 means none. When the input exceeds it,
          // fair_trade 1 or 2 lets the user accept the cap; any other value only warns and stops.
          double productRateLimit = ConfigCenter.Instance.GetConfigDouble(ConfigType.OrderShortCutSetting, "min_participation_rate", 0.0);
          if (productRateLimit != 0.0 && this.StrategyParamModel.ParticipationRate > productRateLimit)
          {
            string msg = "当前单产品市场占比上限为：" + (object) productRateLimit + "%，与输入值：" + (object) this.StrategyParamModel.ParticipationRate + "%不符，请确认是否按照单产品市场占比上限：" + (object) productRateLimit + "%下发，确认后按照单产品市场占比上限，取消则回交易端界面重新输入参数";
            int configInt = ConfigCenter.Instance.GetConfigInt(ConfigType.OrderShortCutSetting, "fair_trade", 1);
            if (configInt != 1 && configInt != 2)
            {
              msg = "当前单产品市场占比上限为：" + (object) productRateLimit + "%，与输入值：" + (object) this.StrategyParamModel.ParticipationRate + "%不符，请重新输入参数";
              this.AlertWarning(msg, "市场占比确认", 13.0);
              return;
            }
            bool? isRateConfirm = this.Confirm(msg, "市场占比确认", CreateMessageBoxEventArg.DefaultButtonFocus.Yes);
            if (isRateConfirm != true)
              return;
            participationRate = productRateLimit;
          }
          this.StrategyParamModel.GetCiticStrategyParam(stringBuilder);
          // The per-security cap minus the rate in-flight strategies already use on this code: cap
          // 30 with 12 in use allows 18, so an input of 25 becomes min(current rate, 18) after
          // confirmation.
          double stockRateLimit = ConfigCenter.Instance.GetConfigDouble(ConfigType.OrderShortCutSetting, "min_participation_stock_rate", 0.0);
          if (stockRateLimit != 0.0)
          {
            double tradingStrategyParRate = WELVAVEX.Client.DataCenter.DC.StrategyDC.Ins.GetTradingStrategyParRate(this.SelectedContractCode.CodeNo);
            double maxStockRate = stockRateLimit - tradingStrategyParRate;
            if (this.StrategyParamModel.ParticipationRate > maxStockRate)
            {
              string msg = "当前单证券市场占比上限为：" + (object) stockRateLimit + "%,其它在途算法市场占比" + (object) tradingStrategyParRate + "%,与输入值：" + (object) this.StrategyParamModel.ParticipationRate + "%不符，请确认是否按照单证券市场占比上限：" + (object) stockRateLimit + "%下发，确认后按照单证券市场占比上限，取消则回交易端界面重新输入参数";
              int configInt = ConfigCenter.Instance.GetConfigInt(ConfigType.OrderShortCutSetting, "fair_trade", 1);
              if (configInt != 1 && configInt != 2)
              {
                msg = "当前单证券市场占比上限为：" + (object) stockRateLimit + "%,其它在途算法市场占比" + (object) tradingStrategyParRate + "%,与输入值：" + (object) this.StrategyParamModel.ParticipationRate + "%不符，请重新输入参数";
                this.AlertWarning(msg, "市场占比确认", 13.0);
                return;
              }
              bool? isRateConfirm = this.Confirm(msg, "市场占比确认", CreateMessageBoxEventArg.DefaultButtonFocus.Yes);
              if (isRateConfirm != true)
                return;
              participationRate = Math.Min(participationRate, maxStockRate);
            }
          }
          stringBuilder.AppendFormat(format, "ParticipationRate", participationRate);
          // Soft limit base, type and offset are nested: each is sent only when the one before is
          // set, -1 meaning unset.
          if (this.StrategyParamModel.RelativeLimitPriceInfo.Qty_type > -1)
          {
            stringBuilder.AppendFormat(format, "SoftLimitBase", this.StrategyParamModel.RelativeLimitPriceInfo.Qty_type);
            if (this.StrategyParamModel.ChangeTypestringInfo.Qty_type > -1)
            {
              stringBuilder.AppendFormat(format, "SoftLimitType", this.StrategyParamModel.ChangeTypestringInfo.Qty_type);
              if (this.StrategyParamModel.ChangeTypestringInfo.Volume.HasValue)
                stringBuilder.AppendFormat(format, "SoftLimitOffset", this.StrategyParamModel.ChangeTypestringInfo.Volume.Value);
            }
          }
          stringBuilder.AppendFormat(format, "RaisingLimit", this.StrategyParamModel.RaisingLimitInfo.Limit_type);
          if (this.StrategyParamModel.TargetDisplayQtyVisiable)
            stringBuilder.AppendFormat(format, "DisplayQty", this.StrategyParamModel.TargetDisplayQty);
          else
            stringBuilder.AppendFormat(format, "DisplayQty", 0);
          // The fixed per-slice quantity must not exceed the strategy quantity or fall below
          // MinQty, and is rounded down to whole MinQty multiples except for codes with
          // ISSTARMarket set: 1250 with MinQty 100 becomes 1200.
          if (this.StrategyParamModel.FixedValueVisiable)
          {
            int? fixedValue = this.StrategyParamModel.FixedValue;
            if ((double?) fixedValue > requesttdsecuL11_11.strategy_qty)
            {
              this.Alert("单笔数量不能大于策略数量");
              return;
            }
            if ((double?) fixedValue < this.SelectedContractCode.MinQty || !fixedValue.HasValue)
            {
              this.Alert("固定值不能小于每手最小股数");
              return;
            }
            int fixedQty = fixedValue.Value;
            CodeInfo codeInfo = WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode).CodeInfo;
            if (codeInfo != null && (double) fixedQty % this.SelectedContractCode.MinQty != 0.0 && !codeInfo.ISSTARMarket)
              fixedQty = (int) (Math.Floor((double) fixedQty / this.SelectedContractCode.MinQty) * this.SelectedContractCode.MinQty);
            stringBuilder.AppendFormat(format, "FixedValue", fixedQty);
          }
          if (this.StrategyParamModel.FixedRatioVisiable)
          {
            // The fixed ratio of the strategy quantity must reach MinQty: 5 percent of 10000 gives
            // 500.
            double? fixedRatioQty = this.StrategyParamModel.FixedRatio * requesttdsecuL11_11.strategy_qty / 100.0;
            if (fixedRatioQty < this.SelectedContractCode.MinQty || !this.StrategyParamModel.FixedRatio.HasValue)
            {
              this.Alert("固定比例*订单数量不能小于每手最小股数");
              return;
            }
            stringBuilder.AppendFormat(format, "FixedRatio", this.StrategyParamModel.FixedRatio);
          }
          if (this.StrategyParamModel.OrderIntervalVisiable)
          {
            int? orderInterval = this.StrategyParamModel.OrderInterval;
            if (!orderInterval.HasValue || orderInterval.GetValueOrDefault() < 1)
            {
              this.Alert("委托间隔不能小于1s，请输入正确的值！");
              return;
            }
            stringBuilder.AppendFormat(format, "OrderInterval", this.StrategyParamModel.OrderInterval);
            // Slice size is the quantity over the number of intervals: 10000 shares over 3600
            // seconds at 30-second intervals give 120 slices of about 83, below a lot of 100. That
            // is refused unless advanced settings and DelegationQty allow a confirmation.
            if (plandurationTime > 0.0 && orderInterval.GetValueOrDefault() > 0)
            {
              double? sliceQty = requesttdsecuL11_11.strategy_qty / (plandurationTime / (double?) orderInterval);
              if (sliceQty < this.SelectedContractCode.MinQty)
              {
                if (this.StrategyParamModel.AdvancedSettingsVisiable && ConfigCenter.Instance.GetConfigBool(this._configType, "DelegationQty", false))
                {
                  bool? isContinue = this.ConfirmObject("切片后数量小于一手股数,当前算法执行可能过早完成,是否继续?", "提示", CreateMessageBoxEventArg.DefaultButtonFocus.Yes, false);
                  if (!isContinue.GetValueOrDefault())
                    return;
                }
                else
                {
                  this.Alert("切片后数量小于一手股数，请重新下单");
                  return;
                }
              }
            }
          }
          if (this.StrategyParamModel.CancleIntervalVisiable)
            stringBuilder.AppendFormat(format, "CancleInterval", this.StrategyParamModel.CancleInterval);
          if (this.StrategyParamModel.LimitPriceVisiable)
          {
            double? limitPrice = this.StrategyParamModel.LimitPrice;
            // A limit price outside the quote's down and up prices, stored as integers scaled by
            // PriceUnit, asks for confirmation; No or a closed box cancels.
            if (limitPrice != 0.0 && this.SelectedContractCode != null)
            {
              WELVAVEX.Client.Commom.Extensions.QuotationData lastQuotationData = WELVAVEX.Client.DataCenter.DC.QuotationDC.Instance.GetLastQuotationData(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode, 5000);
              double downPrice = (double) lastQuotationData.stockData.DownPrice / (double) lastQuotationData.stockData.PriceUnit;
              double upPrice = (double) lastQuotationData.stockData.UpPrice / (double) lastQuotationData.stockData.PriceUnit;
              if (limitPrice < downPrice || limitPrice > upPrice)
              {
                bool? isLimitConfirm = this.Confirm("极限价格超过涨跌停限制，可能影响策略执行效果。", "极限价格确认", CreateMessageBoxEventArg.DefaultButtonFocus.Yes);
                if (isLimitConfirm == false || !isLimitConfirm.HasValue)
                  return;
              }
            }
            stringBuilder.AppendFormat(format, "LimitPrice", this.StrategyParamModel.LimitPrice);
          }
          if (this.StrategyParamModel.AppendOrderPriceVisiable)
          {
            stringBuilder.AppendFormat(format, "SubOrderPriceType", this.StrategyParamModel.SubOrderPriceType);
            stringBuilder.AppendFormat(format, "SubOrderPriceSign", this.StrategyParamModel.SubOrderPriceSign);
            stringBuilder.AppendFormat(format, "SubOrderPrice", this.StrategyParamModel.SubOrderPrice);
          }
          if (this.StrategyParamModel.AdvancedSettingsVisiable)
          {
            // Advanced settings and mother-order parameter settings from config are appended as
            // further key pairs.
            foreach (KeyValuePair<string, string> advancedSettings in StrategyParamAdvancedSettingsViewModel.GetAdvancedSettingsDict(this._configType, this.SelectedContractCode == null ? 3 : this.SelectedContractCode.Precision))
              stringBuilder.AppendFormat(format, advancedSettings.Key, advancedSettings.Value);
            foreach (KeyValuePair<string, string> orderParamSetting in StockAlgorithmMotherOrderParamDlgViewModel.GetOrderParamSettingsDict(ConfigType.IntelligenceStrategy))
              stringBuilder.AppendFormat(format, orderParamSetting.Key, orderParamSetting.Value);
          }
          if (this.StrategyParamModel.GeneralRelativePriceLimitVisiablity)
          {
            string limitPriceName = "GeneralLimitPrice";
            string limitOffsetName = "GeneralLimitOffset";
            string offsetValueName = "GeneralOffsetValue";
            // One strategy_co_no switches these three keys to a broker-specific prefix; all three
            // are sent only when both selections and an offset value exist.
            if (this.StrategyParamModel.StrategyExecBroker?.strategy_co_no == 1002)
            {
              limitPriceName = "HuaChuangLimitPrice";
              limitOffsetName = "HuaChuangLimitOffset";
              offsetValueName = "HuaChuangOffsetValue";
            }
            if (this.StrategyParamModel.SelectedGeneralLimit != null && this.StrategyParamModel.SelectedGeneralLimitOffset != null)
            {
              double? generalOffsetValue = this.StrategyParamModel.GeneralOffsetValue;
              if (generalOffsetValue.HasValue)
              {
                stringBuilder.AppendFormat(format, limitPriceName, this.StrategyParamModel.SelectedGeneralLimit.Qty_type);
                stringBuilder.AppendFormat(format, limitOffsetName, this.StrategyParamModel.SelectedGeneralLimitOffset.Qty_type);
                stringBuilder.AppendFormat(format, offsetValueName, this.StrategyParamModel.GeneralOffsetValue);
              }
            }
          }
          if (this.StrategyParamModel.JnStrategyNoVisiablity && !string.IsNullOrEmpty(this.StrategyParamModel.JnStrategyNo))
            stringBuilder.AppendFormat(format, "JnStrategyNo", this.StrategyParamModel.JnStrategyNo);
          requesttdsecuL11_11.target_strategy_param = stringBuilder.ToString().TrimEnd('^');
          requesttdsecuL11_11.external_no = 0UL;
          requesttdsecuL11_11.order_batch_no = orderBatchNo;
          requesttdsecuL11_11.strategy_oper_way = "1011";
          // The minimum strategy amount comes from config unless the panel shows its own field,
          // whose value is then used.
          requesttdsecuL11_11.min_strategy_order_amt = ConfigCenter.Instance.GetConfigDouble(ConfigType.OrderShortCutSetting, "min_strategy_amt", 0.0);
          if (this.StrategyParamModel.MinAmtVisiable)
            requesttdsecuL11_11.min_strategy_order_amt = this.StrategyParamModel.MinAmt.Value;
          requesttdsecuL11_11.inve_remark_info = this.StrategyParamModel.InveRemarkInfo;
          CreateMessageBoxEventArg.DefaultButtonFocus buttonFocus = ConfigCenter.Instance.GetConfigInt(this._configType, "focus_type", 1) == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Yes : CreateMessageBoxEventArg.DefaultButtonFocus.No;
          string dirText;
          if (isBuy)
            dirText = "买入";
          else
            dirText = "卖出";
          string orderMsg = this.AccountInfo.ToString() + "\n证券代码：" + requesttdsecuL11_11.stock_code + "\n买卖方向：" + dirText + "\n策略限价：" + (object) requesttdsecuL11_11.strategy_price + "\n策略数量：" + string.Format("{0:N0}", requesttdsecuL11_11.strategy_qty);
          bool? isConfirm = new bool?(false);
          // After a risk trial the confirmation is the risk-result dialog, shown through Invoke so
          // isConfirm is set before it is read; otherwise OrderConfirm decides.
          if (isRisk)
            this.Dispatcher.Invoke((Action) (() =>
            {
              StackPanel stackPanel = this.CreateStackPanel(this.ErrorMsg, orderMsg);
              isConfirm = this.ConfirmObject(stackPanel, "风险试算通过,是否立即下单", buttonFocus, true);
            }), "DoOrder", 2882);
          else
            isConfirm = this.OrderConfirm(requesttdsecuL11_11, isBuy, isNeedConfirm);
          if (isConfirm != true)
            return;
          // With fair_trade 2, active strategies (status 1, 3 or 5) by this operator on the same
          // code, direction, product, exchange group and asset account are listed in a cancel
          // feedback dialog before the new one is sent.
          if (ConfigCenter.Instance.GetConfigInt(ConfigType.OrderShortCutSetting, "fair_trade", 1) == 2)
          {
            List<MotherOrderModel> orderList = new List<MotherOrderModel>();
            foreach (MotherOrderModel motherOrderModel in TraderDataCenterManager.Instance.InStockTradingDataCenter.GeMotherOrderInfos().FindAll((Predicate<MotherOrderModel>) (o =>
            {
              if (o.stock_code_no == this.SelectedContractCode.CodeNo)
                return true;
              return false;
            })))
            {
              if (motherOrderModel.strategy_dir == requesttdsecuL11_11.strategy_dir && motherOrderModel.opor_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && requesttdsecuL11_11.asset_acco_no == motherOrderModel.asset_acco_no && this.AccountInfo.Product_No == motherOrderModel.pd_no && requesttdsecuL11_11.exch_group_no == motherOrderModel.exch_group_no && (motherOrderModel.strategy_status == "1" || motherOrderModel.strategy_status == "3" || motherOrderModel.strategy_status == "5"))
              {
                MotherOrderModel cancelOrder = new MotherOrderModel();
                cancelOrder.Copy(motherOrderModel);
                cancelOrder.OrderMsg = "撤销发送中...";
                orderList.Add(cancelOrder);
              }
            }
            if (orderList.Count > 0)
            {
              this.hintoptHintVM = new StrategyOptHintViewModel("撤销");
              this.hintoptHintVM.OnSendOrderInfo += new Action<List<MotherOrderModel>>(this.OnCancelStrategyAndCancelInfo);
              this.hintoptHintVM.HeadText = "策略撤销反馈";
              this.hintoptHintVM.ShowOrderInfoRsps(orderList.ToList<MotherOrderModel>());
              this.ShowDialog<StrategyOptHintView>(this.hintoptHintVM, null);
              // The handler is detached and the view model dropped once the modal dialog closes.
              this.hintoptHintVM.OnSendOrderInfo -= new Action<List<MotherOrderModel>>(this.OnCancelStrategyAndCancelInfo);
              this.hintoptHintVM = (StrategyOptHintViewModel) null;
            }
          }
          // The request is sent asynchronously with a 10000 timeout; Instance_OnReceviedCallBack
          // reports the result.
          CommServiceHelper.Ins[Channel.tradesecu].AsyncExecute<ResponsetdsecuL_11_11>((IRequest<ResponsetdsecuL_11_11>) requesttdsecuL11_11, (Action<BaseResponse>) (result => this.Instance_OnReceviedCallBack(result)), 10000);
        }
      }
    }

    private void OnCancelStrategyAndCancelInfo(List<MotherOrderModel> orderInfos)
    {
      // Sends one cancel request per listed strategy, tagged with its strategy id, and routes each
      // response to the feedback dialog if it is still open.
      foreach (MotherOrderModel order in orderInfos)
      {
        Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
        ReqFunctdsecuL_11_14DTO data = new ReqFunctdsecuL_11_14DTO(operatorInfo.CommonDTO);
        data.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(data.CommonDTO.func_code);
        data.strategy_id = order.strategy_id;
        data.target_strategy_type = order.target_strategy_type;
        data.target_strategy_param = order.target_strategy_param;
        data.remark_info = order.remark_info;
        data.StrTag = order.strategy_id.ToString();
        string errorMsg;
        operatorInfo.TradeLogic.AsyncSend((ReqBaseDTO) data, out errorMsg, (Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>) ((req, unpack) => this.hintoptHintVM?.Instance_OnReceviedCallBack(req, unpack)), 5000);
      }
      // The order button is re-enabled once all cancel requests have been handed off, not when
      // they are answered.
      this.IsOrderEnable = true;
    }

    private bool? OrderConfirm(RequesttdsecuL_11_11 order, bool isBuy, bool isNeedConfirm = true)
    {
      // Returns true without asking when isNeedConfirm is false, or when befor_confirm is off and
      // CheckData left no warnings; otherwise shows the summary with the warnings and logs it when
      // accepted.
      if (!isNeedConfirm)
        return new bool?(true);
      if (!ConfigCenter.Instance.GetConfigBool(this._configType, "befor_confirm", true) && this.ErrorMsg.Equals(""))
        return new bool?(true);
      string dirText;
      if (isBuy)
        dirText = "买入";
      else
        dirText = "卖出";
      string msg = this.AccountInfo.ToString() + "\n证券代码：" + order.stock_code + "\n买卖方向：" + dirText + "\n策略限价：" + (object) order.strategy_price + "\n策略数量：" + (object) order.strategy_qty;
      CreateMessageBoxEventArg.DefaultButtonFocus defaultButtonFocus = ConfigCenter.Instance.GetConfigInt(this._configType, "focus_type", 1) == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Yes : CreateMessageBoxEventArg.DefaultButtonFocus.No;
      StackPanel stackPanel = this.CreateStackPanel(this.ErrorMsg, msg);
      bool? isConfirm = this.ConfirmObject(stackPanel, "指令二次确认", defaultButtonFocus, false);
      if (isConfirm == true)
        LogHelper.Logger.Info(msg);
      return isConfirm;
    }

    private void Instance_OnReceviedCallBack(BaseResponse result)
    {
      // On success the code, price and volume are cleared as configured, clean_qty being on by
      // default, and the recalculation is posted after them so it sees the cleared values.
      if (result.IsSuccess)
      {
        this.Dispatcher.Invoke((Action) (() => this.AlertSucceed("下达策略成功", 13.0)), "Instance_OnReceviedCallBack", 3006);
        if (ConfigCenter.Instance.GetConfigBool(this._configType, "clean_code", false))
          this.Dispatcher.BeginInvoke((Action) (() =>
          {
            this.RealTimeData = (StockRealTime) null;
            this.SelectedContractCode = (CodeInfo) null;
            this.CodeText = "";
            this.EnableVolumeValue = 0L;
          }), "Instance_OnReceviedCallBack", 3013);
        if (ConfigCenter.Instance.GetConfigBool(this._configType, "clean_price", false))
          this.Dispatcher.BeginInvoke((Action) (() =>
          {
            if (this.IsSelectBuy)
              this.EnableVolumeValue = 0L;
            this.Price = new double?(0.0);
          }), "Instance_OnReceviedCallBack", 3024);
        if (ConfigCenter.Instance.GetConfigBool(this._configType, "clean_qty", true))
          this.Dispatcher.BeginInvoke((Action) (() => this.Volume = new double?(0.0)), "Instance_OnReceviedCallBack", 3034);
        this.Dispatcher.BeginInvoke((Action) (() =>
        {
          this.CalcEnableDatav();
          this.CalaOrderVoume();
        }), "Instance_OnReceviedCallBack", 3039);
      }
      else
        this.Dispatcher.Invoke((Action) (() => this.AlertError(result.ErrorInfo, 13.0)), "Instance_OnReceviedCallBack", 3049);
    }

    public Visibility IsPreOrder
    {
      get
      {
        return this._IsPreOrder;
      }
      set
      {
        this.SetProperty<Visibility>(ref this._IsPreOrder, value, "IsPreOrder");
      }
    }

    public ICommand OKPreOrderCommand
    {
      get
      {
        // Created on first use and reused afterwards.
        if (this.okPreOrderCommand == null)
          this.okPreOrderCommand = (ICommand) new Telerik.Windows.Controls.DelegateCommand((Action<object>) (obj => this.DoPreOrderOK(obj)));
        return this.okPreOrderCommand;
      }
    }

    private void DoPreOrderOK(object obj)
    {
      // Without the pre-order right the user is told and nothing is built.
      if (!ConfigDataCenter.IsPreOrder)
      {
        this.Alert("当前没有下达条件单的权限，请联系管理员开启！");
      }
      else
      {
        if (!this.CheckData())
          return;
        bool isBuy = this.IsSelectBuy;
        long qty = this.CalcOneQtyv();
        if (this.IsAimRatio)
        {
          isBuy = qty > 0L;
          qty = Math.Abs(qty);
        }
        Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
        ulong preOrderBatchNo = operatorInfo.GetPreOrderBatchNo();
        if (preOrderBatchNo == 0UL)
        {
          this.Alert("获取条件单批号失败");
        }
        else
        {
          int strategyBatchNo = operatorInfo.GetMaxStrategyBatchNo();
          if (strategyBatchNo == 0)
          {
            this.Alert("策略批号失败");
          }
          else
          {
            this.preOrderConfirmInfos = new List<PreOrderInfo>();
            double strategyPrice = 0.0;
            Operator currOperator = OperatorManager.Instance.GetOperatorInfo();
            StringBuilder stringBuilder = new StringBuilder();
            string format = "{0};{1}^";
            // Unlike DoOrder, StartTime is always sent here and the end is not compared with the
            // current time.
            if (this.StrategyParamModel.IsShowBANDE)
            {
              int initDate = currOperator.InitDate;
              string initDateText = initDate.ToString().PadLeft(8, '0');
              int year;
              int month;
              int day;
              if (initDateText.Length != 8)
              {
                DateTime now = DateTime.Now;
                year = now.Year;
                now = DateTime.Now;
                month = now.Month;
                now = DateTime.Now;
                day = now.Day;
              }
              else
              {
                year = int.Parse(initDateText.Substring(0, 4));
                month = int.Parse(initDateText.Substring(4, 2));
                day = int.Parse(initDateText.Substring(6, 2));
              }
              TimeSpan t1 = new TimeSpan(9, 30, 0);
              TimeSpan t2 = new TimeSpan(11, 30, 0);
              TimeSpan t3 = new TimeSpan(13, 0, 0);
              TimeSpan t4 = new TimeSpan(15, 0, 0);
              if (this.SelectedContractCode.ExchangeNo == 2)
                t4 = new TimeSpan(14, 57, 0);
              bool isStartValid = true;
              bool isEndValid = true;
              if (this.StrategyParamModel.StartTimeSpan < t1 || this.StrategyParamModel.StartTimeSpan > t4 || this.StrategyParamModel.StartTimeSpan > t2 && this.StrategyParamModel.StartTimeSpan < t3)
                isStartValid = false;
              if (this.StrategyParamModel.EndTimeSpan < t1 || this.StrategyParamModel.EndTimeSpan > t4 || this.StrategyParamModel.EndTimeSpan > t2 && this.StrategyParamModel.EndTimeSpan < t3)
                isEndValid = false;
              if (!isStartValid && !isEndValid)
              {
                this.Dispatcher.Invoke((Action) (() => this.AlertError("开始时间和结束时间均未在交易时段!", 13.0)), "DoPreOrderOK", 3174);
                return;
              }
              if (!isEndValid)
              {
                this.Dispatcher.Invoke((Action) (() => this.AlertError("结束时间未在交易时段!", 13.0)), "DoPreOrderOK", 3182);
                return;
              }
              if (!isStartValid)
              {
                this.Dispatcher.Invoke((Action) (() => this.AlertError("起始时间未在交易时段!", 13.0)), "DoPreOrderOK", 3190);
                return;
              }
              DateTime startDateTime = new DateTime(year, month, day, this.StrategyParamModel.StartTimeSpan.Hours, this.StrategyParamModel.StartTimeSpan.Minutes, this.StrategyParamModel.StartTimeSpan.Seconds);
              DateTime startUtc = startDateTime.Subtract(new TimeSpan(8, 0, 0));
              string startTimeText = startUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
              stringBuilder.AppendFormat(format, "StartTime", startTimeText);
              TimeSpan endTimeSpan = this.StrategyParamModel.EndTimeSpan;
              if (this.StrategyParamModel.EndTimeSpan > t4)
                endTimeSpan = t4;
              DateTime endDateTime = new DateTime(year, month, day, endTimeSpan.Hours, endTimeSpan.Minutes, endTimeSpan.Seconds);
              DateTime endUtc = endDateTime.Subtract(new TimeSpan(8, 0, 0));
              string endTimeText = endUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
              stringBuilder.AppendFormat(format, "EndTime", endTimeText);
            }
            else if (this.StrategyParamModel.IsShowTimes)
            {
              int result = 0;
              if (this.StrategyParamModel.MinuteText == null || !int.TryParse(this.StrategyParamModel.MinuteText.Replace("分钟", "").Trim(), out result))
              {
                this.Dispatcher.Invoke((Action) (() => this.AlertError("方案时间格式不正确!", 13.0)), "DoPreOrderOK", 3231);
                return;
              }
              // Only two strategy_co_no values get explicit start and end times; any other broker
              // receives just ExecutionPeriod.
              if (this.StrategyParamModel.StrategyExecBroker.strategy_co_no == 1002 || this.StrategyParamModel.StrategyExecBroker.strategy_co_no == 1012)
              {
                DateTime startTime = DateTime.Now;
                DateTime endTime = startTime;
                string errorMsg = "";
                if (!CalculateHelper.GetStrategySAET((double) result, ref startTime, ref endTime, ref errorMsg, this.SelectedContractCode.ExchangeNo))
                {
                  this.Dispatcher.Invoke((Action) (() => this.AlertError(errorMsg, 13.0)), "DoPreOrderOK", 3246);
                  return;
                }
                DateTime startUtc = startTime.Subtract(new TimeSpan(8, 0, 0));
                string startTimeText = startUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                stringBuilder.AppendFormat(format, "StartTime", startTimeText);
                DateTime endUtc = endTime.Subtract(new TimeSpan(8, 0, 0));
                string endTimeText = endUtc.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                stringBuilder.AppendFormat(format, "EndTime", endTimeText);
                stringBuilder.AppendFormat(format, "ExecutionPeriod", result);
              }
              else
                stringBuilder.AppendFormat(format, "ExecutionPeriod", result);
            }
            // No participation caps are applied here, and the executing broker is written into the
            // parameter string rather than into separate fields.
            stringBuilder.AppendFormat(format, "Style", this.StrategyParamModel.TradingStyleInfo.Qty_type);
            stringBuilder.AppendFormat(format, "ParticipationRate", this.StrategyParamModel.ParticipationRate);
            this.StrategyParamModel.GetCiticStrategyParam(stringBuilder);
            if (this.StrategyParamModel.RelativeLimitPriceInfo.Qty_type > -1)
            {
              stringBuilder.AppendFormat(format, "SoftLimitBase", this.StrategyParamModel.RelativeLimitPriceInfo.Qty_type);
              if (this.StrategyParamModel.ChangeTypestringInfo.Qty_type > -1)
              {
                stringBuilder.AppendFormat(format, "SoftLimitType", this.StrategyParamModel.ChangeTypestringInfo.Qty_type);
                if (this.StrategyParamModel.ChangeTypestringInfo.Volume.HasValue)
                  stringBuilder.AppendFormat(format, "SoftLimitOffset", this.StrategyParamModel.ChangeTypestringInfo.Volume.Value);
              }
            }
            if (this.StrategyParamModel.StrategyExecBroker == null)
            {
              stringBuilder.AppendFormat(format, "StrategyExecBroker", " ");
              stringBuilder.AppendFormat(format, "StrategyExecKind", 1);
            }
            else
            {
              stringBuilder.AppendFormat(format, "StrategyExecBroker", this.StrategyParamModel.StrategyExecBroker.strategy_exec_broker);
              stringBuilder.AppendFormat(format, "StrategyExecKind", this.StrategyParamModel.StrategyExecBroker.strategy_exec_kind);
            }
            if (this.StrategyParamModel.GeneralRelativePriceLimitVisiablity)
            {
              string limitPriceName = "GeneralLimitPrice";
              string limitOffsetName = "GeneralLimitOffset";
              string offsetValueName = "GeneralOffsetValue";
              if (this.StrategyParamModel.StrategyExecBroker?.strategy_co_no == 1002)
              {
                limitPriceName = "HuaChuangLimitPrice";
                limitOffsetName = "HuaChuangLimitOffset";
                offsetValueName = "HuaChuangOffsetValue";
              }
              if (this.StrategyParamModel.SelectedGeneralLimit != null && this.StrategyParamModel.SelectedGeneralLimitOffset != null)
              {
                double? generalOffsetValue = this.StrategyParamModel.GeneralOffsetValue;
                if (generalOffsetValue.HasValue)
                {
                  stringBuilder.AppendFormat(format, limitPriceName, this.StrategyParamModel.SelectedGeneralLimit.Qty_type);
                  stringBuilder.AppendFormat(format, limitOffsetName, this.StrategyParamModel.SelectedGeneralLimitOffset.Qty_type);
                  stringBuilder.AppendFormat(format, offsetValueName, this.StrategyParamModel.GeneralOffsetValue);
                }
              }
            }
            if (this.StrategyParamModel.JnStrategyNoVisiablity && !string.IsNullOrEmpty(this.StrategyParamModel.JnStrategyNo))
              stringBuilder.AppendFormat(format, "JnStrategyNo", this.StrategyParamModel.JnStrategyNo);
            // The order price is the entered price for the same broker and price types as in
            // DoOrder, otherwise 0; a positive LimitPrice takes precedence below.
            if (this.StrategyParamModel.StrategyExecBroker != null && this.StrategyParamModel.StrategyExecBroker.strategy_exec_broker == "citic" || (this.StrategyParamModel.OrdTypeInfo.Qty_type == 2 || this.StrategyParamModel.OrdTypeInfo.Qty_type == 10))
              strategyPrice = this.Price.Value;
            // Exchanges 3 and 4 set the isHkMarket flag, and StockType 21 to 49 other than 27 the
            // isFundDescription flag, both passed on to the confirmation dialog.
            bool isHkMarket = this.SelectedContractCode.ExchangeNo == 3 || this.SelectedContractCode.ExchangeNo == 4;
            bool isFundDescription = this.SelectedContractCode.StockType >= 21 && this.SelectedContractCode.StockType <= 49 && this.SelectedContractCode.StockType != 27;
            int sendId = 1;
            PreOrderInfo preOrderInfo = new PreOrderInfo(isHkMarket, isFundDescription, false, (Action) null, false);
            preOrderInfo.SendId = sendId;
            preOrderInfo.comm_opor = operatorInfo.CommonDTO.opor_no;
            preOrderInfo.pd_no = this.AccountInfo.Product_No;
            preOrderInfo.Product_Name = this.AccountInfo.Product_Name;
            preOrderInfo.exch_group_no = this.AccountInfo.Exch_group_No;
            preOrderInfo.Exch_Group_Name = this.AccountInfo.Exch_group_Name;
            preOrderInfo.asset_acco_no = this.AccountInfo.AssetAccoNo;
            preOrderInfo.AssetAccoName = this.AccountInfo.AssetAccoName;
            preOrderInfo.combo_code = (int) this.IsComboVisiable == 0 ? this.SelectComboInfo.ComboCode : " ";
            preOrderInfo.StockCode = this.SelectedContractCode.StockCode;
            preOrderInfo.StockName = this.SelectedContractCode.StockName;
            preOrderInfo.exch_no = this.SelectedContractCode.ExchangeNo;
            preOrderInfo.Exchange_name = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", this.SelectedContractCode.ExchangeNo.ToString());
            preOrderInfo.OrderDirection = isBuy ? 1 : 2;
            preOrderInfo.OrderVolume = qty;
            preOrderInfo.OrderPrice = this.StrategyParamModel.LimitPrice.HasValue && this.StrategyParamModel.LimitPrice.Value > 0.0 ? this.StrategyParamModel.LimitPrice.Value : strategyPrice;
            if (this.SelectedContractCode != null)
            {
              preOrderInfo.OrderPriceMinUnit = (double) this.SelectedContractCode.StepPrice;
              preOrderInfo.OffsetMinUnit = (double) this.SelectedContractCode.StepPrice;
              preOrderInfo.VolumeDecimal = this.SelectedContractCode.Precision;
            }
            preOrderInfo.price_type = this.StrategyParamModel.OrdTypeInfo.Qty_type;
            preOrderInfo.target_strategy_type = this.StrategyParamModel.AlgorithmPolicy;
            preOrderInfo.pre_batch_no = preOrderBatchNo;
            preOrderInfo.target_strategy_param = stringBuilder.ToString().TrimEnd('^');
            preOrderInfo.order_oper_way = "3011";
            preOrderInfo.is_strategy_pre = 1;
            preOrderInfo.strategy_batch_no = strategyBatchNo;
            this.preOrderConfirmInfos.Add(preOrderInfo);
            if (this.preOrderConfirmInfos.Count == 0)
            {
              this.Dispatcher.Invoke((Action) (() => this.Alert("没有可下单的账户！")), "DoPreOrderOK", 3378);
            }
            else
            {
              PreOrderConfirmDlgViewModel orderConfirmDlgViewModel = new PreOrderConfirmDlgViewModel();
              // The confirmation dialog gets the single pre-order, the template and the entered
              // price; only a confirmed dialog opens the feedback dialog that sends orders through
              // SendPreOrderInfo.
              orderConfirmDlgViewModel.LoaderPreOrderInfos(this.preOrderConfirmInfos, this._localConfig, this.Price.Value, false, isHkMarket, isFundDescription, new ConfigType?());
              bool? dialogResult = this.ShowDialog<PreOrderConfirmDlgView>(orderConfirmDlgViewModel, null);
              if (dialogResult != true)
                return;
              this.prehintView = new PreOrderHintViewModel();
              this.prehintView.OnSendOrderInfo += new Action<List<ReqFunctdsecuL_4_42DTO>>(this.SendPreOrderInfo);
              this.prehintView.TitilText = "条件单下达反馈";
              this.prehintView.ShowOrderInfoRsps(this.preOrderConfirmInfos, orderConfirmDlgViewModel.PreOrderList);
              this.ShowDialog<PreOrderHintView>(this.prehintView, null);
              this.prehintView.OnSendOrderInfo -= new Action<List<ReqFunctdsecuL_4_42DTO>>(this.SendPreOrderInfo);
              this.prehintView = (PreOrderHintViewModel) null;
            }
          }
        }
      }
    }

    private void SendPreOrderInfo(List<ReqFunctdsecuL_4_42DTO> sendOrderInfos)
    {
      // Sends on a background task; a send that fails at once is logged, and the others answer
      // through Instance_OnPreOrderReceviedCallBack.
      Task.Factory.StartNew((Action) (() =>
      {
        Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
        foreach (ReqFunctdsecuL_4_42DTO order in sendOrderInfos)
        {
          string errorMsg;
          if (!operatorInfo.TradeLogic.AsyncSend((ReqBaseDTO) order, out errorMsg, new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(this.Instance_OnPreOrderReceviedCallBack), 5000))
            MessageLogCenter.Instance.AddErrorMessage(errorMsg, 0, 0, (PlayMusicInfo) null, (List<ulong>) null, false);
        }
      }));
    }

    private void Instance_OnPreOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
    {
      // The handler unhooks itself from the request first, so each request is handled here at most
      // once.
      req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(this.Instance_OnPreOrderReceviedCallBack);
      if (this.prehintView == null)
        return;
      this.prehintView.Instance_OnReceviedCallBack(req, unpacker);
    }

    protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
    {
      if (isChanged)
      {
        // On a real change the strategy default times follow the new code, and the calculation
        // parameters are updated or created.
        this.StrategyParamModel.SetStrategyDefaultTime(code);
        if (this._calcParam != null)
          this._calcParam.Stockcode = code;
        else
          this.GetCalcParam();
      }
      // For one executing broker code the limit price is cleared and, in LDPassivePriceMode,
      // FloatRatio reset to 0.
      if (this.StrategyParamModel?.StrategyExecBroker?.strategy_exec_broker == "ldpassive01")
      {
        this.StrategyParamModel.LimitPrice = new double?();
        if (this.LDPassivePriceMode)
          this.FloatRatio = new double?(0.0);
      }
      // The position snapshot is refetched for the new code before ChangedQtyType and the price
      // updates recalculate.
      this.CalcPositon = this.GetHoldData();
      if (code != null)
      {
        this.CrossButtonVisibility = Visibility.Visible;
        if (this.QtyTypeInfo != null && this.QtyTypeInfo.Qty_type == 1 && this.SelectedContractCode != null)
          this.VolumeStepValue = (double) this.SelectedContractCode.MinUnit;
        this.ChangedQtyType();
      }
      else
        this.CrossButtonVisibility = Visibility.Hidden;
      this.ReqLastQuotation();
      // Buying a StockType in 21 to 49 other than 27 hides the price type choice; otherwise config
      // decides.
      if (this.IsSelectBuy && this.SelectedContractCode != null && this.SelectedContractCode.StockType >= 21 && this.SelectedContractCode.StockType <= 49 && this.SelectedContractCode.StockType != 27)
        this.IsPriceTypeVisiable = false;
      else
        this.IsPriceTypeVisiable = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderShortCutSetting, "IsCheckOrderPriceType", false);
      this.PriceTypeInfosInit();
      // Price types that need a price fill it from config, then the label and call-auction band
      // follow the new code.
      if (this.NeedPrice())
        this.UpdatePriceByConfig();
      this.SetPriceText();
      this.CheckRegistLimitCallAuction();
    }

    protected override void OnDirChanged(int dir)
    {
      // The button label carries the quick price type when one is set; the aim-ratio direction
      // gets its own label and keeps the quantity label.
      if (dir == 1)
      {
        if (string.IsNullOrWhiteSpace(this.QuickBuyPriceType.ParamValue))
          this.BtnName = "买入";
        else
          this.BtnName = "买入(" + this.QuickBuyPriceType.ParamValue + ")";
        this.EnableVolumeName = "可买数量";
      }
      else if (dir == 2)
      {
        if (string.IsNullOrWhiteSpace(this.QuickSellPriceType.ParamValue))
          this.BtnName = "卖出";
        else
          this.BtnName = "卖出(" + this.QuickSellPriceType.ParamValue + ")";
        this.EnableVolumeName = "可卖数量";
      }
      else
        this.BtnName = "目标";
      // The base handler runs before the recalculation so the new direction is in place when
      // CalcEnableDatav reads it.
      base.OnDirChanged(dir);
      this.CalcEnableDatav();
    }

    public override void OnPriceChanged(bool isChanged, double value)
    {
      // A positive price resets the price type to the first entry unless it is type 12, for codes
      // IsSTARMarketCode does not flag on exchanges other than 6, with exchange 1 only for bonds.
      if (this.SelectedContractCode != null && value > 1E-07 && (!ContractCodeCenter.IsSTARMarketCode(this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode) && this.SelectedContractCode.ExchangeNo != 6) && (this.SelectedContractCode.ExchangeNo != 1 || this.SelectedContractCode.IsBond) && this.PriceTypeInfo.Price_type != 12)
        this.PriceTypeInfo = this.PriceTypeInfos.FirstOrDefault<OrderPriceTypeInfo>();
      this.CheckRegistLimitCallAuction();
      this.CalcEnableDatav();
      bool isBuy = this.IsSelectBuy;
      // In aim-ratio mode the direction checked against the band is the sign of the computed
      // quantity.
      if (this.IsAimRatio)
        isBuy = this.CalcOneQtyv() > 0L;
      this.CheckRegistLimitContinAuction(this.Price.Value, !isBuy ? 2 : 1);
    }

    protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
    {
      if (!isChanged)
        return;
      this.ChangedQtyType();
      this.SetVolumeLimitValue(qtytype, this.SelectedContractCode);
      this.QtyTypeSetAllocationType(qtytype);
      this.VerifyChangeConfig();
    }

    public override void OnVolumeChanged(bool isChanged, double value)
    {
      if (!isChanged)
        return;
      this.CalcEnableDatav();
    }

    public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
    {
      base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
      if (marketData == null)
        return;
      if (this._calcParam != null)
        this._calcParam.RealTimeData = marketData;
      this.StrategyParamModel.QuotSetPriceDecimal(marketData);
      // _autoPrice makes only the first quote after it is set fill the price from config; it is
      // cleared straight after.
      if (!this._autoPrice)
        return;
      this.UpdatePriceByConfig();
      this._autoPrice = false;
    }

    public override void UnInit()
    {
      // Unsubscribes, detaches the panel handlers, stops the quote subscription and saves the lock
      // settings before the base cleanup runs.
      this.UnSubscribe();
      if (this.StrategyParamModel != null)
      {
        this.StrategyParamModel.OnNeedCalcQty -= new Action(this.DoCalcQty);
        this.StrategyParamModel.OnLockParamChanged -= new Action<SetupTemplateModel, int>(this.OnStrategyParamLockChanged);
      }
      QuotationDataCenter.Instance.RemoveSubQuotation((IQuotaCallBack) this);
      this.SaveSetConfig();
      base.UnInit();
    }
  }
}

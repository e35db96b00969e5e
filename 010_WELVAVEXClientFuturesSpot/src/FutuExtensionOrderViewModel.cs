/*
 * A view model for a futures order window that pairs a buy on a near contract with a sell on a far
 * contract, driven by a plan chosen elsewhere. A double-click event delivers the plan, which
 * selects the matching account from the filtered account list, resolves both contracts, subscribes
 * their quotes and looks up the closable short volume on the near contract. Account, position and
 * profit events then keep FreeMargin and AvailQty current for that selection. On OK it prices both
 * legs from the latest quotes and either opens a confirmation dialog or sends the request
 * directly. Price type and tick offset are loaded from a server template at construction and saved
 * back on UnInit or a stop-work event.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Realize;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack so the instance itself can be passed to SubQuotation and later
    /// removed with RemoveSubQuotation(this); order prices are pulled with GetLastQuotation in DoOK
    /// rather than taken from the callback.
    /// </summary>
    public class FutuExtensionOrderViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Filled once in the constructor by GetAccountList, and used as the only lookup source
        /// when a plan is double-clicked, so an account rejected by the product filter can never be
        /// selected.
        /// </summary>
        ObservableCollection<AccountModel> _FuturesAccountList = new ObservableCollection<AccountModel>();
        public ObservableCollection<AccountModel> FuturesAccountList
        {
            get
            {
                return _FuturesAccountList;
            }
            set
            {
                if (this._FuturesAccountList != value)
                {
                    this.SetProperty(ref this._FuturesAccountList, value, "FuturesAccountList");
                }
            }
        }

        /// <summary>
        /// Chosen by matching the plan's AssetAccoNo, Exch_group_No and Product_No; every account
        /// and position handler below compares against this same triple, and stays null when the
        /// plan's account is not in FuturesAccountList.
        /// </summary>
        AccountModel _SelectedFuturesAccount = null;
        public AccountModel SelectedFuturesAccount
        {
            get
            {
                return _SelectedFuturesAccount;
            }
            set
            {
                if (this._SelectedFuturesAccount != value)
                {
                    this.SetProperty(ref this._SelectedFuturesAccount, value, "SelectedFuturesAccount");
                }
            }
        }

        /// <summary>
        /// 可用资金
        /// </summary>
        private double _FreeMargin;
        /// <summary>
        /// A copy of SelectedFuturesAccount.Available rather than a binding to it, so it only
        /// changes when one of the handlers below reassigns it.
        /// </summary>
        public double FreeMargin
        {
            get
            {
                return this._FreeMargin;
            }
            set
            {
                if (this._FreeMargin != value)
                {
                    this.SetProperty(ref this._FreeMargin, value, "FreeMargin");
                }
            }
        }
        /// <summary>
        /// Has no equality guard of its own; DoubleClickProjectMonitor clears it to null before
        /// reassigning so that reselecting the same contract still raises a change notification.
        /// </summary>
        ContractCodeInfo _SelectedNearContractCode = null;
        public ContractCodeInfo SelectedNearContractCode
        {
            get
            {
                return _SelectedNearContractCode;
            }
            set
            {
                this.SetProperty(ref this._SelectedNearContractCode, value, "SelectedNearContractCode");
            }
        }
        /// <summary>
        /// Set to Collapsed in the constructor and not changed anywhere else in this class.
        /// </summary>
        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                this.SetProperty(ref this.crossButtonVisibility, value, "CrossButtonVisibility");
            }
        }


        /// <summary>
        /// Closable volume of the short position on the near contract whose hedge flag matches the
        /// plan; set to 0 when no such position is found on double-click.
        /// </summary>
        long _AvailQty = 0;
        public long AvailQty
        {
            get
            {
                return _AvailQty;
            }
            set
            {
                if (this._AvailQty != value)
                {
                    this.SetProperty(ref this._AvailQty, value, "AvailQty");
                }
            }
        }

        /// <summary>
        /// Only quotes are subscribed for the far contract; position tracking and AvailQty follow
        /// the near contract alone.
        /// </summary>
        ContractCodeInfo _SelectedFarContractCode = null;
        public ContractCodeInfo SelectedFarContractCode
        {
            get
            {
                return _SelectedFarContractCode;
            }
            set
            {
                this.SetProperty(ref this._SelectedFarContractCode, value, "SelectedFarContractCode");
            }
        }
        /// <summary>
        /// The same quantity is used for both legs and for the request's order_qty; DoOK refuses to
        /// continue while it is 0.
        /// </summary>
        private int _FutuQty = 0;
        public int FutuQty
        {
            get { return _FutuQty; }
            set
            {
                this.SetProperty(ref this._FutuQty, value, "FutuQty");
            }
        }
        /// <summary>
        /// Filled with the three fixed entries from GetPriceTypeList.
        /// </summary>
        ObservableCollection<ContractPriceType> _FutuPriceTypeList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> FutuPriceTypeList
        {
            get
            {
                return _FutuPriceTypeList;
            }
            set
            {
                this.SetProperty(ref this._FutuPriceTypeList, value, "FutuPriceTypeList");
            }
        }

        /// <summary>
        /// Its PriceTypeNo chooses the base price in GetFutuPrice and is sent as futu_price_type in
        /// the request.
        /// </summary>
        private ContractPriceType _FutuPriceType;
        public ContractPriceType FutuPriceType
        {
            get { return _FutuPriceType; }
            set
            {
                this.SetProperty(ref this._FutuPriceType, value, "FutuPriceType");
            }
        }

        /// <summary>
        /// An offset counted in ticks: GetFutuPrice multiplies it by the near contract's
        /// Step_price, so 3 with a step of 0.2 adds 0.6 to the base price, and a negative value
        /// lowers it.
        /// </summary>
        private int _FutuPriceDeviation;
        public int FutuPriceDeviation
        {
            get { return _FutuPriceDeviation; }
            set
            {
                if (this._FutuPriceDeviation != value)
                {
                    this.SetProperty(ref this._FutuPriceDeviation, value, "FutuPriceDeviation");
                }
            }
        }
        /// <summary>
        /// Replaced by the server copy in the constructor; it holds the saved price type and
        /// deviation and is written back by SaveSetConfig.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// One key used for loading and saving the template, reading the confirmation flag, and
        /// opening both dialogs.
        /// </summary>
        ConfigType configtype = ConfigType.UFOTStraddle;
        string ErrorMsg = "";
        /// <summary>
        /// The template must be loaded before GetPriceTypeList and the deviation assignment,
        /// because both read values from st.
        /// </summary>
        public FutuExtensionOrderViewModel()
            : base()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            CrossButtonVisibility = Visibility.Collapsed;
            GetAccountList();
            GetPriceTypeList();
            // The template stores the deviation as a double; the int cast drops the fraction, so
            // 2.7 becomes 2.
            FutuPriceDeviation = (int)st.FutuPriceDeviation;
            // Each handler attached here is detached in UnInit with a matching delegate, so the
            // data-center singletons stop calling this instance once it is uninitialised.
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated += InAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += new Action<AccountModel>(InAccountDataCenter_OnAccountUpdated);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += InFutuTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += new Action<PositionInfoModel>(InFutuTradingDataCenter_OnPositionRecevied);
            PositionHelper.FutuPositionHelper.PositionProfitUpdate += new Action<List<PositionAmtHelper>>(FutuPositionHelper_PositionProfitUpdate);

            // A double-click on a plan elsewhere reaches this view model only through this event;
            // it is the sole place where projectMonitor and the two contracts are set.
            EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuExtensionPlanEventArg>>().Subscribe(DoubleClickProjectMonitor);

            // Saves the current settings when a stop-work event is published, in case the window
            // is not closed normally.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }
        int TotalCount = 0;
        int SucessCount = 0;
        int FailCount = 0;
        /// <summary>
        /// The plan picked by double-click; it stays null until then, DoOK refuses to order without
        /// it, and its HedgeType filters incoming positions.
        /// </summary>
        FutuExtensionPlanInfoModel projectMonitor=null;
        /// <summary>
        /// 接收双击期货展期计划的信息
        /// </summary>
        /// <param name="arg"></param>
        private void DoubleClickProjectMonitor(DoubleClickFutuExtensionPlanEventArg arg)
        {
            // A null event or a null selected plan leaves the current selection unchanged.
            if (arg == null || arg.SelectedItem==null)
            {
                return;
            }
            // FirstOrDefault yields null when no listed account matches, and the margin update
            // below is skipped in that case.
            SelectedFuturesAccount = FuturesAccountList.FirstOrDefault(o => o.AssetAccoNo == arg.SelectedItem.AccountNo && o.Exch_group_No == arg.SelectedItem.Exch_group_No
                && o.Product_No == arg.SelectedItem.Product_No);
            if (SelectedFuturesAccount != null)
            {
                FreeMargin = SelectedFuturesAccount.Available;
            }
            // Clearing both contracts first forces change notifications even when the new plan
            // refers to the same contracts.
            SelectedNearContractCode = null;
            SelectedFarContractCode = null;
            // Stored before the contracts are resolved, so later position events are filtered by
            // this plan's hedge type.
            projectMonitor = arg.SelectedItem;
            // The lookup by contract number can return null, in which case no near quote is
            // subscribed and AvailQty keeps its previous value.
            SelectedNearContractCode = DataToNoMap.Instance.GetContractCodeInfo(arg.SelectedItem.NearContractCodeNo);
            // The position lookup needs the account as well, so without a matched account the near
            // contract is neither subscribed nor given a new AvailQty.
            if (SelectedNearContractCode != null&&SelectedFuturesAccount!=null)
            {
                QuotationDataCenter.Instance.SubQuotation(SelectedNearContractCode.Contrc_code_no, SelectedNearContractCode.Exchange_no
                           , SelectedNearContractCode.Contract_code, this);
                // Looks up the short side of the near contract with the plan's hedge type, the
                // same filter the position event handlers apply.
                PositionInfoModel psm = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                    SelectedNearContractCode.Contract_code, SelectedNearContractCode.Exchange_no, (int)LongShortType.Order_short,arg.SelectedItem.HedgeType);
                AvailQty = psm == null ? 0 : new PositionInfo(psm).CanCloseVolume;
            }
            // The far contract is resolved and subscribed even when no account matched.
            SelectedFarContractCode = DataToNoMap.Instance.GetContractCodeInfo(arg.SelectedItem.FarContractCodeNo);
            if (SelectedFarContractCode != null)
            {
                QuotationDataCenter.Instance.SubQuotation(SelectedFarContractCode.Contrc_code_no, SelectedFarContractCode.Exchange_no
                    , SelectedFarContractCode.Contract_code, this);
            }
        }

        /// <summary>
        /// Saves settings first, then removes quote subscriptions and detaches every handler
        /// attached in the constructor, so no event keeps this instance alive or updates it after
        /// closing.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated -= InAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated -= new Action<AccountModel>(InAccountDataCenter_OnAccountUpdated);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= InFutuTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= new Action<PositionInfoModel>(InFutuTradingDataCenter_OnPositionRecevied);
            PositionHelper.FutuPositionHelper.PositionProfitUpdate -= new Action<List<PositionAmtHelper>>(FutuPositionHelper_PositionProfitUpdate);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuExtensionPlanEventArg>>().Unsubscribe(DoubleClickProjectMonitor);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }
        /// <summary>
        /// Keeps only accounts whose Product_No passes the order filter; when GetAccounts returns
        /// null the list stays empty.
        /// </summary>
        private void GetAccountList()
        {
            if (AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts() != null)
            {
                foreach (AccountModel acc in AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts())
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(acc.Product_No))
                    {
                        FuturesAccountList.Add(acc);
                    }
                }
            }
        }
        /// <summary>
        /// Numbers 1 to 3 are the values saved in the template; a saved value with no matching
        /// entry, such as 0, falls back to entry 1.
        /// </summary>
        private void GetPriceTypeList()
        {
            FutuPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "对手价" });
            FutuPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "最新价" });
            FutuPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "本方价" });
            FutuPriceType = FutuPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.FutuPriceType);
            if (FutuPriceType == null)
            {
                FutuPriceType = FutuPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == 1);
            }
        }
        /// <summary>
        /// Writes the current price type and tick offset into the template and pushes it to the
        /// server; a null FutuPriceType leaves the stored type as it was.
        /// </summary>
        public void SaveSetConfig()
        {
            if (FutuPriceType != null)
                st.FutuPriceType = FutuPriceType.PriceTypeNo;
            st.FutuPriceDeviation = (double)FutuPriceDeviation;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }
        /// <summary>
        /// Handler for the stop-work event subscribed in the constructor.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        #region 资金账号查询
        /// <summary>
        /// A failed query only logs errorInfo; a successful one refreshes FreeMargin only when the
        /// returned account matches the selected account's triple, and reads Available from the
        /// selected account, not from accountModel.
        /// </summary>
        private void InAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (accountModel != null)
                {
                    if (SelectedFuturesAccount != null && accountModel.Exch_group_No == SelectedFuturesAccount.Exch_group_No && accountModel.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                        && accountModel.Product_No == SelectedFuturesAccount.Product_No)
                    {
                        FreeMargin = SelectedFuturesAccount.Available;
                    }
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo, 0, 0, null);
            }
        }
        /// <summary>
        /// 更新资金
        /// </summary>
        /// <param name="obj"></param>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (obj != null)
            {
                if (SelectedFuturesAccount != null && obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                    && obj.Product_No == SelectedFuturesAccount.Product_No)
                {
                    FreeMargin = SelectedFuturesAccount.Available;
                }
            }
        }
        #endregion

        #region 期货持仓
        /// <summary>
        /// Accepts only the selected account's short position on the near contract; the hedge flag
        /// must equal the plan's HedgeType, or HedgeTypeNO when no plan has been chosen yet.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionRecevied(PositionInfoModel obj)
        {
            if (obj != null && SelectedFuturesAccount != null && SelectedNearContractCode != null)
            {
                if (obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                    && obj.Product_No == SelectedFuturesAccount.Product_No && obj.Contract_code == SelectedNearContractCode.Contract_code
                    && obj.Exchange_no == SelectedNearContractCode.Exchange_no && obj.Longshort_type == (int)LongShortType.Order_short)
                {
                    if (obj.HedgeFlag == (projectMonitor == null ? (int)HedgeTypeEnum.HedgeTypeNO : projectMonitor.HedgeType))
                    {
                        AvailQty = obj == null ? 0 : new PositionInfo(obj).CanCloseVolume;
                    }
                }
            }
        }
        /// <summary>
        /// The same filter applied to a batch; if several entries match, the last one in the list
        /// decides AvailQty.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionUpdated(string arg1, List<PositionInfoModel> arg2)
        {
            if (arg2 != null && SelectedFuturesAccount != null && SelectedNearContractCode != null)
            {
                foreach (PositionInfoModel obj in arg2)
                {
                    if (obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                        && obj.Product_No == SelectedFuturesAccount.Product_No && obj.Contract_code == SelectedNearContractCode.Contract_code
                        && obj.Exchange_no == SelectedNearContractCode.Exchange_no && obj.Longshort_type == (int)LongShortType.Order_short)
                    {
                        if (obj.HedgeFlag == (projectMonitor == null ? (int)HedgeTypeEnum.HedgeTypeNO : projectMonitor.HedgeType))
                        {
                            AvailQty = obj == null ? 0 : new PositionInfo(obj).CanCloseVolume;
                        }
                    }
                }
            }
        }
        #endregion

        #region 持仓相关（用于计算可用资金）
        /// <summary>
        /// Stores the matching position profit on the selected account and calls CalcFutuAmt before
        /// reading Available, so FreeMargin reflects the recalculated figure.
        /// </summary>
        void FutuPositionHelper_PositionProfitUpdate(List<PositionAmtHelper> obj)
        {
            if (SelectedFuturesAccount != null)
            {
                foreach (var h in obj)
                {
                    if (h.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && h.Exch_group_No == SelectedFuturesAccount.Exch_group_No && h.Product_No == SelectedFuturesAccount.Product_No)
                    {
                        SelectedFuturesAccount.PositionProfit = h.PositionProfit;
                        SelectedFuturesAccount.CalcFutuAmt();
                        FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Available;
                    }
                }
            }
        }
        #endregion

        #region 设置参数


        private ICommand _SetParamCommand;
        public ICommand SetParamCommand
        {
            get
            {
                if (_SetParamCommand == null)
                {
                    _SetParamCommand = new DelegateCommand(DoSetParam);
                }
                return _SetParamCommand;
            }
        }

        /// <summary>
        /// Opens the parameter dialog for the same configtype; the dialog's outcome is not read
        /// back here.
        /// </summary>
        private void DoSetParam()
        {

            FutuSpotSyncParamDlgViewModel vm = new FutuSpotSyncParamDlgViewModel(configtype);
            ShowDialog<FutuSpotSyncParamDlgView>(vm);
        }

        #endregion
        #region  下单
        private ICommand _OKCommand;
        public ICommand OKCommand
        {
            get
            {
                if (this._OKCommand == null)
                {
                    this._OKCommand = new DelegateCommand(DoOK);
                }
                return this._OKCommand;
            }
        }
        /// <summary>
        /// Builds two legs at the latest quotes: a buy on the near contract with Order_short and a
        /// sell on the far contract with Order_long, both for FutuQty.
        /// </summary>
        private void DoOK()
        {
            // A plan and its account must be chosen first. Both contracts are read below without
            // further null checks.
            if(projectMonitor==null || SelectedFuturesAccount==null)
            {
                Alert("请选择期货展期任务");
                return;
            }
            if (FutuQty == 0)
            {
                Alert("订单数量不能为0");
                return;
            }
            // GetLastQuotation returns the latest cached quote; if none has arrived yet since the
            // subscription, the order is stopped with an alert.
            QuotationData nearPriceData = QuotationDataCenter.Instance.GetLastQuotation(SelectedNearContractCode.Contrc_code_no, SelectedNearContractCode.Exchange_no, SelectedNearContractCode.Contract_code);
            if (nearPriceData == null)
            {
                Alert("未获取到近月合约行情");
                return;
            }
            QuotationData farPriceData = QuotationDataCenter.Instance.GetLastQuotation(SelectedFarContractCode.Contrc_code_no, SelectedFarContractCode.Exchange_no, SelectedFarContractCode.Contract_code);
            if (farPriceData == null)
            {
                Alert("未获取到远月合约行情");
                return;
            }
            // Confirmation rows; both legs are priced with GetFutuPrice and rounded to 2 decimals,
            // so 3500.456 becomes 3500.46.
            List<FutuSpotOrderConfirmModel> ol = new List<FutuSpotOrderConfirmModel>();
            //平仓买入
            ol.Add(new FutuSpotOrderConfirmModel()
            {
                Product_No = SelectedFuturesAccount.Product_No,
                AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                PriceTypeNo = projectMonitor.HedgeType,
                StockCode = SelectedNearContractCode.Contract_code,
                StockName = SelectedNearContractCode.Contract_name,
                Exchange_no = SelectedNearContractCode.Exchange_no,
                OpenClose = (int)LongShortType.Order_short,
                Order_dir = (int)BuySellDirection.Order_buy,
                Order_qty = FutuQty,
                Order_price = Math.Round(GetFutuPrice(nearPriceData.futuData), 2),
                MarginFee = 0d,
                OrderMsg = "待确认订单",
            });
            //开仓卖出
            ol.Add(new FutuSpotOrderConfirmModel()
            {
                Product_No = SelectedFuturesAccount.Product_No,
                AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                PriceTypeNo = projectMonitor.HedgeType,
                StockCode = SelectedFarContractCode.Contract_code,
                StockName = SelectedFarContractCode.Contract_name,
                Exchange_no = SelectedFarContractCode.Exchange_no,
                OpenClose = (int)LongShortType.Order_long,
                Order_dir = (int)BuySellDirection.Order_sell,
                Order_qty = FutuQty,
                Order_price = Math.Round(GetFutuPrice(farPriceData.futuData), 2),
                MarginFee = 0d,
                OrderMsg = "待确认订单",
            });
            #region 二次确认
            // The befor_confirm flag defaults to true when it is not configured; only the false
            // branch sends the request from this class.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
               
                    //弹二次确认框
                Operator opt = OperatorManager.Instance.GetOperatorInfo();
                // The request carries the task number, quantity, price type, tick offset and hedge
                // type but not the computed leg prices; those appear only in the rows passed to
                // the dialog.
                ReqFuncpubL_19_423DTO order = new ReqFuncpubL_19_423DTO(opt.CommonDTO);
                order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);
                order.co_no = opt.CommonDTO.opor_co_no;
                order.task_no = projectMonitor.TaskNo;
                order.order_qty = FutuQty;
                order.futu_price_type= FutuPriceType.PriceTypeNo;
                order.futu_offset_change=FutuPriceDeviation;
                order.hedge_type = projectMonitor.HedgeType;
                order.remark_info= "";
                // The dialog receives the rows, the account display names, the prepared request
                // and the plan's current spread.
                FutuExtensionOrderConfirmDlgViewModel vm = new FutuExtensionOrderConfirmDlgViewModel(ol, SelectedFuturesAccount.Product_Name, SelectedFuturesAccount.AssetAccoName, SelectedFuturesAccount.ExchGroupName, order,configtype, projectMonitor.NowBaseDiff);
                ShowDialog<FutuExtensionOrderConfirmDlgView>(vm);
            }
            #endregion
            else
            {
                // Without confirmation the current spread is shown first, then the request is sent
                // by DoAddProjectMonitorOrder.
                Alert("当前价差：" + projectMonitor.NowBaseDiff);
                DoAddProjectMonitorOrder();
            }
        }
        /// <summary>
        /// Picks the base price (AskPrice1 for Order_Opponent, BidPrice1 for Order_Own, LastPrice
        /// otherwise), adds FutuPriceDeviation ticks of the near contract's Step_price, then clamps
        /// to the daily limits; for example an ask of 3500.0 with step 0.2 and deviation 3 gives
        /// 3500.6, cut to 3500.4 if that is the upper limit.
        /// </summary>
        double GetFutuPrice(FutuLevelRealTimeData futuData)
        {
            double orderPrice = 0;
            if (FutuPriceType.PriceTypeNo == (int)FutuPriceTypeEnum.Order_Opponent)
            {
                orderPrice = futuData.AskPrice1 + (SelectedNearContractCode.Step_price * FutuPriceDeviation);
            }
            else if (FutuPriceType.PriceTypeNo == (int)FutuPriceTypeEnum.Order_Own)
            {
                orderPrice = futuData.BidPrice1 + (SelectedNearContractCode.Step_price * FutuPriceDeviation);
            }
            else
            {
                orderPrice = futuData.LastPrice + (SelectedNearContractCode.Step_price * FutuPriceDeviation);
            }
            // A zero or near-zero upper limit is treated as absent, so no clamp is applied when
            // the quote carries none.
            if (orderPrice > futuData.UpperLimitPrice && futuData.UpperLimitPrice > 0.000001)
            {
                orderPrice = futuData.UpperLimitPrice;
            }
            // The lower clamp likewise applies only when a positive lower limit is present.
            if (orderPrice < futuData.LowerLimitPrice && futuData.LowerLimitPrice > 0)
            {
                orderPrice = futuData.LowerLimitPrice;
            }
            return orderPrice;
        }

        /// <summary>
        /// Builds the same request as the confirmation branch and sends it asynchronously with a
        /// 5000 timeout; a false return means the send itself failed, while the server's answer
        /// arrives in req_OnAddProjectMonitorOrderReceviedCallBack.
        /// </summary>
        private void DoAddProjectMonitorOrder()
        {
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_423DTO order = new ReqFuncpubL_19_423DTO(opt.CommonDTO);
            order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);
            order.co_no = opt.CommonDTO.opor_co_no;
            order.task_no = projectMonitor.TaskNo;
            order.order_qty = FutuQty;
            order.futu_price_type = FutuPriceType.PriceTypeNo;
            order.futu_offset_change = FutuPriceDeviation;
            order.hedge_type = projectMonitor.HedgeType;
            order.remark_info = "";
            string ret_error;
            bool ret = opt.TradeLogic.AsyncSend(order, out ret_error, req_OnAddProjectMonitorOrderReceviedCallBack, 5000);
            if (!ret)
            {
                LogHelper.Logger.Error("新增期货展期执行订单失败" + ret_error);
                Alert("新增期货展期执行订单失败" + ret_error);
            }
        }
        /// <summary>
        /// Detaches itself from the request first so the callback runs once per request, then
        /// reports success or logs and shows req.ErrorInfo.
        /// </summary>
        private void req_OnAddProjectMonitorOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnAddProjectMonitorOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                Alert("新增期货展期执行订单成功");
            }
            else
            {
                LogHelper.Logger.Error("新增期货展期执行订单失败" + req.ErrorInfo);
                Alert("新增期货展期执行订单失败" + req.ErrorInfo);
            }
        }
        #endregion

        #region IQuotaCallBack 成员
        /// <summary>
        /// Required by IQuotaCallBack; DoOK reads prices with GetLastQuotation, so nothing is done
        /// with the pushed quote here.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            
        }
        #endregion
    }
}

/*
 * Input view model for a multi-account option command screen. Init loads config, builds the
 * account model and the price and allocation choices, then switches on parameter publishing. After
 * that, each change of direction, price diff, price type, quantity type, volume, allocation type
 * or account selection is published as an OptionCalcParamChangedEventArgs through the event
 * aggregator. A full push is also stored in OptionSelectedOrderCenter. On submit, DoOrder reads
 * that center's computed rows for this client type and turns them into commands, and CommConfirm
 * confirms them, stamps a batch number and shows feedback. UnInit, or a stop-work event, saves
 * config and detaches the account handlers.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.NewDialogViewModel;
using WELVAVEX.Client.TradingInfo.TradingViewResource;
using Microsoft.Practices.Prism.PubSubEvents;
using Spire.Xls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TradeBase.Dialogs;
using TradeBase.Option.Model;
using DC = WELVAVEX.Client.DataCenter.DC;
using PubSubAggregator = WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace TradeBase
{
    public class MultiOptionCommInputViewModel : TradeBaseViewModel
    {
        #region 数据
        /// <summary>
        /// Backing field for PriceDiff, the change to the price that is published as
        /// args.PriceDiff.
        /// </summary>
        private int _priceDiff;

        private MultiAccountViewModel _AccountViewModel;
        /// <summary>
        /// 账户Model
        /// </summary>
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set { SetProperty(ref _AccountViewModel, value); }
        }

        private DateTime commandEndDate;
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value); }
        }

        private Telerik.Windows.Controls.InputMode timeInputMode;
        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value); }
        }

        /// <summary>
        /// 价格变化量
        /// </summary>
        public int PriceDiff
        {
            get { return _priceDiff; }
            set
            {
                // SetProperty's bool result gates the push, so assigning the value PriceDiff
                // already holds publishes nothing.
                var isChanged = SetProperty(ref _priceDiff, value);
                if (isChanged)
                {
                    OnPriceDiffChanged(isChanged);
                }
            }
        }
        /// <summary>
        /// Stays false until Init has finished; CalcParamChangedPush returns early while it is
        /// false, so setters run during construction and Init (Volume, PriceType, AllotTypeInfo)
        /// publish nothing.
        /// </summary>
        private bool _isInited;
        #endregion

        #region 构造、Init、UnInit

        /// <summary>
        /// The client type tags every published args object and order-center lookup; the config
        /// type selects which local config is loaded and saved.
        /// </summary>
        public MultiOptionCommInputViewModel()
        {
            _clientType = ClientType.ClientTypeGroupOptionSplitCommand;
            
            _configType = ConfigType.InputMultiOption;
            Volume = 0;
        }

        /// <summary>
        /// Order matters: base Init must load _localConfig before the account model, SetDefaultDir
        /// and InitPriceType read it, and _isInited is set last so only the closing All push goes
        /// out.
        /// </summary>
        public void Init(RadGridView gridview)
        {
            Subscribe();
            SetGridNameGridView(gridview);
            Init(_configType,false, false, ConfigType.GlobalConfig);
            string Date = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            // InitDate is read as digits yyyyMMdd (characters 0–3 year, 4–5 month, 6–7 day) and
            // the time is fixed at 15:00:00; a string shorter than eight digits makes Substring
            // throw.
            CommandEndDate = new DateTime(Int32.Parse(Date.Substring(0, 4)), Int32.Parse(Date.Substring(4, 2)), Int32.Parse(Date.Substring(6, 2)), 15, 0, 0);

            ////账户处理 
            this.AccountViewModel = new MultiAccountViewModel(new AccountViewParam
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = IsSelectBuy ? 1 : 2,
                AccountTypeList = new List<int> { 8, 7 },
                AccountGroupTypeList = new List<int> { 2 },
                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = false,
                SubPd = true, 
                IsCommand=true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : "",
                FilterData = PubSubAggregator.FilterData.ByClientType,
            });

            // Reads the group from the freshly built account model, so AccountGroupInfo must be
            // non-null at this point.
            GroupID = AccountViewModel.AccountGroupInfo.GroupID;

            // Both handlers republish the Accounts parameter; UnInit and ForceToSave detach them.
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.SetGridName(GridName, gridview);

            SetDefaultDir(_localConfig.Dir);

            InitPriceType();
            AllotTypeInfosInit();

            // Set just before the All push so that this push is the first that is not suppressed.
            _isInited = true;
            //更新参数
            CalcParamChangedPush(CalcParamChangedEnum.All);
        }

        /// <summary>
        /// Offers per-contract quantity or per-contract amount, then filters the list through
        /// GetVaildList; if the filter leaves it empty, ValidateControl blocks ordering.
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            List<OrderQtyTypeInfo> _qtytypeInfos = new List<OrderQtyTypeInfo>();
            _qtytypeInfos.Add(new OrderQtyTypeInfo("单合约数量", (int)QtyTypeEnum.QtyType_Amt));
            _qtytypeInfos.Add(new OrderQtyTypeInfo("单合约金额", (int)QtyTypeEnum.QtyType_Mny));
            _qtytypeInfos = SystemFunctionCenter.Instance.GetVaildList(_qtytypeInfos, true);
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(_qtytypeInfos);

        }

        /// <summary>
        /// Only one allocation choice exists, tagged with the QtyType_Amt value, and it is selected
        /// at once as the default.
        /// </summary>
        protected override void AllotTypeInfosInit()
        {
            List<OrderQtyTypeInfo> _qtytypeInfos = new List<OrderQtyTypeInfo>();
            _qtytypeInfos.Add(new OrderQtyTypeInfo("平均分配", (int)QtyTypeEnum.QtyType_Amt));
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(_qtytypeInfos);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
        }
        /// <summary>
        /// 价格类型
        /// </summary>
        protected override void InitPriceType()
        {
            // The ParamTag values 0, 31 and 32 are what CalcParamChangedPush publishes as
            // args.PriceType.
            PriceTypes.Add(new ParamNameValue("最新价", "0", 0));
            PriceTypes.Add(new ParamNameValue("对手价", "31", 31));
            PriceTypes.Add(new ParamNameValue("本方价", "32", 32));
            // The saved price type is selected only if one of the three tags matches it; otherwise
            // the first entry (tag 0) is used.
            int pricetype = _localConfig.InputPriceType;
            if (PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype) != null)
            {
                PriceType = PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype);
            }
            else
            {
                PriceType = PriceTypes.FirstOrDefault();
            }
        }

        protected override void Subscribe()
        {
            // A stop-work event triggers ForceToSave; UnSubscribe must detach the same two
            // handlers.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Subscribe(OnAccountSetChanged);
        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Unsubscribe(OnAccountSetChanged);
        }

        #endregion

        private void SetGridNameGridView(RadGridView gridview)
        {
            gridView = gridview;
        }

        /// <summary>
        /// 试算参数变化推送
        /// </summary>
        /// <param name="paramType"></param>
        private void CalcParamChangedPush(CalcParamChangedEnum paramType = CalcParamChangedEnum.All)
        {
            // Returns before Init completes.
            if (!_isInited) return;
            OptionCalcParamChangedEventArgs args = new OptionCalcParamChangedEventArgs();
            args.ClientType = _clientType;
            args.ParamType = paramType;
            // Direction is encoded as 1 for buy and 2 otherwise, the same encoding given to the
            // account model.
            args.ContrcDir = IsSelectBuy ? 1 : 2;
            if (PriceType != null) args.PriceType = PriceType.ParamTag;
            args.PriceDiff = PriceDiff;
            if (QtyTypeInfo != null) args.QtyType = QtyTypeInfo.Qty_type;
            // Volume is read through .Value, so it must hold a value here; the constructor sets it
            // to 0.
            args.Volume = (double)Volume.Value;
            if (AllotTypeInfo != null) args.AllotType = AllotTypeInfo.Qty_type;
            if (AccountViewModel != null&& AccountViewModel.Accounts!=null)
            {
                // Only accounts the user has ticked are sent, and a selection of none gives an
                // empty list.
                args.Accounts= AccountViewModel.Accounts.Where(o=>o.IsSelect).ToList();
            }
            EventAggregator.GetEvent<PubSubEvent<OptionCalcParamChangedEventArgs>>().Publish(args);
            // Partial updates are only published; only a full push replaces the args stored in the
            // order center for this client type.
            if (paramType == CalcParamChangedEnum.All)
            {
                OptionSelectedOrderCenter.GetInstance().SetOptionCalcParamChangedArgs(_clientType, args);
            }
            
        }

        /// <summary>
        /// The subscription is kept but the handler has no effect.
        /// </summary>
        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
        }
        #region 用户操作

        /// <summary>
        /// Opens the parameter dialog; only an explicit true result reloads the config and
        /// broadcasts OnParamChangedEventArgs for this client type.
        /// </summary>
        public override void DoSetParam()
        {
            var viewModel = new MultiOptionOrderParamDlgViewModel(_configType);
            var result = ShowDialog<MultiOptionCommParamDlgView>(viewModel, null);
            if (result.HasValue && result == true)
            {
                ReLoadViewByConfigChange();
            }
        }

        private void ReLoadViewByConfigChange()
        {
            LoadConfig(_configType);
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs
            {
                ClientType = _clientType
            });
        }
        /// <summary>
        /// Returns true when ordering must be blocked and false when all checks pass; missing group
        /// or account data is only logged, while a missing quantity or allocation strategy also
        /// shows an alert queued on the dispatcher.
        /// </summary>
        public override bool ValidateControl()
        {
            if (AccountViewModel.AccountGroupInfo == null)
            {
                LogHelper.Logger.Debug("账户组信息为空！");
                return true;
            }
            if (AccountViewModel.Accounts == null)
            {
                LogHelper.Logger.Debug("账户显示为空！");
                return true;
            }
            if (QtyTypeInfo == null || QtyTypeInfos == null || QtyTypeInfos.Count == 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("未设置数量策略，无法下达订单");
                }));
                return true;
            }
            if (AllotTypeInfo == null || AllotTypeInfos == null || AllotTypeInfos.Count == 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("未设置分配策略，无法下达订单");
                }));
                return true;
            }
            return false;
        }

        /// <summary>
        /// 提交
        /// </summary>
        public override void DoOK()
        {
            // Disables the order button for the duration of DoOrder; CleanAfterOrder also
            // re-enables it on the success path.
            IsOrderEnable = false;
            LogHelper.Logger.Debug("期权多账户交易下单开始");
            DoOrder();
            IsOrderEnable = true;
        }

        /// <summary>
        /// 下单
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();
            // These rows are the order center's per-account, per-contract results computed from
            // the pushed parameters for this client type.
            List<OptionOrderShowInfo> lst = OptionSelectedOrderCenter.GetInstance().GetOrderData(_clientType);
            List<StockCommandInfoRsp> sendlist = new List<StockCommandInfoRsp>();
            foreach (OptionOrderShowInfo order in lst)
            {
                // Rows with quantity or price below 1e-06, which covers zero and negatives, are
                // dropped rather than sent.
                if (order.Qty < 1e-06 
                    || order.Price < 1e-06) continue;
                StockCommandInfoRsp optionCommand = new StockCommandInfoRsp();
                optionCommand.Product_No = order.ProductNo;
                optionCommand.Product_Name = order.ProductName;
                optionCommand.AssetAccoNo = order.AssetAccoNo;
                optionCommand.AssetAccoName = order.AssetAccoName;
                optionCommand.Exch_group_No = order.ExchGroupNo;
                optionCommand.ExchGroupName = order.ExchGroupName;
                optionCommand.StockCodeNo = order.ContrcCodeNo;
                optionCommand.StockCode = order.ContrcCode;
                optionCommand.StockName = order.ContrcName;
                optionCommand.Exchange_no = order.ExchNo;
                optionCommand.Command_dir = order.OrderDir;
                optionCommand.ContrcDir = order.ContrcDir;
                // Every command carries the fixed operation way "91".
                optionCommand.Command_oper_way = "91";

                optionCommand.Limit_price = order.Price;

                // Quantity is truncated to a whole number and the amount uses the truncated value:
                // price 0.25 with qty 10.7 gives qty 10 and amount 2.5.
                optionCommand.Command_qty = (long)order.Qty;
                optionCommand.Command_amt = optionCommand.Limit_price * optionCommand.Command_qty;

                // The executor is the current operator's number only when the system requires a
                // trader; otherwise 0.
                optionCommand.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? AccountViewModel.OperatorInfo.OperatorNo : 0;
                // Begin date and time are both sent as 0.
                string command_begin_date = "0";
                string command_begin_time = "0";
                optionCommand.Command_begin_date = Int32.Parse(command_begin_date);
                optionCommand.Command_begin_time = Int32.Parse(command_begin_time);
                string command_end_date = CommandEndDate.ToString("yyyyMMdd");
                string command_end_time = CommandEndDate.ToString("HHmmss");
                // On a PB system the end date is the operator's InitDate; otherwise it is
                // CommandEndDate, and the end time comes from CommandEndDate as HHmmss, so the
                // default 15:00:00 gives 150000.
                optionCommand.Command_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Int32.Parse(command_end_date);
                optionCommand.Command_end_time = Int32.Parse(command_end_time);

                // Hedge type is fixed at 1 for every command.
                optionCommand.HedgeType = 1;
                sendlist.Add(optionCommand);
            }
            // CommConfirm's result is not used here.
            CommConfirm(sendlist);
        }

        public bool CommConfirm(List<StockCommandInfoRsp> sendList)
        {
            // With nothing to send, an alert is shown synchronously and no batch number is taken.
            if (sendList.Count == 0)
            {
                Dispatcher.Invoke(new Action(() => Alert("没有可下达的指令！")));
                return false;
            }

            // When confirmation before sending is enabled, a cancelled or closed dialog returns
            // false before any batch number is allocated.
            if (_localConfig.BeforConfirm)
            {
                var viewModel = new DlgMultiCodeCommConfirmViewModel();
                viewModel.CallType = _configType;
                viewModel.ShowConfirm(sendList);

                var result = ShowDialog<DlgMultiCodeCommConfirmView>(viewModel, null);
                if (result == null || result == false)
                {
                    LogHelper.Logger.Warn("下达确认框时取消");
                    return false;
                }
            }

            // One batch number is fetched and shared by every command in this submission.
            int batchNum = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.NoType_Option_Command);
            foreach (StockCommandInfoRsp item in sendList)
            {
                item.Batch_no = batchNum;
            }
            SendOrder(sendList);
            CleanAfterOrder();
            return true;
        }
        /// <summary>
        /// Builds the feedback view model from the commands and the current success and fail
        /// counts; the dialog is shown only when AfterConfirm is set.
        /// </summary>
        private void SendOrder(List<StockCommandInfoRsp> sendList)
        {
            var viewModel = new LDStockCommandSumHintViewModel();
            viewModel.Header = "指令下达反馈";
            viewModel.IsStock = false;
            viewModel.ShowCommandInfos(sendList, this.SuccessCount, this.FailCount);
            if (_localConfig.AfterConfirm)
                ShowDialog<LDStockCommandSumHintView>(viewModel, null);
        }

        /// <summary>
        /// Resetting PriceDiff goes through its setter, so a nonzero diff cleared here also
        /// publishes a PriceDiff change; the volume reset runs through the base handling of Volume.
        /// </summary>
        protected override void CleanAfterOrder()
        {
            IsOrderEnable = true;
            if (_localConfig.CleanPrice)
            {
                PriceDiff = 0;
            }
            if (_localConfig.CleanQty)
            {
                Volume = 0;
            }
        }

        /// <summary>
        /// Runs on the stop-work event: uninitialises the account model, saves both configs and
        /// detaches the account handlers, but leaves the aggregator subscriptions in place.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            this.AccountViewModel.UnInit();
            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);
            this.AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
        }

        public override void F5Refresh()
        {
            base.F5Refresh();
        }

        /// <summary>
        /// Unsubscribes first so that no stop-work event triggers ForceToSave while teardown is in
        /// progress, then saves the view config before the input config.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
            this.AccountViewModel.UnInit();
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            this.AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
        }
        #endregion

        #region  指令参数修改响应

        /// <summary>
        /// 方向发生改变时
        /// </summary>
        /// <param name="dir"></param>
        protected override void OnDirChanged(int dir)
        {
            // The base class handles the direction first, so the push reads the updated
            // IsSelectBuy.
            base.OnDirChanged(dir);
            CalcParamChangedPush(CalcParamChangedEnum.ContrcDir);
        }

        /// <summary>
        /// 价格偏差发生改变时
        /// </summary>
        /// <param name="isChanged"></param>
        private void OnPriceDiffChanged(bool isChanged)
        {
            CalcParamChangedPush(CalcParamChangedEnum.PriceDiff);
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);
            CalcParamChangedPush(CalcParamChangedEnum.PriceType);

        }


        /// <summary>
        /// Ticks or unticks all accounts in the account model, then republishes the selection.
        /// </summary>
        public void SetAllCheck(bool? isChecked)
        {
            AccountViewModel.SetAllCheck(isChecked);
            CalcParamChangedPush(CalcParamChangedEnum.Accounts);
        }

        /// <summary>
        /// Publishes only when the account model reports that the group really changed.
        /// </summary>
        public void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            if (isChanged)
            {
                CalcParamChangedPush(CalcParamChangedEnum.Accounts);
            }

        }
        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            //普通交易没有例外处理，账户调整重新分
            CalcParamChangedPush(CalcParamChangedEnum.Accounts);
        }
        
        /// <summary>
        /// A null type returns at once; quantity in lots uses whole steps with unit 手, while amount
        /// allows two decimals with unit 万元, and both have no practical upper limit.
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            if (qtytype == null)
                return;
            if (isChanged)
            {
                if ((int)QtyTypeEnum.QtyType_Amt == qtytype.Qty_type)
                {
                    VolumeStepValue = 1;
                    VolumeDecimal = 0;
                    VolumeMaxnum = long.MaxValue;
                    VolumeUnit = "手";
                }
                else
                {
                    VolumeStepValue = 1;
                    VolumeDecimal = 2;
                    VolumeMaxnum = long.MaxValue;
                    VolumeUnit = "万元";
                }
                CalcParamChangedPush(CalcParamChangedEnum.QtyType);
            }
        }

        /// <summary>
        /// Publishes only on a real change of the volume.
        /// </summary>
        public override void OnVolumeChanged(bool isChanged, double value)
        {
            if (isChanged)
            {
                CalcParamChangedPush(CalcParamChangedEnum.Volume);
            }
        }

        /// <summary>
        /// Base handling runs first, then only a real change is published.
        /// </summary>
        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            if (isChanged)
            {
                CalcParamChangedPush(CalcParamChangedEnum.AllotType);
            }
        }
        #endregion

    }
}

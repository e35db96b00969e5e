/*
 * Backs a basket-order entry panel for one account: it loads accounts, baskets and the operators
 * of the chosen account's exchange group, and exposes direction, quantity type, amount, volume and
 * end-date settings for binding. Accounts come from the in-stock account data center at
 * construction and as updates arrive. Baskets come from an asynchronous trade request whose
 * callback rebuilds the list on the dispatcher. Choosing buy, sell or target ratio sets Order_Dir,
 * which rebuilds the quantity-type choices and selects the first; that selection copies its limits
 * into the volume fields. Other components are reached only through the event aggregator: the
 * whole view model is published as a message, and compute and OK requests go out as separate
 * argument types.
 */
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// Reports validation through a per-column error dictionary exposed by the IDataErrorInfo
    /// indexer.
    /// </summary>
    public class SingleAccountTemplateBasketCommandViewModel : LDViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Stays false until the constructor has run Init, so AccountInfo's setter does not publish
        /// while the first account is being assigned.
        /// </summary>
        private bool isLoaded = false;

        public SingleAccountTemplateBasketCommandViewModel()
        {
            isLoaded = false;
            // Incoming info messages replace RealTimeData with the quote data they carry.
            EventAggregator.GetEvent<PubSubEvent<SingleAccountTemplateBasketCommandInfoViewMode>>().Subscribe(SetRealTimeDataInfos);
            // Account updates can arrive outside the UI thread; the handler marshals onto the
            // dispatcher before touching the bound collection.
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InStockAccountDataCenter_OnAccountUpdated;
            QtyCalcCommand = new DelegateCommand(QtyCalc);
            RiskCalcCommand = new DelegateCommand(DoRiskCalc);
            OKCommand = new DelegateCommand(DoOK);
            SetParamCommand = new DelegateCommand(DoSetParam);
            RefreshCommand = new DelegateCommand(DoRefresh);
            // Init runs after the commands exist and before isLoaded is set. BasketInit inside it
            // only starts a request, so the basket list is filled later by the callback.
            Init();
            isLoaded = true;        
        }

        /// <summary>
        /// Adds the account only if no entry has the same product, exchange group and asset account
        /// numbers; an existing entry is left in place, not replaced.
        /// </summary>
        void InStockAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            // Queued on the dispatcher because AccountInfos and AccountInfo are bound to the view.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var temp = AccountInfos.FirstOrDefault(p => p.Product_No == obj.Product_No
                    && p.Exch_group_No == obj.Exch_group_No
                    && p.AssetAccoNo == obj.AssetAccoNo);
                if (temp == null)
                {
                    AccountInfos.Add(obj);
                }
                // An AssetAccoNo of 0 is treated as no real selection (such as the placeholder
                // from AccountInit), so the incoming account object becomes the selection.
                if (AccountInfo.AssetAccoNo == 0)
                {
                    AccountInfo = obj;
                }
            }));
        }

        private void SetRealTimeDataInfos(SingleAccountTemplateBasketCommandInfoViewMode obj)
        {
            RealTimeData = obj.RealTimeData;
        }

        #region 基础数据、事件相关变量和方法
        /// <summary>
        /// Order matters: AccountInit assigns AccountInfo, whose setter reads BasketInfo. Because
        /// the basket callback has not run yet, BasketInfo's getter supplies a blank BasketModel,
        /// so no message is published.
        /// </summary>
        public void Init()
        {
            BaseDateInit();
            BasketInit();
            AccountInit();
        }
        /// <summary>
        /// Uses a date-time picker on PB systems and a date-only picker otherwise, then defaults
        /// the command end date to 15:00 on the operator's init date.
        /// </summary>
        public void BaseDateInit()
        {
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DatePicker;
            }
            var operators = OperatorManager.Instance.GetOperatorInfo();
            // InitDate is read as an eight-digit string: characters 0–3 give the year, 4–5 the
            // month and 6–7 the day. A shorter value makes Substring throw.
            var initdate = operators.InitDate.ToString();
            // Writes the field directly, so no CommandEndDate change notification is raised here.
            commandEndDate = new DateTime(
                int.Parse(initdate.Substring(0, 4)),
                int.Parse(initdate.Substring(4, 2)),
                int.Parse(initdate.Substring(6, 2)), 15, 0, 0);
        }

        /// <summary>
        /// 账户相关
        /// </summary>
        public void AccountInit()
        {
            // Refills AccountInfos from the data center and selects the first entry.
            if (AccountInfos.Count > 0)
            {
                AccountInfos.Clear();
            }
            var accountList = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            foreach (var item in accountList)
            {
                AccountInfos.Add(item);
            }
            // FirstOrDefault gives null on an empty list, and the setter ignores null. At
            // construction accountInfo is still null, so an empty list reaches the placeholder
            // branch below.
            AccountInfo = AccountInfos.FirstOrDefault();
            if (AccountInfo == null)
            {
                // The placeholder carries only the prompt text as its group name, so the view
                // always has an entry to show.
                var account = new AccountModel();
                account.ExchGroupName = "请选择";
                AccountInfos.Add(account);
                AccountInfo = account;
            }
        }

        private ObservableCollection<AccountModel> accountInfos = new ObservableCollection<AccountModel>();
        public ObservableCollection<AccountModel> AccountInfos
        {
            get { return accountInfos; }
            set
            {
                SetProperty(ref accountInfos, value, "AccountInfos");
            }
        }

        /// <summary>
        /// Refresh reloads only the basket list; accounts and the operator list are kept.
        /// </summary>
        public void DoRefresh()
        {
            BasketInit();
        }
        //篮子信息
        public void BasketInit()
        {
            // Builds a basket-query request from the operator's common DTO and resolves its menu
            // number from the function code. It waits 500 ms on the calling thread, then sends
            // asynchronously with a timeout argument of 5000; results arrive in
            // req_OnReceviedCallBack.
            var operators = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFunctdsecuL_1_14DTO(operators.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_count = -1;
            Thread.Sleep(500);
            string strerr;
            operators.TradeLogic.AsyncSend(req, out strerr, req_OnReceviedCallBack, 5000);
        }

        private void req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself first so the request does not invoke this handler again.
            req.OnReceviedCallBack -= req_OnReceviedCallBack;
            // On failure nothing changes and the previous basket list stays.
            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_14Model> models = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                List<BasketModel> temp = new List<BasketModel>();
                // The list always starts with a placeholder of BasketId 0; DoOK and AccountInfo's
                // setter treat that id as no basket chosen.
                BasketModel item = new BasketModel();
                item.BasketId = 0;
                item.BasketName = "请选择";
                temp.Add(item);
                var operators = OperatorManager.Instance.GetOperatorInfo();
                foreach (var t in models)
                {
                    // Baskets with status "2" are left out.
                    if (t.basket_status != "2")
                    {
                        // Baskets with is_public 2 are kept only when their operator number equals
                        // the current operator's.
                        if (t.is_public == 2)
                        {
                            if (t.opor_no != operators.CommonDTO.operator_no)
                            {
                                continue;
                            }
                        }
                        item = new BasketModel();
                        item.BasketName = t.basket_name;
                        item.BasketId = t.basket_id;
                        item.BasketStatus = t.basket_status;
                        item.CompoCount = t.compos_count;
                        item.Ispublic = t.is_public;
                        item.OporNo = t.opor_no;
                        item.WeightType = t.weight_type;
                        temp.Add(item);
                    }
                }
                // The collection is replaced on the dispatcher. Selecting its first entry restores
                // the placeholder as the selection, which also resets direction to buy through
                // BasketInfo's setter.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    BasketInfos = new ObservableCollection<BasketModel>(temp);
                    BasketInfo = BasketInfos.FirstOrDefault();
                }));
            }
        }

        private ObservableCollection<BasketModel> basketInfos = new ObservableCollection<BasketModel>();
        public ObservableCollection<BasketModel> BasketInfos
        {
            get { return basketInfos; }
            set
            {
                SetProperty(ref basketInfos, value, "BasketInfos");
            }
        }

        private AccountModel accountInfo;
        public AccountModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                // Ignores null and the same instance. Otherwise it rebuilds OperatorInfos from the
                // exchange-group entries whose number matches the account's group and selects the
                // first operator (null if there are none).
                if (value != null && accountInfo != value)
                {
                    OperatorInfos.Clear();
                    foreach (var item in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
                    {
                        if (item.exch_group_no == value.Exch_group_No)
                        {
                            foreach (var t in item.OperatorInfoDatas)
                            {
                                OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = t.OperatorNo, Operator_name = t.Operator_name });
                            }
                        }
                    }
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                    // Stored after the operator list is rebuilt, so when the AccountInfo change is
                    // raised the operators already match it.
                    SetProperty(ref accountInfo, value, "AccountInfo");
                    // isLoaded keeps this quiet during construction, and BasketId 0 is the
                    // placeholder basket.
                    if (BasketInfo.BasketId != 0 && isLoaded)
                    {
                        PublishMessage("");
                    }
                }
            }
        }

        /// <summary>
        /// The getter never returns null: a blank BasketModel is created on read when none is set,
        /// so DoOK, Order_Dir and AccountInfo can read BasketId and WeightType directly.
        /// </summary>
        private BasketModel _BasketInfo;
        public BasketModel BasketInfo
        {
            get
            {
                if (_BasketInfo == null)
                {
                    _BasketInfo = new BasketModel();
                }
                return _BasketInfo;
            }
            set
            {
                    // Each assignment, even of the same basket, resets the direction to buy.
                    // SetProperty runs first so Order_Dir sees the new basket's WeightType.
                    // Clearing IsAimRatio re-enables the quantity type, IsSelectBuy sets Order_Dir
                    // to 1, and IsSelectSell is then cleared.
                    SetProperty(ref _BasketInfo, value, "BasketInfo");
                    IsAimRatio = false;
                    IsSelectBuy = true;
                    IsSelectSell = false;
                    // Weight-type 1 baskets hide the target-ratio option; any other type, or a
                    // null basket, shows it.
                    if (value != null && value.WeightType == 1)
                    {
                        IsAimRatioVisibility = Visibility.Collapsed;                        
                        
                    }else{
                        IsAimRatioVisibility = Visibility.Visible;
                    }
            }
        }

        /*****篮子成分股********/
        private ObservableCollection<ComposStockModel> composStockInfos = new ObservableCollection<ComposStockModel>();
        public ObservableCollection<ComposStockModel> ComposStockInfos
        {
            get { return composStockInfos; }
            set
            {
                if (composStockInfos != value)
                {
                    SetProperty(ref composStockInfos, value, "ComposStockInfos");
                }
            }
        }

        /// <summary>
        /// 数量类型
        /// </summary>
        private List<OrderQtyTypeInfo> orderQtyTypelist = new List<OrderQtyTypeInfo>();
        private OrderQtyTypeInfo qtyTypeInfo;
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set
            {
                // Copies the chosen type's unit, maximum, minimum, step, decimals and initial
                // volume into the volume fields. Volume is set last, so any compute request it
                // triggers runs with the new limits in place.
                SetProperty(ref qtyTypeInfo, value, "QtyTypeInfo");
                if (value != null)
                {
                    VolumeUnit = value.VolumeUnit;
                    VolumeMaxnum = value.VolumeMaxnum;
                    VolumeMinimum = value.VolumeMinimum;
                    VolumeStepValue = value.VolumeStepValue;
                    VolumeDecimal = value.VolumeDecimal;
                    Volume = (double)value.Volume;
                }
            }
        }

        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get
            {
                // A null collection is replaced by an empty one, so bindings always get a list.
                if (qtyTypeInfos == null)
                {
                    qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
                }
                return qtyTypeInfos;
            }
            set
            {
                SetProperty(ref qtyTypeInfos, value, "QtyTypeInfos");
            }
        }

        private double? commandAmount = 0;
        public double? CommandAmount
        {
            get { return commandAmount; }
            set
            {
                // Only a non-null new value is stored and checked.
                if (value.HasValue)
                {
                    SetProperty(ref commandAmount, value, "CommandAmount");
                    // Checked on every non-null assignment, even when the amount is unchanged.
                    CheckCommandAmountSurpassAvailable((double)value); 
                }
        }
        }

        /// <summary>
        /// Returns true and shows an alert only for a buy whose amount exceeds
        /// AccountInfo.Available. For example, with Available 50000 and amount 60000, buy alerts
        /// and returns true; sell or target ratio returns false.
        /// </summary>
        private bool CheckCommandAmountSurpassAvailable(double _commandAmount)
        {
            //可用资金
            if (_commandAmount > AccountInfo.Available)
            {
                if (IsSelectBuy)
                {
                    Alert("交易金额大于可用资金");
                   
                    return true;
                }                
            }
            return false;    
        }

        private double? volume = 0;
        public double? Volume
        {
            get { return volume; }
            set
            {
                // Null is stored as 0, so Volume never holds null after a set.
                if (!value.HasValue)
                {
                    value = 0;
                }
                // volume holds a value here because the field starts at 0 and null assignments
                // become 0.
                double oldVolume = volume.Value;
                if (volume != value)
                {
                    SetProperty(ref volume, value, "Volume");
                }
                // A compute request goes out only when the value really changes. For example, 0 to
                // 200 publishes one, 200 to 200 does not, and null over an old 0 does not.
                if (oldVolume != value)
                {
                    DoCompute();
                }
            }
        }

        /// <summary>
        /// Defaults to a step of 100 until a quantity type supplies its own.
        /// </summary>
        private double volumeStepValue = 100;
        private string volumeUnit;
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set
            {
                SetProperty(ref volumeUnit, value, "VolumeUnit");
            }
        }
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set
            {
                SetProperty(ref volumeStepValue, value, "VolumeStepValue");
            }
        }
        private int volumeDecimal;
        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set
            {
                SetProperty(ref volumeDecimal, value, "VolumeDecimal");
            }
        }


        private double? volumeMaxnum = 0;
        public double? VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set
            {
                // Null is stored as 0.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref volumeMaxnum, value, "VolumeMaxnum");
            }
        }

        private double? _VolumeMinimum = 0;
        public double? VolumeMinimum
        {
            get { return _VolumeMinimum; }
            set
            {
                // Null is stored as 0.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _VolumeMinimum, value, "VolumeMinimum");
            }
        }
        private bool _BasketEnabled = true;
        public bool BasketEnabled
        {
            get { return _BasketEnabled; }
            set
            {
                SetProperty(ref _BasketEnabled, value, "BasketEnabled");
            }
        }

        private bool qtyTypeEnabled = true;
        public bool QtyTypeEnabled
        {
            get { return qtyTypeEnabled; }
            set
            {
                SetProperty(ref qtyTypeEnabled, value, "QtyTypeEnabled");
            }
        }

        private int order_dir;
        //委托方向
        public int Order_Dir
        {//1 买 2 卖 3 目标比
            get { return order_dir; }
            set
            {
                // The previous direction is kept for the target-ratio test below.
                var temp = order_dir;
                SetProperty(ref order_dir, value, "Order_Dir");
                // The choices are rebuilt on every assignment. The basket-count entry is always
                // first, and the filters below pick entries by weight_type and Qty_type.
                orderQtyTypelist.Clear();
                orderQtyTypelist.Add(new OrderQtyTypeInfo("篮子个数", 1, 1, "个", 9999, 1, 1, 0, new Nullable<double>(0)));
                if (value == 1)//买入
                {
                    // For a buy with nonzero available funds, the total-amount entry is built with
                    // the account's available funds in place of double.MaxValue.
                    if (AccountInfo.Available != 0)
                    {
                        orderQtyTypelist.Add(new OrderQtyTypeInfo("篮子净值比例", 2, 2, "%", 100, 0.01, 1, 0, new Nullable<double>(0)));
                        orderQtyTypelist.Add(new OrderQtyTypeInfo("篮子总金额", 3, 2, "元", (double)AccountInfo.Available, 0, 10000, 2, new Nullable<double>(0)));
                    }
                    else
                    {
                        orderQtyTypelist.Add(new OrderQtyTypeInfo("篮子净值比例", 2, 2, "%", 100, 0.01, 1, 0, new Nullable<double>(0)));
                        orderQtyTypelist.Add(new OrderQtyTypeInfo("篮子总金额", 3, 2, "元", double.MaxValue, 0, 10000, 2, new Nullable<double>(0)));
                    }
                }
                else
                {
                    orderQtyTypelist.Add(new OrderQtyTypeInfo("篮子净值比例", 2, 2, "%", 100, 0.01, 1, 0, new Nullable<double>(0)));
                    orderQtyTypelist.Add(new OrderQtyTypeInfo("篮子总金额", 3, 2, "元", double.MaxValue, 0, 10000, 2, new Nullable<double>(0)));
                }
                orderQtyTypelist.Add(new OrderQtyTypeInfo("可用比例", 4, 2, "%", 100, 0.01, 1, 0, new Nullable<double>(0)));
                // Weight-type 1 baskets get only weight_type 1 entries. A weight-type 2 basket
                // switching into target ratio (old direction not 3, new 3) loses the Qty_type 4
                // entry. Every other case gets all weight_type 2 entries, including setting 3
                // again when it is already 3.
                if (BasketInfo.WeightType == 1)
                {
                    /*** 权重类篮子 ***/
                    QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(orderQtyTypelist.Where(o => o.weight_type == 1));
                }
                else if (BasketInfo.WeightType == 2 && temp != 3 && value == 3)
                {
                    /*** 数量类篮子 ***/
                    QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(orderQtyTypelist.Where(o => o.weight_type == 2 && o.Qty_type != 4));
                }
                else
                {
                    /*** 数量类篮子 ***/
                    QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(orderQtyTypelist.Where(o => o.weight_type == 2));
                }

                // Selecting the first entry copies its limits into the volume fields; the view
                // model is then published so subscribers see the new direction.
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
                PublishMessage("");
            }
        }

        private Style _ButtonStyle;
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                SetProperty(ref _ButtonStyle, value, "ButtonStyle");
            }
        }

        private Style backgroundBrush;
        //stocklistbox 背景色
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                SetProperty(ref backgroundBrush, value, "BackgroundBrush");
            }
        }

        private bool isSelectBuy;
        public bool IsSelectBuy
        {
            get { return isSelectBuy; }
            set
            {
                SetProperty(ref isSelectBuy, value, "IsSelectBuy");
                // True switches to direction 1 with buy styling; false changes only the flag.
                if (value)
                {
                    Order_Dir = 1;
                    BackgroundBrush = LDStyle.BuyBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                }
            }
        }

        private bool isSelectSell;
        public bool IsSelectSell
        {
            get { return isSelectSell; }
            set
            {
                SetProperty(ref isSelectSell, value, "IsSelectSell");
                // True applies sell styling and then direction 2; false changes only the flag.
                if (value)
                {
                    BackgroundBrush = LDStyle.SellBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                    Order_Dir = 2;
                }
            }
        }

        private bool isAimRatio;
        public bool IsAimRatio
        {
            get { return isAimRatio; }
            set
            {
                SetProperty(ref isAimRatio, value, "IsAimRatio");
                // True selects direction 3 with target styling. Either way, the quantity-type
                // selector is enabled only while this is false.
                if (value)
                {
                    BackgroundBrush = LDStyle.TargetBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("GoalButtonStyle");
                    Order_Dir = 3;
                }
                QtyTypeEnabled = !value;
            }
        }

        private Visibility _IsAimRatioVisibility;
        public Visibility IsAimRatioVisibility
        {
            get { return _IsAimRatioVisibility; }
            set
            {
                if (_IsAimRatioVisibility != value)
                {
                    SetProperty(ref _IsAimRatioVisibility, value, "IsAimRatioVisibility");

                }
            }
        }

        #endregion

        #region 用于按钮相关事件
        private ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get { return refreshCommand; }
            set
            {
                SetProperty(ref refreshCommand, value, "RefreshCommand");
            }
        }

        private ICommand qtyCalcCommand;
        public ICommand QtyCalcCommand
        {
            get { return qtyCalcCommand; }
            set
            {
                SetProperty(ref qtyCalcCommand, value, "QtyCalcCommand");
            }
        }
        /// <summary>
        /// Sends the same compute request that a volume change sends.
        /// </summary>
        private void QtyCalc()
        {
            DoCompute();
        }

        private ICommand okCommand;
        public ICommand OKCommand
        {
            get { return okCommand; }
            set
            {
                SetProperty(ref okCommand, value, "OKCommand");
            }
        }

        public void DoOK()
        {
            // BasketId 0 is the placeholder, so the user is asked to pick a basket and nothing is
            // published.
            if (BasketInfo.BasketId == 0)
            {
                Alert("请选择篮子");
                return;
            }
            else
            {
                // The OK argument is empty; handling is left to its subscribers.
                EventAggregator.GetEvent<PubSubEvent<SingleAccountTemplateBasketCommandOKViewModelArgs>>().Publish(new SingleAccountTemplateBasketCommandOKViewModelArgs());
            }

        }

        public void DoCompute()
        {
            // The compute argument carries no data from this view model.
            EventAggregator.GetEvent<PubSubEvent<SingleAccountTemplateBasketCommandComputeViewModelArgs>>().Publish(new SingleAccountTemplateBasketCommandComputeViewModelArgs());
        }

        public ICommand RiskCalcCommand
        {
            get { return riskCalcCommand; }
            set
            {
                SetProperty(ref riskCalcCommand, value, "RiskCalcCommand");
            }
        }
        private ICommand riskCalcCommand;
        private void DoRiskCalc()
        {
            // Only shows an alert with the risk-trial text.
            Alert("风险试算");
        }

        public ICommand SetParamCommand
        {
            get { return setParamCommand; }
            set
            {
                SetProperty(ref setParamCommand, value, "SetParamCommand");
            }
        }
        private ICommand setParamCommand;
        private void DoSetParam()
        {
            // Opens the parameter dialog modally with a new dialog view model.
            SingleAccountTemplateBasketCommandParamDlgViewModel dlgViewModel = new SingleAccountTemplateBasketCommandParamDlgViewModel();
            bool? dialogResult = ShowDialog<SingleAccountTemplateBasketCommandParamDlgView>(dlgViewModel, null);
            // Only an explicit true result publishes the view model; false and null are ignored.
            if (dialogResult.GetValueOrDefault() == true)
            {
                PublishMessage("");
            }
        }
        #endregion


        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get
            {
                return operatorInfos;
            }
            set
            {
                SetProperty(ref operatorInfos, value, "OperatorInfos");
            }
        }

        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                SetProperty(ref _operatorInfo, value, "OperatorInfo");
            }
        }

        private System.DateTime commandEndDate;
        public System.DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref commandEndDate, value, "CommandEndDate");

            }
        }

        private OperatorInfoModel _operatorInfo;

        private Telerik.Windows.Controls.InputMode timeInputMode;
        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set
            {
                SetProperty(ref timeInputMode, value, "TimeInputMode");
            }
        }

        private void PublishMessage(string propertyName)
        {
            // Publishes this instance itself as the payload, so subscribers read its current state
            // directly.
            EventAggregator.GetEvent<PubSubEvent<SingleAccountTemplateBasketCommandViewModel>>().Publish(this);
        }

        public StockRealTime _realTimeData;
        /// <summary>
        /// 实时行情数据
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                SetProperty(ref _realTimeData, value, "RealTimeData");
            }
        }

        #region IDataErrorInfo 成员

        public string Error
        {
            get
            {
                // The object-level error is always empty; errors are reported per column through
                // the indexer.
                return "";
            }
        }

        readonly IDictionary<string, string> errors = new Dictionary<string, string>();
        public string this[string columnName]
        {
            get
            {
                // A column without an entry yields null, which IDataErrorInfo treats as no error.
                // The setter adds or overwrites one column's message.
                if (errors.ContainsKey(columnName))
                {
                    return errors[columnName];
                }
                return null;
            }
            set
            {
                errors[columnName] = value;
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        private void Validate()
        {
            // A null Volume records an error for the Volume column and stops; otherwise any
            // earlier Volume error is removed.
            if (!Volume.HasValue || string.IsNullOrWhiteSpace(Volume.ToString()))
            {
                this["Volume"] = "数量参数不能为空";
                return;
            }
            ClearError("Volume");
        }

        /// <summary>
        /// 清除错误
        /// </summary>
        /// <param name="columnName"></param>
        private void ClearError(string columnName)
        {
            // Removing a column that has no entry does nothing.
            if (errors.ContainsKey(columnName))
                errors.Remove(columnName);
        }
        #endregion

    }
}

/*
 * Backs the command panel of a position-transaction basket: it holds the chosen account and
 * operator, the direction (buy, sell or target ratio), the quantity type with its volume bounds,
 * stop-profit and stop-loss ratios and the end date. The constructor subscribes to real-time data
 * messages, creates the commands and runs Init. Init fills the base data, then the accounts, and
 * only then sets isLoaded. After that, changes to account, volume or direction, and the quantity
 * and parameter commands, publish this whole view model on the event aggregator so linked detail
 * views can react. UnInit removes the real-time subscription.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Basket.Model;
using AccountInfoViewModel = WELVAVEX.Client.Basket.Model.AccountInfoViewModel;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.DataCenter.Model;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;
namespace WELVAVEX.Client.Basket.ViewModel
{
    public class PositionTransactionBasketCommandViewModel:LDViewModelBase
    {
        /// <summary>
        /// Gates PublishMessage in the property setters. It stays false while Init assigns
        /// defaults, so filling the panel does not publish, and becomes true once Init finishes.
        /// </summary>
        bool isLoaded;
        public PositionTransactionBasketCommandViewModel()
        {
            isLoaded = false;
            //订阅获取指令篮子实时数据的方法
            EventAggregator.GetEvent<PubSubEvent<PositionTransactionBasketCommandInfoViewMode>>().Subscribe(SetRealTimeDataInfos);
            // QtyCalc and DoSetParam republish this view model, DoOK publishes a separate OK
            // message, and DoRiskCalc only shows an alert.
            QtyCalcCommand = new DelegateCommand(QtyCalc);
            RiskCalcCommand = new DelegateCommand(DoRiskCalc);
            OKCommand = new DelegateCommand(DoOK);
            SetParamCommand = new DelegateCommand(DoSetParam);
            //初始化数据 
            Init();
        }
        /// <summary>
        /// 初始化所有实时数据的方法
        /// </summary>
        /// <param name="obj"></param>
        private void SetRealTimeDataInfos(PositionTransactionBasketCommandInfoViewMode obj)
        {
            // Only the RealTimeData part of the incoming message is kept; any other content of the
            // message is ignored.
            RealTimeData = obj.RealTimeData;
        }
        /// <summary>
        /// 初始化所有数据
        /// </summary>
        public void Init()
        {
            // Order matters: base data first, then accounts, then isLoaded. The AccountInfo
            // assignment inside AccountInit therefore does not publish. Because isLoaded is never
            // reset, a later call to Init will publish.
            BaseDateInit();
            AccountInit();
            isLoaded = true;
        }
        /// <summary>
        /// 初始化基础数据
        /// </summary>
        public void BaseDateInit()
        {
            //如果是PB系统
            if (ConfigDataCenter.IsPBSystem)
            {
                // A PB system lets the user pick date and time for the end date; otherwise only a
                // date is picked.
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
            // InitDate is read as an eight-digit string: the first four digits are the year, the
            // next two the month, the last two the day, with the time fixed at 15:00:00. A shorter
            // string makes Substring throw, and non-digits make int.Parse throw. The value goes
            // into the field directly, so no change notification is raised for CommandEndDate.
            string initdate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            commandEndDate = new DateTime(int.Parse(initdate.Substring(0, 4)), int.Parse(initdate.Substring(4, 2)), int.Parse(initdate.Substring(6, 2)), 15, 0, 0);
            // The sell and target-ratio setters act only when given true, so these two lines just
            // store false. IsSelectBuy = true comes last and sets Order_Dir to 1 along with the
            // buy styles, without publishing because isLoaded is still false.
            IsSelectSell = false;
            IsAimRatio = false;
            IsSelectBuy = true;
            // Entries are appended to whatever QtyTypeInfos already holds. The type with code 4 is
            // the one chosen as the default just below.
            QtyTypeInfos.Add(new OrderQtyTypeInfo("可用比例", 4, 2, "%", 1 * 100, 0.01, 1 * 1, 0, 0.0));
            QtyTypeInfos.Add(new OrderQtyTypeInfo("单票净值比例", 2, 2, "%", 1 * 100, 0.01, 1 * 1, 0, 0.0));
            QtyTypeInfos.Add(new OrderQtyTypeInfo("单票金额", 3, 2, "元", double.MaxValue, 0.0, 10000, 2, 0.0));
            //为交易数量类型赋初始值
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Qty_type == 4);
            //初始化标的券类型
            MarkerStockTypeInfos = new ObservableCollection<MarkerStockTypeModel>(MarkerStockTypeModel.GetList());
            // Defaults to the first marker stock type, or null when the list is empty.
            MarkerStockTypeInfo = MarkerStockTypeInfos.FirstOrDefault();
        }
        /// <summary>
        /// 加载账户数据
        /// </summary>
        public void AccountInit()
        {
            // The list is rebuilt from scratch. Its first entry is a placeholder that carries only
            // the display text "请选择" and no account data.
            AccountInfos.Clear();
            AccountInfoViewModel initvm = new AccountInfoViewModel();
            initvm.ExchGroupName = "请选择";
            AccountInfos.Add(initvm);
            // Each in-stock account is copied into its own new view model, after the placeholder.
            foreach (AccountModel item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
            {
                AccountInfoViewModel vm = new AccountInfoViewModel();
                vm.CopyFromAccountModel(item);
                AccountInfos.Add(vm);
            }
            // Selects the placeholder. The AccountInfo setter then rebuilds OperatorInfos for the
            // placeholder's exchange group number.
            AccountInfo = AccountInfos.FirstOrDefault();
        }
        ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        /// <summary>
        /// 账户信息列表
        /// </summary>
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set
            {
                SetProperty(ref accountInfos, value, () => AccountInfos);
            }
        }
        private AccountInfoViewModel accountInfo;
        /// <summary>
        /// 账户信息
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                // Null and same-instance assignments are ignored entirely, so the operator list is
                // rebuilt only on a real change of account.
                if (value != null && accountInfo != value)
                {
                    // Collects operators from every exchange group whose number equals the
                    // account's. Several matching groups add all their operators; no match leaves
                    // the list empty and OperatorInfo null.
                    OperatorInfos.Clear();
                    foreach (ExchGroupInfoDatasModel exch in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
                    {
                        if (exch.exch_group_no == value.Exch_group_No)
                        {
                            foreach (OperatorInfoDataModel operatorInfoData in exch.OperatorInfoDatas)
                            {
                                OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = operatorInfoData.OperatorNo, Operator_name = operatorInfoData.Operator_name });
                            }
                        }
                    }
                    // The operator is chosen before the account is stored, so the published view
                    // model already carries an operator that matches the new account.
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                    SetProperty(ref accountInfo, value, () => AccountInfo);
                    // Publishes the account change only after initialisation has finished.
                    if (isLoaded) { PublishMessage(""); }
                }
            }
        }
        /// <summary>
        /// 交易数量类型
        /// </summary>
        OrderQtyTypeInfo qtyTypeInfo;
        /// <summary>
        /// 交易数量类型
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set
            {
                SetProperty(ref qtyTypeInfo, value, () => QtyTypeInfo);
                // The value must not be null, because its fields are read right after it is
                // stored. Volume is assigned last, so the single publish from the Volume setter
                // already sees the new unit, bounds, step and decimals.
                VolumeUnit = value.VolumeUnit;
                VolumeMaxnum = value.VolumeMaxnum;
                VolumeMinimum = value.VolumeMinimum;
                VolumeStepValue = value.VolumeStepValue;
                VolumeDecimal = value.VolumeDecimal;
                Volume = value.Volume;
            }
        }
        private List<OrderQtyTypeInfo> orderQtyTypelist = new List<OrderQtyTypeInfo>();
        /// <summary>
        /// 交易数量类型列表
        /// </summary>
        ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 交易数量类型列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return qtyTypeInfos; }
            set { SetProperty(ref qtyTypeInfos, value, () => QtyTypeInfos); }
        }
        /// <summary>
        /// Holds the entered amount. Unlike Volume, this setter never publishes.
        /// </summary>
        double? commandAmount = 0.0;
        /// <summary>
        /// 委托金额
        /// </summary>
        public double? CommandAmount
        {
            get { return commandAmount; }
            set { SetProperty(ref commandAmount, value, () => CommandAmount); }

        }
        double? volume = 0.0;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double? Volume
        {
            get { return volume; }
            set
            {
                // Null is stored as 0.0, so Volume never holds null.
                if (value == null) { value = 0.0; }
                // Zero passes this check even when Volume is already zero. Clearing the volume
                // therefore republishes every time after loading, while other unchanged values are
                // skipped.
                if (volume != value || value == 0.0)
                {
                    SetProperty(ref volume, value, () => Volume);
                    if (isLoaded) { PublishMessage(""); }
                }
            }
        }
        private string volumeUnit;
        /// <summary>
        /// 单位
        /// </summary>
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty(ref volumeUnit, value, () => VolumeUnit); }
        }
        /// <summary>
        /// Starts at 100 until a quantity type is selected and overwrites it.
        /// </summary>
        double volumeStepValue = 100.0;
        /// <summary>
        /// 步长
        /// </summary>
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set { SetProperty(ref volumeStepValue, value, () => VolumeStepValue); }
        }
        int volumeDecimal;
        /// <summary>
        /// 小数点后有效值
        /// </summary>
        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set { SetProperty(ref volumeDecimal, value, () => VolumeDecimal); }
        }
        double? volumeMaxnum = 0.0;
        /// <summary>
        /// 最大值
        /// </summary>
        public double? VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set
            {
                // Null is stored as 0.0, so the bound is never null.
                if (value == null) { value = 0.0; }
                SetProperty(ref volumeMaxnum, value, () => VolumeMaxnum); }
        }
        private double? _VolumeMinimum = 0.0;
        /// <summary>
        /// 最小值
        /// </summary>
        public double? VolumeMinimum
        {
            get { return _VolumeMinimum; }
            set
            {
                // Null is stored as 0.0, so the bound is never null.
                if (value == null) { value = 0.0; }
                SetProperty(ref _VolumeMinimum, value, () => VolumeMinimum);
            }
        }
        private bool _BasketEnabled = true;
        /// <summary>
        /// 篮子资金标志
        /// </summary>
        public bool BasketEnabled
        {
            get { return _BasketEnabled; }
            set { SetProperty(ref _BasketEnabled, value, () => BasketEnabled); }
        }
        bool qtyTypeEnabled = true;
        /// <summary>
        /// 交易数量类型启用状态
        /// </summary>
        public bool QtyTypeEnabled
        {
            get { return qtyTypeEnabled; }
            set { SetProperty(ref qtyTypeEnabled, value, () => QtyTypeEnabled); }
        }
        double? profitAndLossRatio_UpperLimit = 0.0;
        /// <summary>
        /// 止盈
        /// </summary>
        public double? ProfitAndLossRatio_UpperLimit
        {
            get { return profitAndLossRatio_UpperLimit; }
            set
            {
                // Null is stored as 0.0.
                if (value == null) { value = 0.0; }
                SetProperty(ref profitAndLossRatio_UpperLimit, value, () => ProfitAndLossRatio_UpperLimit);
            }
        }
        double? profitAndLossRatio_LowerLimit = 0.0;

        /// <summary>
        /// 止损
        /// </summary>
        public double? ProfitAndLossRatio_LowerLimit
        {
            get { return profitAndLossRatio_LowerLimit; }
            set
            {
                // Null is stored as 0.0.
                if (value == null) { value = 0.0; }
                SetProperty(ref profitAndLossRatio_LowerLimit, value, () => ProfitAndLossRatio_LowerLimit);
            }
        }
        Style backgroundBrush;
        /// <summary>
        /// 背景色
        /// </summary>
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value, () => BackgroundBrush); }
        }
        Style _ButtonStyle;
        /// <summary>
        /// 按钮样式
        /// </summary>
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value, () => ButtonStyle); }
        }
        int order_dir;
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int Order_Dir
        {
            get { return order_dir; }
            set
            {
                // Publishes after loading. Order_Dir is 1 for buy, 2 for sell and 3 for target
                // ratio, as set by the three selection setters below.
                SetProperty(ref order_dir, value, () => Order_Dir);
                if (isLoaded) { PublishMessage(""); }
            }
        }
        bool isSelectBuy;
        /// <summary>
        /// 是否选中买入
        /// </summary>
        public bool IsSelectBuy
        {
            get { return isSelectBuy; }
            set
            {
                SetProperty(ref isSelectBuy, value, () => IsSelectBuy);
                // Only a true value acts; setting false leaves Order_Dir and the styles as they
                // were. FindResource throws if "BuyButtonStyle" is not among the application
                // resources.
                if (value)
                {
                    Order_Dir = 1;
                    BackgroundBrush = LDStyle.BuyBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                }
            }
        }
        bool isSelectSell;
        /// <summary>
        /// 是否选中卖出
        /// </summary>
        public bool IsSelectSell
        {
            get { return isSelectSell; }
            set
            {
                SetProperty(ref isSelectSell, value, () => IsSelectSell);
                // Only a true value acts; it switches direction to 2 and applies the sell border
                // and button styles.
                if (value)
                {
                    Order_Dir = 2;
                    BackgroundBrush = LDStyle.SellBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                }
            }
        }
        bool isAimRatio;
        /// <summary>
        /// 是否选中目标比例
        /// </summary>
        public bool IsAimRatio
        {
            get { return isAimRatio; }
            set
            {
                SetProperty(ref isAimRatio, value, () => IsAimRatio);
                if (value)
                {
                    // Changes the border style but not ButtonStyle, so the button keeps the style
                    // of the previous buy or sell choice.
                    BackgroundBrush = LDStyle.TargetBorderStock;
                    Order_Dir = 3;
                }
            }
        }
        /// <summary>
        /// 是否显示目标比例类型
        /// </summary>
        System.Windows.Visibility _IsAimRatioVisibility = System.Windows.Visibility.Hidden;
        public System.Windows.Visibility IsAimRatioVisibility
        {
            get
            {
                return _IsAimRatioVisibility;
            }
            set
            {
                // Skips the assignment when the visibility is unchanged.
                if (_IsAimRatioVisibility != value)
                    SetProperty(ref _IsAimRatioVisibility, value, () => IsAimRatioVisibility);
            }
        }
        /// <summary>
        /// 标的券类型列表
        /// </summary>
        ObservableCollection<MarkerStockTypeModel> markerStockTypeInfos = null;
        /// <summary>
        /// 标的券类型列表
        /// </summary>
        public ObservableCollection<MarkerStockTypeModel> MarkerStockTypeInfos
        {
            get
            {
                // Created lazily so the getter never returns null; BaseDateInit later replaces it
                // with the loaded list.
                if (markerStockTypeInfos == null)
                {
                    markerStockTypeInfos = new ObservableCollection<MarkerStockTypeModel>();
                }
                return markerStockTypeInfos;
            }
            set { SetProperty(ref markerStockTypeInfos, value, () => MarkerStockTypeInfos); }
        }
        MarkerStockTypeModel markerStockTypeInfo;
        /// <summary>
        /// 当前标的券类型
        /// </summary>
        public MarkerStockTypeModel MarkerStockTypeInfo
        {
            get { return markerStockTypeInfo; }
            set { SetProperty(ref markerStockTypeInfo, value, () => MarkerStockTypeInfo); }
        }
        private ICommand qtyCalcCommand;
        /// <summary>
        /// 数量类型转换事件
        /// </summary>
        public ICommand QtyCalcCommand
        {
            get { return qtyCalcCommand; }
            set
            {
                SetProperty(ref qtyCalcCommand, value, () => QtyCalcCommand);
            }
        }
        /// <summary>
        /// 数量类型转换方法
        /// </summary>
        private void QtyCalc()
        {
            // Publishes whether or not isLoaded is set.
            PublishMessage("");
        }
        private ICommand okCommand;
        /// <summary>
        /// 选择信息后点击确定事件
        /// </summary>
        public ICommand OKCommand
        {
            get { return okCommand; }
            set
            {
                SetProperty(ref okCommand, value, () => OKCommand);
            }
        }
        /// <summary>
        /// 选择信息后点击确定方法
        /// </summary>
        public void DoOK()
        {
            // The published argument is a new, empty object. Listeners receive only the signal and
            // must read the panel's state elsewhere.
            EventAggregator.GetEvent<PubSubEvent<PositionTransactionBasketCommandOKViewModelArgs>>().Publish(new PositionTransactionBasketCommandOKViewModelArgs());
        }
        private ICommand riskCalcCommand;
        /// <summary>
        /// 风险试算事件
        /// </summary>
        public ICommand RiskCalcCommand
        {
            get { return riskCalcCommand; }
            set
            {
                SetProperty(ref riskCalcCommand, value, () => RiskCalcCommand);
            }
        }
        /// <summary>
        /// 风险试算方法
        /// </summary>
        private void DoRiskCalc()
        {
            // Shows an alert and does nothing else.
            Alert("风险试算");
        }

        private ICommand setParamCommand;
        /// <summary>
        /// 设置价格，委托数量等参数的事件
        /// </summary>
        public ICommand SetParamCommand
        {
            get { return setParamCommand; }
            set
            {
                SetProperty(ref setParamCommand, value, () => SetParamCommand);
            }
        }
        /// <summary>
        /// 设置价格，委托数量等参数的方法
        /// </summary>
        private void DoSetParam()
        {
            PositionTransactionBasketCommandParamDlgViewModel vm = new PositionTransactionBasketCommandParamDlgViewModel();
            // The dialog gets a new view model of its own. Only a true result republishes; a false
            // or null result does nothing.
            if (ShowDialog<PositionTransactionBasketCommandParamDlgView>(vm, null) == true)
            {
                PublishMessage("");
            }
        }
        OperatorInfoModel _operatorInfo;
        /// <summary>
        /// 交易员名和交易员编号
        /// </summary>
        ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        /// <summary>
        /// 交易员编号
        /// </summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty(ref operatorInfos, value, () => OperatorInfos); }
        }
        /// <summary>
        /// 交易员编号
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                SetProperty(ref _operatorInfo, value, () => OperatorInfo);
            }
        }

        System.DateTime commandEndDate;
        /// <summary>
        /// 下单日期
        /// </summary>
        public System.DateTime CommandEndDate
        {
            get { return commandEndDate; }            
            set { SetProperty(ref commandEndDate, value, () => CommandEndDate); }

        }
        InputMode timeInputMode;
        /// <summary>
        /// 终止时间输入模式
        /// </summary>
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value, () => TimeInputMode); }
        }
        /// <summary>
        /// 发布消息，与明细进行联动
        /// </summary>
        /// <param name="propertyName"></param>
        private void PublishMessage(string propertyName)
        {
            // The propertyName argument is ignored. The whole view model is the payload, so
            // subscribers read whatever properties they need from it.
            EventAggregator.GetEvent<PubSubEvent<PositionTransactionBasketCommandViewModel>>().Publish(this);
        }
        StockRealTime _realTimeData;
        /// <summary>
        /// 实时数据
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set { SetProperty(ref _realTimeData, value, () => RealTimeData); }
        }
        /// <summary>
        /// 释放订阅事件
        /// </summary>
        public override void UnInit()
        {
            //释放订阅事件(获取指令篮子实时数据)
            EventAggregator.GetEvent<PubSubEvent<PositionTransactionBasketCommandInfoViewMode>>().Unsubscribe(SetRealTimeDataInfos);
            // Removes the same handler that the constructor subscribed, before the base class does
            // its own cleanup.
            base.UnInit();
        }
    }
}

/*
 * Holds the state of an order-entry panel: the selected code, price, volume, quantity type,
 * allocation type and price type. When any of these changes it recomputes the values that depend
 * on it. Selecting a code resets the price, rebuilds the price-type list for that market and
 * registers this object for quote pushes. It also sets the bond view, and the first quote after
 * the reset fills in the price. Setters chain into virtual hooks such as OnPriceChanged,
 * OnVolumeChanged and OnQtyTypeChanged, which mostly end in DoCalcQty; subclasses can override
 * that, along with GetCalcParam, DoOK and DoRiskCalc. Panel settings live in _localConfig, loaded
 * and saved through SetupTemplateHelper, and the last allocation choice per quantity type lives in
 * QtyTypeDic.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TradeBase.BaseInfo;
using System.Collections.ObjectModel;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.Model;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public class InputBaseViewModel : WELVAVEX.ClientPlugin.ViewModelBase, IQuotaCallBack
    {
        /// <summary>
        /// 数量测算命令
        /// </summary>
        ICommand qtyCalcCommand;
        ICommand _OKCommand;               //下单命令
        ICommand riskCalcCommand;       //风险试算命令
        ICommand setParamCommand;           //设置页面参数命令

        /// <summary>
        /// AccountsInitAllotTypes reads ClientType from this object, so it must be non-null by
        /// then. When it is still null, QtyTypeSetAllocationType calls GetCalcParam before building
        /// that list.
        /// </summary>
        protected CalcParam _calcParam;

        /// <summary>
        /// The start value is read from ConfigDataCenter.IsCommandNeedTrader once, when the view
        /// model is built. Later config changes only show up if the setter is called.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// 是否是操作员模式
        /// </summary>
        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value); }
        }

        private double? floatRatio = 0;
        /// <summary>
        /// 浮动比率
        /// </summary>
        public double? FloatRatio
        {
            get { return floatRatio; }
            set
            {
                SetProperty(ref floatRatio, value);
                // Recomputes the price from the gear selection on every assignment, even when the
                // ratio is unchanged. The base GetPriceByGearSelected returns 0, so without an
                // override this clears the price.
                Price = GetPriceByGearSelected();
            }
        }

        ParamNameValue priceType = null;
        public ParamNameValue PriceType
        {
            get { return priceType; }
            set
            {
                SetProperty(ref priceType, value);
                // Same rule as FloatRatio: any new price type assignment reruns
                // GetPriceByGearSelected and pushes the result through the Price setter.
                Price = GetPriceByGearSelected();
            }
        }


        ObservableCollection<ParamNameValue> priceTypes = new ObservableCollection<ParamNameValue>();
        /// <summary>
        /// 价格档位列表
        /// </summary>
        public ObservableCollection<ParamNameValue> PriceTypes
        {
            get { return priceTypes; }
            set { SetProperty(ref priceTypes, value); }
        }

        bool priceMode = false;
        /// <summary>
        /// 市价档位模式
        /// </summary>
        public bool PriceMode
        {
            get { return priceMode; }
            set { SetProperty(ref priceMode, value); }
        }

        /// <summary>
        /// 交易方向
        /// </summary>
        private int _dir;
        /// <summary>
        /// 交易方向
        /// </summary>
        public int Dir
        {
            get { return _dir; }
            set
            {
                // SetProperty returns false for an equal value, so OnDirChanged runs only when the
                // direction really changes.
                if (SetProperty(ref _dir, value))
                {
                    OnDirChanged(value);
                }
            }
        }

        /// <summary>
        /// 交易方向改变后的动作
        /// </summary>
        /// <param name="value"></param>
        protected virtual void OnDirChanged(int value)
        {

        }

        /// <summary>
        /// Textbox价格文本框的Increment值
        /// </summary>
        private double _priceStepValue = 0.01;
        /// <summary>
        /// Textbox价格文本框的Increment值
        /// </summary>
        public double PriceStepValue
        {
            get { return _priceStepValue; }
            set { SetProperty(ref _priceStepValue, value); }
        }

        /// <summary>
        /// Textbox价格文本框的小数位数
        /// </summary>
        private int _priceDecimal = 3;
        /// <summary>
        /// Textbox价格文本框的小数位数
        /// </summary>
        public int PriceDecimal
        {
            get { return _priceDecimal; }
            set
            {
                if (_priceDecimal != value)
                {
                    SetProperty(ref _priceDecimal, value);
                }
            }
        }
        /// <summary>
        /// Textbox价格文本框可以输入的最大价格值
        /// </summary>
        private double _maximumPrice = double.MaxValue;
        /// <summary>
        /// Textbox价格文本框可以输入的最大价格值
        /// </summary>
        public double MaximumPrice
        {
            get { return _maximumPrice; }
            set
            {
                if (_maximumPrice != value)
                {
                    SetProperty(ref _maximumPrice, value);
                }
            }
        }

        /// <summary>
        /// Textbox价格文本框可以输入的最小价格值
        /// </summary>
        private double _minimumPrice;
        /// <summary>
        /// Textbox价格文本框可以输入的最小价格值
        /// </summary>
        public double MinimumPrice
        {
            get { return _minimumPrice; }
            set
            {
                if (_minimumPrice != value)
                {
                    SetProperty(ref _minimumPrice, value);
                }
            }
        }

        /// <summary>
        /// 当前选中代码
        /// </summary>
        CodeInfo _selectedContractCode;
        /// <summary>
        /// 当前选中代码
        /// </summary>
        public CodeInfo SelectedContractCode
        {
            get { return _selectedContractCode; }
            set
            {
                bool isChanged = SetProperty(ref _selectedContractCode, value);
                // The hook is called even when the same code is assigned again. OnStockCodeChanged
                // does its reloading only when isChanged is true.
                OnStockCodeChanged(isChanged, value);
            }
        }

        /// <summary>
        /// 当前选中代码
        /// </summary>
        BondBaseInfo _selectStockBaseInfo = new BondBaseInfo();
        /// <summary>
        /// 当前选中代码
        /// </summary>
        public BondBaseInfo SelectStockBaseInfo
        {
            get
            {
                // Replaces a null field with an empty BondBaseInfo on read, so callers such as
                // SetAllAMT and SetBondView always get an instance, even after null was assigned.
                if (_selectStockBaseInfo == null)
                {
                    _selectStockBaseInfo = new BondBaseInfo();
                }
                return _selectStockBaseInfo;
            }
            set
            {
                bool isChanged = SetProperty(ref _selectStockBaseInfo, value);
                OnBondBaseInfoChanged(isChanged, value);
            }
        }

        /// <summary>
        /// 当前实时行情数据
        /// </summary>
        StockRealTime _realTimeData;
        /// <summary>
        /// 当前实时行情数据
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set { SetProperty(ref _realTimeData, value); }
        }

        ObservableCollection<OrderQtyTypeInfo> _qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 数量类型账户集
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return _qtyTypeInfos; }
            set { SetProperty(ref _qtyTypeInfos, value); }
        }

        OrderQtyTypeInfo _qtyTypeInfo;
        /// <summary>
        /// 当前选择的数量类型账户
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get
            {
                // With nothing selected, each read returns a new placeholder with Qty_type 99, so
                // callers can read Qty_type without null checks. SetAllotType treats 99 as no
                // selection.
                if (_qtyTypeInfo != null)
                {
                    return _qtyTypeInfo;
                }
                else
                {
                    return new OrderQtyTypeInfo("", 99);
                }
            }
            set
            {
                bool isChanged = SetProperty(ref _qtyTypeInfo, value);
                OnQtyTypeChanged(isChanged, value);

                // Saving is skipped when the selection is cleared. OnQtyTypeChanged still runs
                // first with the null value and returns early in SetVolumeLimitValue.
                if (value != null)
                {
                    OnSaveQtyTypeInfo();
                }
            }
        }

        ObservableCollection<OrderPriceTypeInfo> _priceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>();
        /// <summary>
        /// 价格类型账户集
        /// </summary>
        public ObservableCollection<OrderPriceTypeInfo> PriceTypeInfos
        {
            get { return _priceTypeInfos; }
            set { SetProperty(ref _priceTypeInfos, value); }
        }

        OrderPriceTypeInfo _priceTypeInfo;
        /// <summary>
        /// 当前选择的价格类型账户
        /// </summary>
        public OrderPriceTypeInfo PriceTypeInfo
        {
            get { return _priceTypeInfo; }
            set
            {
                bool isChanged = SetProperty(ref _priceTypeInfo, value);
                // A null assignment, such as FirstOrDefault finding no match, still stores null
                // but skips OnPriceTypeChanged.
                if (value != null)
                {
                    OnPriceTypeChanged(isChanged, value);
                }
            }
        }

        bool _isPriceTypeVisiable;
        /// <summary>
        /// 价格类型显示
        /// </summary>
        public bool IsPriceTypeVisiable
        {
            get { return _isPriceTypeVisiable; }
            set
            {
                // SetPriceText shows the protective-limit label only while the price type selector
                // is visible, so toggling visibility has to relabel the price field.
                SetProperty(ref _isPriceTypeVisiable, value);
                SetPriceText();
            }
        }

        ObservableCollection<OrderQtyTypeInfo> _allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 分配方向类型账户集
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return _allotTypeInfos; }
            set { SetProperty(ref _allotTypeInfos, value); }
        }

        OrderQtyTypeInfo _allotTypeInfo;
        /// <summary>
        /// 当前分配方向类型账户
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get
            {
                if (_allotTypeInfo != null)
                {
                    return _allotTypeInfo;
                }
                else
                {
                    // Same placeholder rule as QtyTypeInfo: each read with nothing selected
                    // returns a new entry with code 99.
                    return new OrderQtyTypeInfo("", 99);
                }
            }
            set
            {
                bool isChanged = SetProperty(ref _allotTypeInfo, value);
                // While the allocation selector is shown, the choice is recorded. While it is
                // hidden, the assignment only starts a quantity recalculation.
                if (IsShowAllot)
                {
                    OnAllotTypeChanged(isChanged, value);
                    // allottype keeps the chosen code; it is 99 when null was assigned, because
                    // the getter substitutes the placeholder. SaveViewConfig and IsLockAllot write
                    // this value to config.
                    allottype = AllotTypeInfo.Qty_type;
                    // AutoSetAllotType is true while SetAllotType restores a remembered value, so
                    // only user choices are written into QtyTypeDic. Without this guard, a restore
                    // would overwrite the memory with its own fallback.
                    if (!AutoSetAllotType)
                    {
                        if (value != null)
                        {
                            // The key is the quantity type, plus 10000 in strategy mode, so normal
                            // and strategy panels keep separate memories. E.g. Qty_type 2 is
                            // stored under 2 normally and under 10002 for a strategy, with the
                            // allocation code as the value.
                            if (QtyTypeDic.ContainsKey(QtyTypeInfo.Qty_type + (_isStrategy ? 10000 : 0)))
                            {
                                QtyTypeDic[QtyTypeInfo.Qty_type + (_isStrategy ? 10000 : 0)] = allottype;
                            }
                            else
                            {
                                QtyTypeDic.Add(QtyTypeInfo.Qty_type + (_isStrategy ? 10000 : 0), allottype);
                            }
                        }
                    }
                }
                else
                {
                    DoCalcQty();
                }
            }
        }

        double? _price = 0;
        /// <summary>
        /// 价格
        /// </summary>
        public double? Price
        {
            get { return _price; }
            set
            {
                // A null entry from the input box becomes 0, so Price.Value is safe to read after
                // any assignment.
                if (value == null)
                {
                    value = 0;
                }
                // Rounding or tick snapping runs only when the raw value differs from the stored
                // one. E.g. for a non-HK code with Precision 2, 10.456 becomes 10.46. If 10.46 is
                // already stored, SetProperty returns false and OnPriceChanged does nothing.
                if (_price != value)
                {
                    value = SetPriceDecimal(SelectedContractCode, value.Value);
                }
                bool isChanged = SetProperty(ref _price, value);
                // The hook is called whether or not the value changed, and OnPriceChanged checks
                // isChanged itself.
                OnPriceChanged(isChanged, _price.Value);
                LogHelper.Logger.Debug(string.Format("PriceChanged------------------------------:{0}", value));
            }
        }

        double _volume = 100;
        /// <summary>
        /// 数量
        /// </summary>
        public double? Volume
        {
            get { return _volume; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                // Rounds to the current VolumeDecimal before storing. E.g. 150.6 with 0 decimals
                // is stored as 151, and 12.347 with 2 decimals as 12.35. A change of quantity type
                // can therefore change how later entries are rounded.
                value = Math.Round(value.Value, VolumeDecimal);
                bool isChanged = SetProperty(ref _volume, value.Value);
                // Logs the name of the calling method, taken from the stack frame above the
                // setter, to show which path changed the volume.
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug(new System.Diagnostics.StackTrace()?.GetFrame(1)?.GetMethod()?.Name + ":volume=" + Volume);
                OnVolumeChanged(isChanged, _volume);
            }
        }

        double _allAMT;
        /// <summary>
        /// 全价
        /// </summary>
        public double AllAMT
        {
            get { return _allAMT; }
            set { SetProperty(ref _allAMT, value); }
        }


        /// <summary>
        /// 数量类型
        /// </summary>
        protected double _currentDenominator = 1;

        protected int _quickQtyDec = 1;

        protected int _oldIndex = -1;

        /// <summary>
        /// Raised only for the duration of SetAllotType, so the AllotTypeInfo setter can tell
        /// automatic restores from user selections.
        /// </summary>
        private bool AutoSetAllotType = false;

        private bool _isShowAllot = false;
        /// <summary>
        /// 是否显示分配方向
        /// </summary>
        public bool IsShowAllot
        {
            get { return _isShowAllot; }
            set { SetProperty(ref _isShowAllot, value); }
        }

        private bool _isShowRegistTips = false;
        /// <summary>
        /// 注册制证券相关
        /// </summary>
        public bool IsShowRegistTips
        {
            get { return _isShowRegistTips; }
            set { SetProperty(ref _isShowRegistTips, value); }
        }

        string _volumeUnit;
        /// <summary>
        /// 数量单位
        /// </summary>
        public string VolumeUnit
        {
            get { return _volumeUnit; }
            set { SetProperty(ref _volumeUnit, value); }
        }

        string _stockUnit = "股";
        /// <summary>
        /// 数量单位
        /// </summary>
        public string StockUnit
        {
            get { return _stockUnit; }
            set { SetProperty(ref _stockUnit, value); }
        }

        string _priceText = "订单价格";
        /// <summary>
        /// 价格文本
        /// </summary>
        public string PriceText
        {
            get { return _priceText; }
            set
            {
                if (PriceText != value)
                {
                    SetProperty(ref _priceText, value);
                }
            }
        }

        string _stockName;
        /// <summary>
        /// 代码名称
        /// </summary>
        public string StockName
        {
            get { return _stockName; }
            set { SetProperty(ref _stockName, value); }
        }

        string _codeText;
        /// <summary>
        /// 代码文本
        /// </summary>
        public string CodeText
        {
            get { return _codeText; }
            set { SetProperty(ref _codeText, value); }
        }

        double _volumeStepValue = 100;
        /// <summary>
        /// 数量文本框的Increment值
        /// </summary>
        public double VolumeStepValue
        {
            get { return _volumeStepValue; }
            set { SetProperty(ref _volumeStepValue, value); }
        }

        int _volumeDecimal = 0;
        /// <summary>
        /// 数量小数位数
        /// </summary>
        public int VolumeDecimal
        {
            get { return _volumeDecimal; }
            set { SetProperty(ref _volumeDecimal, value); }
        }

        long _volumeMaxnum;
        /// <summary>
        /// 数量最大值
        /// </summary>
        public long VolumeMaxnum
        {
            get { return _volumeMaxnum; }
            set { SetProperty(ref _volumeMaxnum, value); }
        }

        string _availableVolumeUnit;
        /// <summary>
        /// 可用量单位
        /// </summary>
        public string AvailableVolumeUnit
        {
            get { return _availableVolumeUnit; }
            set { SetProperty(ref _availableVolumeUnit, value); }
        }

        /// <summary>
        /// 是否记忆快捷数量选中
        /// </summary>
        public bool iskjq = true;

        /// <summary>
        /// 是否记忆手动单独方向快捷数量
        /// </summary>
        public bool isdiffdir = false;
        /// <summary>
        /// 快捷数量1
        /// </summary>
        public double KJQty1 = 0;
        /// <summary>
        /// 快捷数量2
        /// </summary>
        public double KJQty2 = 0;
        /// <summary>
        /// 快捷数量3
        /// </summary>
        public double KJQty3 = 0;
        /// <summary>
        /// 快捷数量4
        /// </summary>
        public double KJQty4 = 0;
        /// <summary>
        /// 快捷数量5
        /// </summary>
        public double KJQty5 = 0;

        string _kJQty1_Content;
        public string KJQty1_Content
        {
            get
            { return _kJQty1_Content; }
            set
            { SetProperty(ref _kJQty1_Content, value); }
        }
        string _kJQty2_Content;
        public string KJQty2_Content
        {
            get
            { return _kJQty2_Content; }
            set
            { SetProperty(ref _kJQty2_Content, value); }
        }
        string _kJQty3_Content;
        public string KJQty3_Content
        {
            get
            { return _kJQty3_Content; }
            set
            { SetProperty(ref _kJQty3_Content, value); }
        }
        string _kJQty4_Content;
        public string KJQty4_Content
        {
            get
            { return _kJQty4_Content; }
            set
            { SetProperty(ref _kJQty4_Content, value); }
        }
        string _kJQty5_Content;
        public string KJQty5_Content
        {
            get
            { return _kJQty5_Content; }
            set
            { SetProperty(ref _kJQty5_Content, value); }
        }

        bool _isSelectKJQ1;
        /// <summary>
        /// 是否选中快捷数量1
        /// </summary>
        public bool IsSelectKJQ1
        {
            get
            { return _isSelectKJQ1; }
            set
            { SetProperty(ref _isSelectKJQ1, value); }
        }
        bool _isSelectKJQ2;
        /// <summary>
        /// 是否选中快捷数量2
        /// </summary>
        public bool IsSelectKJQ2
        {
            get
            { return _isSelectKJQ2; }
            set
            { SetProperty(ref _isSelectKJQ2, value); }
        }
        bool _isSelectKJQ3;
        /// <summary>
        /// 是否选中快捷数量3
        /// </summary>
        public bool IsSelectKJQ3
        {
            get
            { return _isSelectKJQ3; }
            set
            { SetProperty(ref _isSelectKJQ3, value); }
        }
        bool _isSelectKJQ4;
        /// <summary>
        /// 是否选中快捷数量4
        /// </summary>
        public bool IsSelectKJQ4
        {
            get
            { return _isSelectKJQ4; }
            set
            { SetProperty(ref _isSelectKJQ4, value); }
        }
        bool _isSelectKJQ5;
        /// <summary>
        /// 是否选中快捷数量5
        /// </summary>
        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set { SetProperty(ref _isSelectKJQ5, value); }
        }

        ICommand _shortCutCommand;
        /// <summary>
        /// 快捷命令
        /// </summary>
        public ICommand ShortCutCommand
        {
            get
            {
                if (_shortCutCommand == null)
                {
                    _shortCutCommand = new DelegateCommand<string>(DoSetShortCut);
                }
                return _shortCutCommand;
            }
        }

        /// <summary>
        /// Only "1", "2" and "3" set Volume. They go through the setter, so rounding and
        /// OnVolumeChanged apply. Any other parameter leaves the volume unchanged.
        /// </summary>
        private void DoSetShortCut(string shortCutType)
        {
            switch (shortCutType)
            {
                case "1":
                    Volume = KJQty1;
                    break;
                case "2":
                    Volume = KJQty2;
                    break;
                case "3":
                    Volume = KJQty3;
                    break;
            }
        }

        private bool _isLockAccount;
        /// <summary>
        /// 锁定账号
        /// </summary>
        public bool IsLockAccount
        {
            get { return _isLockAccount; }
            set { SetProperty(ref _isLockAccount, value); }
        }

        private bool _isLockDir;
        /// <summary>
        /// 锁定方向
        /// </summary>
        public bool IsLockDir
        {
            get { return _isLockDir; }
            set { SetProperty(ref _isLockDir, value); }
        }

        private bool _isLockPriceType;
        /// <summary>
        /// 锁定价格类型
        /// </summary>
        public bool IsLockPriceType
        {
            get { return _isLockPriceType; }
            set
            {
                SetProperty(ref _isLockPriceType, value);
                // Whatever the new flag value, the currently selected price type is copied into
                // _localConfig.PriceType when both the selection and the config exist.
                if (PriceTypeInfo != null && _localConfig != null)
                {
                    _localConfig.PriceType = PriceTypeInfo.Price_type;
                }
            }
        }

        private bool _IsLockQtyType;
        /// <summary>
        /// 锁定数量类型
        /// </summary>
        public bool IsLockQtyType
        {
            get { return _IsLockQtyType; }
            set
            {
                SetProperty(ref _IsLockQtyType, value);
                // Before _loaded only the flag changes. Afterwards, locking stores the current
                // Qty_type in LockQty_type and unlocking stores 0, then OnLockQtyTypeChanged runs
                // with the new flag.
                if (_loaded)
                {
                    if (QtyTypeInfo != null)
                    {
                        if (value && _localConfig != null)
                        {
                            _localConfig.LockQty_type = QtyTypeInfo.Qty_type;
                        }
                        else if (_localConfig != null)
                        {
                            _localConfig.LockQty_type = 0;
                        }
                    }
                    OnLockQtyTypeChanged(value);
                }
            }
        }

        private bool _isLockOperator;
        /// <summary>
        /// 锁定操作员
        /// </summary>
        public bool IsLockOperator
        {
            get { return _isLockOperator; }
            set { SetProperty(ref _isLockOperator, value); }
        }

        private bool _isLockAllot;
        /// <summary>
        /// 锁定分配方向
        /// </summary>
        public bool IsLockAllot
        {
            get { return _isLockAllot; }
            set
            {
                SetProperty(ref _isLockAllot, value);
                // After loading, locking copies allottype into both the locked and the current
                // allocation settings. Unlocking leaves both settings as they are.
                if (_loaded)
                {
                    if (value)
                    {
                        _localConfig.LockAllot_Qty_type = allottype;
                        _localConfig.Allot_Qty_type = allottype;
                    }
                }
            }
        }

        private bool _isLockTime;
        /// <summary>
        /// 锁定订单存续时间
        /// </summary>
        public bool IsLockTime
        {
            get { return _isLockTime; }
            set { SetProperty(ref _isLockTime, value); }
        }

        private int _orderPriceMode;
        /// <summary>
        /// 订单价格模式
        /// </summary>
        public int OrderPriceMode
        {
            get { return _orderPriceMode; }
            set { SetProperty(ref _orderPriceMode, value); }
        }

        private bool _ldPassivePriceMode;
        public bool LDPassivePriceMode
        {
            get { return _ldPassivePriceMode; }
            set
            {
                // The unit is set before the mode, so anything reacting to the mode change already
                // sees the matching unit: 元 for true, % for false.
                LDPassivePriceUnit = value ? "元" : "%";
                SetProperty(ref _ldPassivePriceMode, value);
            }
        }
        private string _ldPassivePriceUnit;
        public string LDPassivePriceUnit
        {
            get { return _ldPassivePriceUnit; }
            set { SetProperty(ref _ldPassivePriceUnit, value); }
        }

        ICommand _ldPassivePriceModeChange;
        public ICommand LDPassivePriceModeChange
        {
            get
            {
                if (_ldPassivePriceModeChange == null)
                {
                    _ldPassivePriceModeChange = new Telerik.Windows.Controls.DelegateCommand(DoLDPassivePriceModeChange);
                }
                return _ldPassivePriceModeChange;
            }
        }
        private void DoLDPassivePriceModeChange(object obj)
        {
            // The command toggles the mode through the property, so the unit label follows.
            LDPassivePriceMode = !LDPassivePriceMode;
        }

        CommonDataItem _ldPassivePriceType;
        public CommonDataItem LDPassivePriceType
        {
            get { return _ldPassivePriceType; }
            set
            {
                SetProperty(ref _ldPassivePriceType, value);
                // A new passive price type reprices through GetPriceByGearSelected, as FloatRatio
                // and PriceType do.
                Price = GetPriceByGearSelected();
            }
        }

        private ObservableCollection<CommonDataItem> _lDPassivePriceTypes = new ObservableCollection<CommonDataItem>();
        public ObservableCollection<CommonDataItem> LDPassivePriceTypes
        {
            get { return _lDPassivePriceTypes; }
            set { SetProperty(ref _lDPassivePriceTypes, value); }
        }

        /// <summary>
        /// 是否自动计算价格
        /// </summary>
        protected bool _autoPrice = true;

        /// <summary>
        /// Per-plugin settings object. LoadConfig, LoadHighNavConfig and LoadViewConfig replace the
        /// instance, and setters such as IsLockPriceType, IsLockQtyType and IsLockAllot write into
        /// whichever instance is current.
        /// </summary>
        protected SetupTemplateModel _localConfig = new SetupTemplateModel();  //每个plugin单独的配置信息

        /// <summary>
        /// Remembers the last allocation type per quantity-type key: Qty_type, plus 10000 in
        /// strategy mode. LoadViewConfig fills it from config, the AllotTypeInfo setter writes to
        /// it, and SaveViewConfig serializes it back.
        /// </summary>
        private Dictionary<int, int> QtyTypeDic = new Dictionary<int, int>();
        /// <summary>
        /// TryFindResource returns null when the key is missing. FindResource on the button style
        /// below throws instead, during construction of the view model.
        /// </summary>
        Style priceNumStyle = (Style)Application.Current.TryFindResource("NormalRadNumericUpDownStyle");
        public Style PriceNumStyle
        {
            get { return priceNumStyle; }
            set { SetProperty(ref priceNumStyle, value); }
        }

        Style _ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value); }
        }


        Style backgroundBrush = WELVAVEX.Client.Commom.LDStyle.BuyBorderStock;
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value); }
        }

        Visibility isBondShow = Visibility.Collapsed;
        /// <summary>
        /// 是否显示
        /// </summary>
        public Visibility IsBondShow
        {
            get { return isBondShow; }
            set { SetProperty(ref isBondShow, value); }
        }

        /// <summary>
        /// _loaded gates the IsLockQtyType and IsLockAllot setters. Applying saved flags before it
        /// is true does not write the current selections back into _localConfig.
        /// </summary>
        protected bool _loaded;     //是否第一次加载
        /// <summary>
        /// QtyTypeSetAllocationType raises it while it rebuilds the allocation list. It is lowered
        /// again at the end of that method and by OnPriceChanged and OnVolumeChanged.
        /// </summary>
        protected bool _notCalc;//是否计算
        protected bool _dirNotCalc;//交易方向交换时不计算
        protected bool _qtyTypeNotCalc;//交易方向交换时不计算
        protected bool _copyNotCalc;//交易方向交换时不计算
        /// <summary>
        /// Last traded price of the current quote, or the previous close when the last price is
        /// below 0.000001. ReqLastQuotation resets it to 0.
        /// </summary>
        protected double _lastPrice;
        protected bool _isStrategy = false;//是否是策略
        protected bool _isHK = false;  //是否是港股
        protected bool _isCommand = false; //是否是命令下单

        protected ConfigType _configType;//模块类型

        public ConfigType ConfigType
        {
            get { return _configType; }
        }

        protected int GroupID = 0;  //0是一键下单，其他是组合下单

        /// <summary>
        /// Allocation code recorded by the AllotTypeInfo setter while the selector is shown. It is
        /// the value persisted by SaveViewConfig and copied by IsLockAllot.
        /// </summary>
        private int allottype;

        #region 公共方法
        /// <summary>
        /// 系列化输入信息
        /// </summary>
        public virtual void GetCalcParam()
        {

        }

        #region 按钮命令
        /// <summary>
        /// 数量测算命令
        /// </summary>
        public ICommand QtyCalcCommand
        {
            get
            {
                if (qtyCalcCommand == null)
                {
                    // Commands are created on first read and then reused, so every binding gets
                    // the same instance.
                    qtyCalcCommand = new DelegateCommand(DoCalcCommand);
                }
                return qtyCalcCommand;
            }
        }

        private void DoCalcCommand()
        {
            // The quantity calculation runs without ValidateControl, unlike the order and risk
            // commands.
            DoCalcQty();
        }

        /// <summary>
        /// 数量测算
        /// </summary>
        public virtual void DoCalcQty()
        {
            GetCalcParam();
        }

        /// <summary>
        /// 交易命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (_OKCommand == null)
                {
                    _OKCommand = new DelegateCommand(DookCommmand);
                }
                return _OKCommand;
            }
        }

        void DookCommmand()
        {
            // ValidateControl returns true when a check fails and has already alerted the user, so
            // true means stop.
            if (ValidateControl())
            {
                return;
            }

            DoOK();
        }

        /// <summary>
        /// 发布订单命令
        /// </summary>
        public virtual void DoOK()
        {
            GetCalcParam();
        }

        /// <summary>
        /// 风险试算命令
        /// </summary>
        public ICommand RiskCalcCommand
        {
            get
            {
                if (riskCalcCommand == null)
                {
                    riskCalcCommand = new DelegateCommand(DoRiskCommand);
                }
                return riskCalcCommand;
            }
        }

        private void DoRiskCommand()
        {
            // Same gate as the order command: risk calculation runs only after every input check
            // passes.
            if (ValidateControl())
            {
                return;
            }

            DoRiskCalc();
        }

        /// <summary>
        /// 风险试算
        /// </summary>
        public virtual void DoRiskCalc()
        {

        }

        /// <summary>
        /// 价格档位选择命令
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (setParamCommand == null)
                {
                    setParamCommand = new DelegateCommand(DoSetParamCommand);
                }
                return setParamCommand;
            }
        }

        private void DoSetParamCommand()
        {
            DoSetParam();
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        public virtual void DoSetParam()
        {

        }
        #endregion

        #region 前置检查
        public virtual bool ValidateControl()
        {
            // Checks run in order and stop at the first failure. The first three alerts are queued
            // through Dispatcher.BeginInvoke, so they appear after this handler returns; the price
            // alert is shown directly.
            if (SelectedContractCode == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Alert("请先选择一个代码！");
                    }));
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

            // Prices at or below 0.0000001 count as missing, but only when NeedPrice says the
            // order takes a price. E.g. price types other than 1 and 12 on a non-HK code skip this
            // check.
            if (NeedPrice() && Price <= 0.0000001)
            {
                Alert("请输入" + PriceText + "！");
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// 请求最新行情
        /// </summary>
        public void ReqLastQuotation()
        {
            // The price is cleared and _autoPrice is raised before any quote is applied, so the
            // next UpdateQuotation fills in a fresh price for the new code. Price = 0 also runs
            // OnPriceChanged when the old price was non-zero.
            Price = 0;
            _autoPrice = true;//重置自动设价
            _lastPrice = 0;
            RealTimeData = null;

            if (SelectedContractCode != null)
            {
                // For ExchangeNo above 20, the last quote is requested from QuotationDC and
                // applied at once, which uses up _autoPrice. Other codes wait for the pushed
                // quote.
                if (SelectedContractCode.ExchangeNo > 20)
                {
                    QuotationData quData = DC.QuotationDC.Instance.GetLastQuotationData(SelectedContractCode.CodeNo, 5000);
                    if (quData != null && quData.stockData != null)
                    {
                        UpdateQuotation(quData, SelectedContractCode.Code, SelectedContractCode.ExchangeNo);
                    }
                }
                // Registers this object as the IQuotaCallBack for the code, so later pushes arrive
                // in OnQuotationRecevied.
                DC.QuotationDC.Instance.ResetSubQuotation(SelectedContractCode.CodeNo, this);                
            }
        }

        /// <summary>
        /// 更新报价
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Pushes are dropped while no code is selected. The code and exchange passed on come
            // from the quote itself.
            if (obj == null || SelectedContractCode == null) return;

            UpdateQuotation(obj, obj.Code, obj.ExchangeNo);
        }
        /// <summary>
        /// 根据最新的行情推送刷新界面
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void UpdateQuotation(QuotationData obj, string StockCode, int ExchangeNo)
        {
            var marketData = obj.stockData;

            // Price decimals always follow the quote. The step is recomputed from them except when
            // the code is HK and the panel is in command mode, where the tick step set by
            // SetPriceDecimal is kept.
            PriceDecimal = marketData.Decimal;

            if (!_isHK || !_isCommand)
            {
                PriceStepValue = ContractCodeCenter.GetStockStep(PriceDecimal);
            }
            // RealTimeData carries the selected code's number, and ValidatePrice compares it with
            // the selection so it ignores a quote for another code.
            RealTimeData = new StockRealTime(SelectedContractCode.CodeNo, SelectedContractCode.Name, marketData, null, 0, null);

            _lastPrice = RealTimeData.LastPrice;

            // Falls back to the previous close when there is no trade yet, e.g. when LastPrice is
            // 0.
            if (_lastPrice < 0.000001)
            {
                _lastPrice = RealTimeData.PrevClose;
            }

            OnReceivedQuotation(RealTimeData, StockCode, ExchangeNo, _autoPrice);
            // Only the first quote after ReqLastQuotation sets the price. Later pushes leave a
            // user-entered price alone because _autoPrice is now false.
            if (_autoPrice)
            {
                _autoPrice = false;
                // The buy and sell price-level preferences are reread from ConfigCenter at this
                // point, with 0 passed as the default.
                _localConfig.BuyPriceType = ConfigCenter.Instance.GetConfigInt(_configType, "buy_price_type", 0);
                _localConfig.SellPriceType = ConfigCenter.Instance.GetConfigInt(_configType, "sell_price_type", 0);
                if (NeedPrice() || _isCommand)
                {
                    // Non-bond codes whose Dir is not Direction.TARGET get a side-specific price
                    // from the quote, with Dir equal to Direction.BUY or 1001 passed as the buying
                    // side. Bonds and the target direction take the last price. QuotSetPrice then
                    // hands the result to overrides.
                    if (Dir != Direction.TARGET && !SelectedContractCode.IsBond)
                    {
                        Price = ContractCodeCenter.GetQuotationPrice(Dir == Direction.BUY || Dir == 1001, _localConfig.BuyPriceType, _localConfig.SellPriceType, marketData);
                    }
                    else
                    {
                        Price = RealTimeData.LastPrice;
                    }
                    QuotSetPrice(Price.Value);
                }
            }
        }

        //给报价接口对价格赋值
        public virtual void QuotSetPrice(double value)
        {
        }

        public virtual void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {

        }

        /// <summary>
        /// 设置全价
        /// </summary>
        protected double SetAllAMT()
        {
            if (SelectStockBaseInfo != null)
            {
                // The accrued interest bond_accr_intrst is added unless net_price_flag is 2, or
                // net_price_flag is 1 with bond_rate_type 3. E.g. price 100.5, interest 1.234 and
                // PriceDecimal 3 give 101.734, while flag 2 gives 100.5.
                if (SelectStockBaseInfo.net_price_flag != 2
               && (SelectStockBaseInfo.net_price_flag != 1 || SelectStockBaseInfo.bond_rate_type != 3))
                {
                    AllAMT = Math.Round(Price.Value + SelectStockBaseInfo.bond_accr_intrst, PriceDecimal);
                }
                else
                {
                    AllAMT = Math.Round(Price.Value, PriceDecimal);
                }
            }
            else
            {
                AllAMT = Math.Round(Price.Value, PriceDecimal);
            }
            return AllAMT;
        }

        protected void SetPrice(double value)
        {
            // Writes the field and raises the notification without the setter's rounding, logging
            // or OnPriceChanged. It therefore starts no recalculation and does not reset the price
            // type.
            _price = value;
            OnPropertyChanged("Price");
        }
        #endregion

        #region 方法

        /// <summary>
        /// 获取指定档位价格
        /// </summary>
        /// <returns></returns>
        protected virtual double GetPriceByGearSelected()
        {
            // The base has no gear logic and returns 0. Every setter that calls it therefore sets
            // the price to 0 unless a subclass overrides it.
            return 0;
        }

        //给报价接口对买比数量赋值
        protected virtual void SetVolume(double value)
        {
            // Same bypass for volume: no rounding to VolumeDecimal and no OnVolumeChanged, so
            // DoCalcQty is not started.
            _volume = value;
            OnPropertyChanged("Volume");
        }

        /// <summary>
        /// 初始化数量类型
        /// </summary>
        protected virtual void QtyTypeInfosInit()
        {

        }

        /// <summary>
        /// 初始化价格类型
        /// </summary>
        protected virtual void PriceTypeInfosInit()
        {
            List<OrderPriceTypeInfo> priceTypeInfos = new List<OrderPriceTypeInfo>();
            // HK codes get their own lists, with Dir 31 limited to type 8. Other markets start
            // from type 1, and with no code selected all eight non-HK types are offered.
            if (_isHK && Dir == 31)
            {
                priceTypeInfos.Add(new OrderPriceTypeInfo("限价盘", 8));
            }
            else if (_isHK)
            {
                priceTypeInfos.Add(new OrderPriceTypeInfo("增强限价盘", 9));
                priceTypeInfos.Add(new OrderPriceTypeInfo("竞价限价盘", 10));
            }
            else
            {
                if (SelectedContractCode == null)
                {
                    priceTypeInfos.Add(new OrderPriceTypeInfo("限价", 1));
                    priceTypeInfos.Add(new OrderPriceTypeInfo("对方最优价格", 2));
                    priceTypeInfos.Add(new OrderPriceTypeInfo("本方最优价格", 3));
                    priceTypeInfos.Add(new OrderPriceTypeInfo("即时成交剩余撤销", 4));
                    priceTypeInfos.Add(new OrderPriceTypeInfo("五档即成剩撤", 5));
                    priceTypeInfos.Add(new OrderPriceTypeInfo("全额成交或撤销", 6));
                    priceTypeInfos.Add(new OrderPriceTypeInfo("五档即成转限价", 7));
                    priceTypeInfos.Add(new OrderPriceTypeInfo("盘后固定价格", 12));
                }
                else
                {
                    priceTypeInfos.Add(new OrderPriceTypeInfo("限价", 1));
                    bool isNormal = true;
                    // On ExchangeNo 1, WarnFlag 1 or 2 leaves type 1 as the only choice.
                    if (SelectedContractCode != null && SelectedContractCode.ExchangeNo == 1)
                    {
                        if (SelectedContractCode.WarnFlag == 1 || SelectedContractCode.WarnFlag == 2)
                        {
                            isNormal = false;
                        }
                    }

                    if (isNormal)
                    {
                        // Types are added per exchange: 2, 3 and 4 for ExchangeNo 2 or 6; 2 and 3
                        // for STAR-market codes or non-bond ExchangeNo 1; 5 always; 6 for
                        // ExchangeNo 2; 7 for ExchangeNo 1 or 6. E.g. a non-bond ExchangeNo 1 code
                        // without warnings gets 1, 2, 3, 5 and 7, plus 12 if IsSTARMarketCode
                        // holds.
                        if (SelectedContractCode.ExchangeNo == 2 || SelectedContractCode.ExchangeNo == 6)
                        {
                            priceTypeInfos.Add(new OrderPriceTypeInfo("对方最优价格", 2));
                            priceTypeInfos.Add(new OrderPriceTypeInfo("本方最优价格", 3));
                            priceTypeInfos.Add(new OrderPriceTypeInfo("即时成交剩余撤销", 4));
                        }
                        if (ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode) || (SelectedContractCode.ExchangeNo == 1 && !SelectedContractCode.IsBond))
                        {
                            priceTypeInfos.Add(new OrderPriceTypeInfo("对方最优价格", 2));
                            priceTypeInfos.Add(new OrderPriceTypeInfo("本方最优价格", 3));
                        }
                        priceTypeInfos.Add(new OrderPriceTypeInfo("五档即成剩撤", 5));
                        if (SelectedContractCode.ExchangeNo == 2)
                        {
                            priceTypeInfos.Add(new OrderPriceTypeInfo("全额成交或撤销", 6));
                        }

                        if (SelectedContractCode.ExchangeNo == 1 || SelectedContractCode.ExchangeNo == 6)
                        {
                            priceTypeInfos.Add(new OrderPriceTypeInfo("五档即成转限价", 7));
                        }

                        //科创板或创业板（注册制）支持盘后定价
                        if (ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode) ||
                            (ConfigDataCenter.IsGemRegistrationSystem && SelectedContractCode.StockCode.StartsWith("30") && SelectedContractCode.ExchangeNo == 2) || SelectedContractCode.ExchangeNo == 6)
                        {
                            priceTypeInfos.Add(new OrderPriceTypeInfo("盘后固定价格", 12));
                        }
                    }
                }
            }

            // The previous selection survives a rebuild when its type is still offered. With none
            // selected, the saved _localConfig.PriceType is tried, and otherwise the first entry
            // is used. E.g. type 6 selected and a new ExchangeNo 1 code: 6 is not offered, so type
            // 1 is chosen.
            int tmpid = 0;
            if (PriceTypeInfo != null)
            {
                tmpid = PriceTypeInfo.Price_type;
            }
            else
            {
                tmpid = _localConfig.PriceType;
            }

            // The list is replaced rather than cleared. The view gets one collection change before
            // the selection is reassigned against the new items.
            PriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>(priceTypeInfos);
            PriceTypeInfo = PriceTypeInfos.FirstOrDefault(o => o.Price_type == tmpid);
            if (PriceTypeInfo == null)
            {
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }
        }

        /// <summary>
        /// 初始化价格类型(所有功能通道都要显示所有价格类型【特保账户通道也一样】)
        /// </summary>
        protected virtual void AllotTypeInfosInit()
        {
            // Builds the candidates from the current quantity type, group and direction, then
            // keeps what SystemFunctionCenter's GetVaildList returns.
            List<OrderQtyTypeInfo> list = AccountsInitAllotTypes();

            list = SystemFunctionCenter.Instance.GetVaildList(list, false);
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
        }

        /// <summary>
        /// 当前选中代码发生变化
        /// </summary>
        protected virtual void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            if (isChanged)
            {
                // _isHK is set first because SetPriceText, PriceTypeInfosInit and ReqLastQuotation
                // depend on it. The price-type list is rebuilt before any quote is applied, so
                // NeedPrice in UpdateQuotation sees a type valid for the new code. SetBondView
                // runs last so a bond can override the price type.
                _isHK = code != null && code.IsHK;
                SetPriceText();
                PriceTypeInfosInit();
                ReqLastQuotation();
                SetBondView(code);
            }
        }

        /// <summary>
        /// 当前选中转债信息
        /// </summary>
        protected virtual void OnBondBaseInfoChanged(bool isChanged, BondBaseInfo value)
        {
            if (isChanged)
            {
                // Any new bond info recomputes AllAMT, including the instance SetBondView builds
                // for each new code.
                SetAllAMT();
            }
        }

        /// <summary>
        /// 设置数量类型后
        /// </summary>
        protected virtual void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            if (isChanged)
            {
                // Order matters here. The input limits follow the new type first, then the
                // allocation list is rebuilt for it, then VerifyChangeConfig gets the chance to
                // persist the change.
                SetVolumeLimitValue(qtytype, SelectedContractCode);
                QtyTypeSetAllocationType(qtytype);
                VerifyChangeConfig();
            }
        }

        protected virtual void OnSaveQtyTypeInfo()
        {

        }

        protected virtual void QtyTypeSetAllocationType(OrderQtyTypeInfo qtytype)
        {
            // _notCalc stays raised while the allocation list is replaced and the old choice
            // restored, and it is lowered at the end.
            _notCalc = true;
            if (qtytype == null)
            {
                return;
            }
            // The existing parameter snapshot is updated in place. When there is none,
            // GetCalcParam is called, because AccountsInitAllotTypes reads _calcParam.ClientType.
            if (_calcParam != null)
            {
                _calcParam.QtyTypeInfo = qtytype;
            }
            else
            {
                GetCalcParam();
            }


            var atypes = new List<OrderQtyTypeInfo>();
            // The allocation selector shows for quantity types 1 and 2, and for any type that
            // IsRatioQtyType does not classify as false, which covers both the true and null
            // results. E.g. type 10 (null) shows it and type 4 (false) hides it.
            if (qtytype.Qty_type == 1 || qtytype.Qty_type == 2)
            {
                IsShowAllot = true;
            }
            else
            {
                if (IsRatioQtyType(qtytype) == false)
                {
                    IsShowAllot = false;
                }
                else
                {
                    IsShowAllot = true;
                }
            }

            // The current allocation code is read before AllotTypeInfos is replaced. The new list
            // holds new objects, so SetAllotType has to reselect by code.
            int oldAllotTypeValue = AllotTypeInfo.Qty_type;

            atypes = AccountsInitAllotTypes();
            atypes = SystemFunctionCenter.Instance.GetVaildList(atypes, false);
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(atypes);

            SetAllotType(oldAllotTypeValue);
            _notCalc = false;
        }

        /// <summary>
        /// 负责账户可以初始化分配类型用于特保账户
        /// </summary>
        protected virtual List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            List<OrderQtyTypeInfo> atypes = new List<OrderQtyTypeInfo>();

            // Group 0 and other groups differ in order and in whether code 2 is offered. In each
            // group, types classified true by IsRatioQtyType get only 9 and 1, while null and
            // false both get the full list.
            if (GroupID == 0)
            {
                if (QtyTypeInfo != null && IsRatioQtyType(QtyTypeInfo) == null)
                {
                    atypes.Add(new OrderQtyTypeInfo("无", 9));
                    atypes.Add(new OrderQtyTypeInfo("期初权重", 5));
                    atypes.Add(new OrderQtyTypeInfo("平均分配", 1));
                    atypes.Add(new OrderQtyTypeInfo("持仓权重", 4));
                    // Entry 6 keeps the same code in both cases; only its label switches to the
                    // funds wording when Dir is 3.
                    if (Dir != 3)
                    {
                        atypes.Add(new OrderQtyTypeInfo("可用权重", 6));
                    }
                    else
                    {
                        atypes.Add(new OrderQtyTypeInfo("可用资金权重", 6));
                    }
                    atypes.Add(new OrderQtyTypeInfo("净值权重", 3));
                    // Code 7 is added only for ClientType.PRODUCT or PRODUCT_Trust, which needs
                    // _calcParam to be set by this point.
                    if (_calcParam.ClientType == ClientType.PRODUCT || _calcParam.ClientType == ClientType.PRODUCT_Trust)
                    {
                        atypes.Add(new OrderQtyTypeInfo("产品净值权重", 7));
                    }
                }
                else
                {
                    if (QtyTypeInfo != null && IsRatioQtyType(QtyTypeInfo) == true)
                    {
                        atypes.Add(new OrderQtyTypeInfo("无", 9));
                        atypes.Add(new OrderQtyTypeInfo("平均分配", 1));
                    }
                    else
                    {
                        atypes.Add(new OrderQtyTypeInfo("无", 9));
                        atypes.Add(new OrderQtyTypeInfo("期初权重", 5));
                        atypes.Add(new OrderQtyTypeInfo("平均分配", 1));
                        atypes.Add(new OrderQtyTypeInfo("持仓权重", 4));
                        if (Dir != 3)
                        {
                            atypes.Add(new OrderQtyTypeInfo("可用权重", 6));
                        }
                        else
                        {
                            atypes.Add(new OrderQtyTypeInfo("可用资金权重", 6));
                        }
                        atypes.Add(new OrderQtyTypeInfo("净值权重", 3));
                        if (_calcParam.ClientType == ClientType.PRODUCT || _calcParam.ClientType == ClientType.PRODUCT_Trust)
                        {
                            atypes.Add(new OrderQtyTypeInfo("产品净值权重", 7));
                        }
                    }
                }
            }
            else
            {
                if (QtyTypeInfo != null && IsRatioQtyType(QtyTypeInfo) == null)
                {
                    atypes.Add(new OrderQtyTypeInfo("无", 9));
                    atypes.Add(new OrderQtyTypeInfo("平均分配", 1));
                    atypes.Add(new OrderQtyTypeInfo("账户权重", 2));
                    atypes.Add(new OrderQtyTypeInfo("净值权重", 3));
                    atypes.Add(new OrderQtyTypeInfo("持仓权重", 4));
                    atypes.Add(new OrderQtyTypeInfo("期初权重", 5));
                    if (Dir != 3)
                    {
                        atypes.Add(new OrderQtyTypeInfo("可用权重", 6));
                    }
                    else
                    {
                        atypes.Add(new OrderQtyTypeInfo("可用资金权重", 6));
                    }
                    if (_calcParam.ClientType == ClientType.PRODUCT || _calcParam.ClientType == ClientType.PRODUCT_Trust)//如果是产品,则增加产品净值权重
                    {
                        atypes.Add(new OrderQtyTypeInfo("产品净值权重", 7));
                    }
                }
                else
                {
                    if (QtyTypeInfo != null && IsRatioQtyType(QtyTypeInfo) == true)
                    {
                        atypes.Add(new OrderQtyTypeInfo("无", 9));
                        atypes.Add(new OrderQtyTypeInfo("平均分配", 1));
                    }
                    else
                    {
                        atypes.Add(new OrderQtyTypeInfo("无", 9));
                        atypes.Add(new OrderQtyTypeInfo("平均分配", 1));
                        atypes.Add(new OrderQtyTypeInfo("账户权重", 2));
                        atypes.Add(new OrderQtyTypeInfo("净值权重", 3));
                        atypes.Add(new OrderQtyTypeInfo("持仓权重", 4));
                        atypes.Add(new OrderQtyTypeInfo("期初权重", 5));
                        if (Dir != 3)
                        {
                            atypes.Add(new OrderQtyTypeInfo("可用权重", 6));
                        }
                        else
                        {
                            atypes.Add(new OrderQtyTypeInfo("可用资金权重", 6));
                        }
                        if (_calcParam.ClientType == ClientType.PRODUCT || _calcParam.ClientType == ClientType.PRODUCT_Trust)//如果是产品,则增加产品净值权重
                        {
                            atypes.Add(new OrderQtyTypeInfo("产品净值权重", 7));
                        }
                    }
                }
            }
            return atypes;
        }

        /// <summary>
        /// Three-way classification used by the allocation logic: true for 3, 8, 9, 15 and 17; null
        /// for 10, 11, 16, 19, 21, 22, 27, 31 and 32; false for every other code and for a null
        /// argument. Callers test with == true, == null, == false or != false, so the three results
        /// are not interchangeable.
        /// </summary>
        private bool? IsRatioQtyType(OrderQtyTypeInfo qtyType)
        {
            if (qtyType == null)
            {
                return false;
            }
            switch (qtyType.Qty_type)
            {
                case 3:
                case 8:
                case 9:
                case 15:
                case 17:
                    return true;
                case 10:
                case 11:
                case 16:
                case 19:
                case 21:
                case 22:
                case 27:
                case 31:
                case 32:
                    return null;
                default:
                    return false;
            }
        }

        public void SetAllotType(int oldValue)
        {
            // AutoSetAllotType is raised so the AllotTypeInfo assignments below don't record
            // themselves in QtyTypeDic. It is lowered at the end.
            AutoSetAllotType = true;

            // The argument is only a default. A remembered value for the current quantity-type key
            // wins, and when QtyTypeDic is empty the saved _localConfig.Allot_Qty_type replaces
            // it. E.g. with {2: 4} and Qty_type 2 outside strategy mode, allocation 4 is sought
            // whatever oldValue was.
            if (QtyTypeDic != null && QtyTypeDic.ContainsKey(QtyTypeInfo.Qty_type + (_isStrategy ? 10000 : 0)))
            {
                oldValue = QtyTypeDic[QtyTypeInfo.Qty_type + (_isStrategy ? 10000 : 0)];
            }
            if (QtyTypeDic == null || QtyTypeDic.Count == 0)//没有字典信息才用配置文件
            {
                oldValue = _localConfig.Allot_Qty_type;
            }

            // When the selector is hidden, nothing is assigned and the previous allocation stays
            // selected.
            if (IsShowAllot)
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == oldValue);

                // With no matching entry, or the 99 placeholder, types classified true or null
                // fall back to the first entry, and all others to code 1. E.g. Qty_type 3 falls
                // back to whatever GetVaildList left first of 9 and 1.
                if (AllotTypeInfo == null || AllotTypeInfo.Qty_type == 99)
                {
                    if (IsRatioQtyType(QtyTypeInfo) != false)
                    {
                        AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
                    }
                    else
                    {
                        AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == 1);
                    }
                }
            }
            AutoSetAllotType = false;
        }

        /// <summary>
        /// 根据数量类型设置输入框步长和单位
        /// </summary>
        /// <param name="qtytype"></param>
        protected virtual void SetVolumeLimitValue(OrderQtyTypeInfo qtytype, CodeInfo code)
        {
            if (qtytype == null)
            {
                return;
            }
            // Types 1 and 31, and type 6 when Dir is Direction.SELL, step by the code's MinUnit,
            // or 100 without a code. They take whole numbers with no practical upper limit and use
            // the stock unit.
            if (qtytype.Qty_type == 1
                || qtytype.Qty_type == 31 || (qtytype.Qty_type == 6 && Dir == Direction.SELL))
            {
                //可用数量 最大可买无需显示零头
                VolumeStepValue = code == null ? 100 : code.MinUnit;
                VolumeDecimal = 0;
                VolumeMaxnum = long.MaxValue;
                VolumeUnit = StockUnit;
            }
            else
            {
                // All other types take two decimals with a step of 1. Types 2, 32, 6 (when not
                // selling), 13 and 14 are entered in 万元 without a cap; the rest are percentages
                // capped at 100. E.g. type 4 gives step 1, 2 decimals, a maximum of 100 and unit
                // %.
                VolumeStepValue = 1;
                VolumeDecimal = 2;

                if (qtytype.Qty_type == 2 || qtytype.Qty_type == 32
                    || qtytype.Qty_type == 6
                    || qtytype.Qty_type == 13
                    || qtytype.Qty_type == 14)
                {
                    VolumeMaxnum = long.MaxValue;
                    VolumeUnit = "万元";
                }
                else
                {
                    VolumeMaxnum = 100;
                    VolumeUnit = "%";
                }
            }
            // This reads the stored QtyTypeInfo rather than the argument; when called from
            // OnQtyTypeChanged both are the same. Type 1 with a step of 10 shows 张, and every
            // other case shows 股.
            if (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 1)
            {
                AvailableVolumeUnit = VolumeStepValue == 10 ? "张" : "股";
                return;
            }
            AvailableVolumeUnit = "股";
        }

        /// <summary>
        /// 当选中价格类型后修改控件状态
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="value"></param>
        public virtual void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            // Types that take no price clear it. Through the Price setter this can start
            // OnPriceChanged and a recalculation.
            if (!NeedPrice())
            {
                Price = 0;
            }
        }

        /// <summary>
        /// 当选中分配类型后修改控件状态
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="value"></param>
        protected virtual void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
        }

        /// <summary>
        /// 改变价格后的动作
        /// </summary>
        public virtual void OnPriceChanged(bool isChanged, double value)
        {
            // Every real change clears _notCalc, checks the 5% deviation, refreshes AllAMT and,
            // with a code selected, recalculates the quantity.
            if (isChanged)
            {
                _notCalc = false;
                ValidatePrice();
                SetAllAMT();
                if (SelectedContractCode != null)
                {
                    // Outside the STAR, ExchangeNo 6 and non-bond ExchangeNo 1 group, a positive
                    // price switches the price type back to the first entry unless type 12 is
                    // selected. E.g. typing 10.5 for an ExchangeNo 2 code while type 4 is selected
                    // selects type 1. Inside that group the type is left alone.
                    if (value > 0.0000001 &&
                        !(ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode)) && SelectedContractCode.ExchangeNo != 6 &&
                        !(SelectedContractCode.ExchangeNo == 1 && !SelectedContractCode.IsBond))//科创板不需要判断，科创板不支持即成剩撤
                    {
                        if (PriceTypeInfo != null && PriceTypeInfo.Price_type != 12)
                        {
                            PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
                        }
                    }

                    IsShowRegistTips = true;

                    // Recalculation runs last, so it sees the final price type and AllAMT.
                    DoCalcQty();
                }
            }
        }

        private string _priceError;
        public string PriceError
        {
            get
            {
                return _priceError;
            }
            set
            {
                SetProperty(ref _priceError, value);
            }
        }

        private bool _showPriceVaild;
        public bool ShowPriceVaild
        {
            get { return _showPriceVaild; }
            set { SetProperty(ref _showPriceVaild, value); }
        }

        /// <summary>
        /// 验证输入的价格
        /// </summary>
        /// <returns></returns>
        private string ValidatePrice()
        {
            string msg = null;
            // Runs only when the quote belongs to the selected code and has a positive last price,
            // which also keeps the division away from zero. E.g. last price 10.00 and entry 10.60
            // give an offset of 0.06, above 0.05, so a 6.00% message is logged and ShowPriceVaild
            // is set.
            if (SelectedContractCode != null &&
                RealTimeData != null &&
                RealTimeData.StockCodeNo == SelectedContractCode.CodeNo &&
                RealTimeData.LastPrice > 0)
            {
                double offset = (_price.Value - RealTimeData.LastPrice) / RealTimeData.LastPrice;
                if (Math.Abs(offset) > 0.05)
                {
                    msg = string.Format("输入价格与最新价偏移比例为{0:P2},超过5%!", offset);
                    MessageLogCenter.Instance.AddErrorMessage(msg);
                    ShowPriceVaild = true;
                }
                else
                {
                    ShowPriceVaild = false;
                }
            }
            else
            {
                ShowPriceVaild = false;
            }

            // PriceError goes back to null whenever the price is in range or no matching quote
            // exists, so a stale warning never stays.
            PriceError = msg;
            return msg;
        }

        /// <summary>
        /// 修改订单量后的动作
        /// </summary>
        public virtual void OnVolumeChanged(bool isChanged, double value)
        {
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("value=" + value + ",ischanged=" + isChanged);
            if (isChanged)
            {
                // A real volume change clears _notCalc and recalculates. An unchanged value is
                // only logged.
                _notCalc = false;
                DoCalcQty();
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public virtual void VerifyChangeConfig()
        {
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        /// <param name="configType"></param>
        protected virtual void LoadConfig(ConfigType configType)
        {
            // The helper receives the current object and its result replaces _localConfig, so
            // later reads and saves use the loaded instance.
            _localConfig = SetupTemplateHelper.LoadTraderConfig(_localConfig, configType);
        }

        protected virtual void LoadHighNavConfig(ConfigType configType)
        {
            _localConfig = SetupTemplateHelper.LoadHighNavTraderConfig(_localConfig, configType);
        }

        protected virtual void SaveConfig(ConfigType configType)
        {
            SetupTemplateHelper.SaveTraderConfig(_localConfig, configType);
        }

        /// <summary>
        /// 加载嵌入式界面配置
        /// </summary>
        /// <param name="configType"></param>
        protected virtual void LoadViewConfig(ConfigType viewConfigType)
        {
            _localConfig = SetupTemplateHelper.LoadViewDefualtConfig(_localConfig, viewConfigType);

            // QtyTypeDic is replaced by what JSONHelper parses from _localConfig.QtyTypeDic, the
            // counterpart of GetQtyTypeDicJsonStr in SaveViewConfig.
            QtyTypeDic = JSONHelper.GetIntDicFromJson(_localConfig.QtyTypeDic, '&');

            // Lock flags go through their setters. IsLockQtyType and IsLockAllot write back only
            // once _loaded is true. IsLockPriceType copies the currently selected price type into
            // _localConfig.PriceType regardless of _loaded.
            IsLockAccount = _localConfig.IsLockAccount;
            IsLockDir = _localConfig.IsLockDir;
            IsLockPriceType = _localConfig.IsLockPriceType;
            IsLockQtyType = _localConfig.IsLockQtyType;
            IsLockOperator = _localConfig.IsLockOperator;
            IsLockAllot = _localConfig.IsLockAllot;
            IsLockTime = _localConfig.IsLockTime;
            // Going through the setter also updates LDPassivePriceUnit to match the loaded mode.
            LDPassivePriceMode = _localConfig.LDPassivePriceMode;
        }

        /// <summary>
        /// 保存嵌入式界面配置
        /// </summary>
        /// <param name="viewConfigType"></param>
        protected virtual void SaveViewConfig(ConfigType viewConfigType)
        {
            _localConfig.Dir = Dir;

            // Goal_Qty_type starts as 3 and keeps that value only when the quantity type is stored
            // as a buy or sell type. E.g. Dir BUY with IsLockQtyType true stores the type in
            // Goal_Qty_type and leaves BuyAmountType unchanged.
            _localConfig.Goal_Qty_type = 3;

            _localConfig.QtyTypeDic = JSONHelper.GetQtyTypeDicJsonStr(QtyTypeDic, '&');

            if (AllotTypeInfo != null)
            {
                // The saved allocation is allottype, the code last recorded while the selector was
                // shown, not necessarily the current AllotTypeInfo.
                _localConfig.Allot_Qty_type = allottype;
            }

            if (IsLockAllot)
            {
                _localConfig.LockAllot_Qty_type = allottype;
            }

            if (Dir == Direction.BUY && !IsLockQtyType)
            {
                _localConfig.BuyAmountType = QtyTypeInfo.Qty_type;
            }
            else if (Dir == Direction.SELL && !IsLockQtyType)
            {
                _localConfig.SellAmountType = QtyTypeInfo.Qty_type;
            }
            else
            {
                _localConfig.Goal_Qty_type = QtyTypeInfo.Qty_type;
            }


            // A missing price type is saved as 0. On reload, PriceTypeInfosInit then finds no
            // match and falls back to the first entry.
            _localConfig.PriceType = PriceTypeInfo == null ? 0 : PriceTypeInfo.Price_type;

            _localConfig.IsLockPriceType = IsLockPriceType;
            _localConfig.IsLockAccount = IsLockAccount;
            _localConfig.IsLockDir = IsLockDir;
            _localConfig.IsLockQtyType = IsLockQtyType;
            _localConfig.IsLockOperator = IsLockOperator;
            _localConfig.IsLockAllot = _isLockAllot;
            _localConfig.IsLockTime = IsLockTime;
            _localConfig.LDPassivePriceMode = LDPassivePriceMode;

            SetupTemplateHelper.SaveViewDefualtConfig(_localConfig, viewConfigType);
        }

        /// <summary>
        /// 改变锁定的数量类型
        /// </summary>
        /// <param name="value"></param>
        protected virtual void OnLockQtyTypeChanged(bool value)
        {

        }

        /// <summary>
        /// 判断交易是否需要填写有效价格
        /// </summary>
        /// <returns></returns>
        protected bool NeedPrice()
        {
            // Checked in this order: command mode never needs a price and HK codes always do.
            // Otherwise types 1 and 12 need one, as does the state with no price type selected.
            // E.g. type 5 on a non-HK code needs none.
            if (_isCommand)
            {
                return false;
            }

            if (_isHK)
            {
                return true;
            }

            if (PriceTypeInfo == null)
            {
                return true;
            }

            if (PriceTypeInfo.Price_type == 1 || PriceTypeInfo.Price_type == 12)
            {
                return true;
            }

            return false;
        }

        protected virtual bool NeedPriceCondition()
        {
            return true;
        }

        /// <summary>
        /// 初始化快捷键
        /// </summary>
        protected void ShortCutKeyInit()
        {
            iskjq = _localConfig.IsKJQ;
            isdiffdir = _localConfig.IsDiffDir;
            // Quick quantities are rounded to _quickQtyDec places, 1 by default. Each label gains
            // a % suffix when its ShortCutType flag is false. E.g. 12.34 with ShortCutType1 false
            // gives KJQty1 12.3 and the label "12.3%".
            KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
            KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
            KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
            KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
            KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);

            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");
        }

        /// <summary>
        /// 设置价格文本
        /// </summary>
        protected void SetPriceText()
        {
            // The price field reads 保护限价 only for STAR-market codes, ExchangeNo 6 and non-bond
            // ExchangeNo 1, while a type other than 1 or 12 is selected and the price type
            // selector is visible. Every other state uses 订单价格.
            if (SelectedContractCode != null)
            {
                if (ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode) ||
                    SelectedContractCode.ExchangeNo == 6 ||
                    (SelectedContractCode.ExchangeNo == 1 && !SelectedContractCode.IsBond))
                {
                    if (PriceTypeInfo != null && PriceTypeInfo.Price_type != 1 && PriceTypeInfo.Price_type != 12 &&
                        IsPriceTypeVisiable)
                    {
                        PriceText = "保护限价";
                    }
                    else
                    {
                        PriceText = "订单价格";
                    }
                }
                else
                {
                    PriceText = "订单价格";
                }
            }
            else
            {
                PriceText = "订单价格";
            }
        }

        /// <summary>
        /// 设置Price的小数位数，港股的价格可能不是按照小数位数来规定的
        /// </summary>
        /// <param name="value"></param>
        protected double SetPriceDecimal(CodeInfo code, double value)
        {
            if (code == null) return value;

            // HK codes and ExchangeNo 21 use a tick table. The band with begin_price <= value <
            // end_price for the selected code's StockType gives the step, or 0.001 when none
            // matches. Decimals come from the step's precision, at least 3 in command mode, and
            // GetHKPrice fits the value to that step. PriceStepValue and PriceDecimal change as
            // side effects.
            if (code.IsHK || code.ExchangeNo == 21)//港股
            {
                var model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= value && value < o.end_price && SelectedContractCode.StockType == o.stock_type);
                if (model != null)
                {
                    PriceStepValue = model.step_price;
                }
                else
                {
                    PriceStepValue = 0.001;
                }
                var decine = CalculateHelper.GetPrecision(PriceStepValue);
                if (_isCommand)
                {
                    PriceDecimal = decine < 3 ? 3 : decine;
                }
                else
                {
                    PriceDecimal = decine;
                }
                return CalculateHelper.GetHKPrice(value, PriceStepValue, PriceDecimal);
            }
            else
            {
                // Other markets simply round to the code's Precision, e.g. Precision 3 turns
                // 5.12345 into 5.123.
                return Math.Round(value, code.Precision);
            }
        }

        /// <summary>
        /// 根据是否债券交易展示控价
        /// </summary>
        /// <param name="code"></param>
        private void SetBondView(CodeInfo code)
        {
            if (code == null) return;

            // StockUnit is taken from the code before either branch, so for quantity type 1
            // VolumeUnit shows the new unit.
            StockUnit = code.StockUnit;
            if (!code.IsBond)
            {
                if (QtyTypeInfo.Qty_type == 1)
                {
                    VolumeUnit = StockUnit;
                }

                // Non-bond codes hide the bond panel and briefly show the price itself as the full
                // amount. The BondBaseInfo assignment at the end then recomputes it.
                IsBondShow = Visibility.Collapsed;
                AllAMT = Price.Value;
                PriceNumStyle = (Style)Application.Current.TryFindResource("NormalRadNumericUpDownStyle");
            }
            else
            {
                // Bonds hide the price type selector, which relabels the price through
                // SetPriceText, and reset to the first price type. Only then is the bond panel
                // shown with the read-only full-amount style.
                IsPriceTypeVisiable = false;

                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();

                if (QtyTypeInfo.Qty_type == 1)
                {
                    VolumeUnit = StockUnit;
                }

                IsBondShow = Visibility.Visible;
                PriceNumStyle = (Style)Application.Current.TryFindResource("ReadOnlyRadNumericUpDownAddTextBlock_AllAMT");
            }
            // Assigning a BondBaseInfo built from the code goes through the setter, so
            // OnBondBaseInfoChanged recomputes AllAMT when SetProperty reports a change.
            SelectStockBaseInfo = new BondBaseInfo(code);
        }

        #endregion
    }
}

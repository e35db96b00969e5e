/*
 * Three dialog view models for switching strategies, each closing through Close(true) when its
 * command runs. The confirm dialog only sorts a list of StrategyInfo into buy and sell collections
 * by Dir value for display. The hint dialog sorts the same way through DirectionConst, then places
 * an order for every strategy on background tasks in timed batches and counts results as order
 * callbacks reach the dispatcher. The execution-parameter dialog loads its settings from
 * ConfigCenter for one ConfigType in its constructor and exposes them for editing. On OK it writes
 * them back and saves, storing the cancel-confirm flag under a paired ConfigType.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Threading.Tasks;

namespace TradeBase
{
    /// <summary>
    /// Read-only preview of the strategies about to be switched: ShowInfos fills the lists and
    /// hides a section, and ConfirmCommand closes with a true result; no order is placed here.
    /// </summary>
    public class DlgSwitchStrategyConfirmViewModel : LDWindowViewModel
    {
        #region Fields

        /// <summary>
        /// Both visibility fields start at the enum default, Visible, so each section shows unless
        /// ShowInfos collapses it.
        /// </summary>
        private System.Windows.Visibility _isSellVisi;
        private System.Windows.Visibility _isBuyVisi;
        private ObservableCollection<StrategyInfo> _sellItems;
        private ObservableCollection<StrategyInfo> _buyItems;

        #endregion

        #region Constructors

        /// <summary>
        /// The ConfigType is only stored and exposed; no member of this class reads it.
        /// </summary>
        public DlgSwitchStrategyConfirmViewModel(ConfigType configType)
        {
            ConfigType = configType;
        }

        #endregion
        #region Properties

        public System.Windows.Visibility IsSellVisi
        {
            get => _isSellVisi;
            set => SetProperty(ref _isSellVisi, value);
        }
        public System.Windows.Visibility IsBuyVisi
        {
            get => _isBuyVisi;
            set => SetProperty(ref _isBuyVisi, value);
        }

        /// <summary>
        /// A dir of 1 collapses the sell section and a dir of 2 collapses the buy section; any
        /// other value leaves both visible.
        /// </summary>
        public void ShowInfos(List<StrategyInfo> strategyList, int dir)
        {
            if (dir == 1)
                IsSellVisi = System.Windows.Visibility.Collapsed;
            if (dir == 2)
                IsBuyVisi = System.Windows.Visibility.Collapsed;
            // Sorting uses fixed Dir sets: 1, 5, 8 and 25 go to BuyItems, and 2, 6 and 7 go to
            // SellItems. A strategy with any other Dir appears in neither list. Each call builds
            // new collections, so earlier contents are replaced rather than appended to, and a
            // null strategyList makes Where throw.
            BuyItems = new ObservableCollection<StrategyInfo>(strategyList.Where(item => item.Dir == 1 || item.Dir == 5 || item.Dir == 8 || item.Dir == 25));
            SellItems = new ObservableCollection<StrategyInfo>(strategyList.Where(item => item.Dir == 2 || item.Dir == 6 || item.Dir == 7));
        }

        public ObservableCollection<StrategyInfo> SellItems
        {
            get => _sellItems;
            set => SetProperty(ref _sellItems, value);
        }

        public ObservableCollection<StrategyInfo> BuyItems
        {
            get => _buyItems;
            set => SetProperty(ref _buyItems, value);
        }

        private System.Windows.Input.ICommand confirmCommand;

        /// <summary>
        /// Created on first read and cached, so every binding shares one command instance.
        /// </summary>
        public System.Windows.Input.ICommand ConfirmCommand
        {
            get
            {
                if (confirmCommand == null)
                {
                    confirmCommand = new Telerik.Windows.Controls.DelegateCommand(DoConfirm);
                }
                return confirmCommand;
            }
        }
        public ConfigType ConfigType
        {
            get;
            set;
        }
        /// <summary>
        /// The command parameter is ignored; the dialog simply closes with a true result.
        /// </summary>
        private void DoConfirm(object obj)
        {
            Close(true);
        }

        #endregion

    }
    /// <summary>
    /// Shows the strategies being switched and also sends their orders: ShowInfos starts the
    /// orders, and AfterOrder feeds SuccessCount and FailCount, which the view can bind to while
    /// callbacks arrive.
    /// </summary>
    public class DlgSwitchStrategyHintViewModel : LDWindowViewModel
    {
        #region Fields

        private int _failCount;
        private int _successCount;
        private System.Windows.Visibility _isSellVisi;
        private System.Windows.Visibility _isBuyVisi;
        private ObservableCollection<StrategyInfo> _sellItems;
        private ObservableCollection<StrategyInfo> _buyItems;

        #endregion

        #region Properties

        /// <summary>
        /// Both counters are reset to zero at the start of each ShowInfos and are incremented only
        /// on the dispatcher thread, by AfterOrder.
        /// </summary>
        public int FailCount
        {
            get => _failCount;
            set => SetProperty(ref _failCount, value);
        }

        public int SuccessCount
        {
            get => _successCount;
            set => SetProperty(ref _successCount, value);
        }
        public System.Windows.Visibility IsSellVisi
        {
            get => _isSellVisi;
            set => SetProperty(ref _isSellVisi, value);
        }
        public System.Windows.Visibility IsBuyVisi
        {
            get => _isBuyVisi;
            set => SetProperty(ref _isBuyVisi, value);
        }

        public ObservableCollection<StrategyInfo> SellItems
        {
            get => _sellItems;
            set => SetProperty(ref _sellItems, value);
        }

        public ObservableCollection<StrategyInfo> BuyItems
        {
            get => _buyItems;
            set => SetProperty(ref _buyItems, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The getter builds a new Prism command on every read instead of caching one.
        /// </summary>
        public Microsoft.Practices.Prism.Commands.DelegateCommand ConfirmCommand
        {
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoConfirm);
            }
        }

        private void DoConfirm()
        {
            Close(true);
        }

        /// <summary>
        /// 显示策略调出界面
        /// </summary>
        /// <param name="strategyInfo">调出的策略</param>
        /// <param name="dir">买或者卖方向</param>
        public void ShowInfos(List<StrategyInfo> strategyInfo, int dir)
        {
            // A dir of 1 hides the sell list and a dir of 2 hides the buy list; other values leave
            // both shown because the fields default to Visible.
            if (dir == 1)
                IsSellVisi = System.Windows.Visibility.Collapsed;
            if (dir == 2)
                IsBuyVisi = System.Windows.Visibility.Collapsed;
            // Membership comes from DirectionConst.PositiveDir and NegativeDir rather than fixed
            // numbers. A Dir in neither set is not displayed but is still ordered below, because
            // the loops walk the whole input list.
            BuyItems = new ObservableCollection<StrategyInfo>(strategyInfo.Where(o => DirectionConst.PositiveDir.Contains (o.Dir)));
            SellItems = new ObservableCollection<StrategyInfo>(strategyInfo.Where(o => DirectionConst.NegativeDir.Contains(o.Dir)));
            #region 执行下单
            // Reset before any task starts, so callbacks from this run are counted from zero.
            FailCount = 0;
            SuccessCount = 0;
            // RCount is the batch size: the input is split into Count / rc full batches plus a
            // remainder. With 25 strategies and rc 10, the loop sends batches of 10 and 10 and the
            // remainder block sends 5. With 8 strategies the loop runs zero times and all 8 go
            // through the remainder block.
            int rc = ConfigCenter.Instance.GridViewReflashTS.RCount;
            List<StrategyInfo> items = strategyInfo;
            for (var i = 0; i < items.Count() / rc; i++)
            {
                // Skip and Take select items i*rc through i*rc+rc-1 of the original list.
                var strategies = items.Skip(i * rc).Take(rc);
                if (strategies != null && strategies.Count() > 0)
                {
                    foreach (var item in strategies)
                    {
                        // The status text is set on the calling thread before the task is queued,
                        // so each item shows it even before its order starts.
                        item.OrderMsg = "策略下达中";
                        // Each order runs on its own thread-pool task, so items within a batch are
                        // sent concurrently and in no fixed order. The foreach variable is fresh
                        // for each iteration, so each task captures its own item.
                        Task.Run(() =>
                        {
                            // Any exception from logging or ordering is swallowed, so this code
                            // increments neither counter for that item; only the callback passed
                            // to DoOrder changes the counts.
                            try
                            {
                                item.AddDoOrderLog();
                                item.DoOrder(AfterOrder);
                            }
                            catch
                            {
                            }
                        });
                    }
                }
                // The pause follows every full batch, including the last one, and blocks the
                // thread that called ShowInfos. For example, 25 items with rc 10 block it for
                // about two seconds, and the remainder batch adds no pause.
                Thread.Sleep(1000);
            }
            // Handles the items left over after the full batches; when the list divides evenly by
            // rc, this block is skipped.
            if (items.Count() % rc > 0)
            {
                var remain = items.Count() % rc;
                // Count / rc * rc uses integer division to find where the full batches ended: 25 /
                // 10 * 10 = 20, so Skip(20).Take(5) yields the last five items.
                var strategies = items.Skip(items.Count() / rc * rc).Take(remain);
                if (strategies != null && strategies.Count() > 0)
                {
                    foreach (var item in strategies)
                    {
                        item.OrderMsg = "策略下达中";
                        Task.Run(() =>
                        {
                            try
                            {
                                item.AddDoOrderLog();
                                item.DoOrder(AfterOrder);
                            }
                            catch
                            {
                            }
                        });
                    }
                }

            }

           
            #endregion

        }

        /// <summary>
        /// Order callback that may be invoked from a background task. BeginInvoke queues the update
        /// onto the dispatcher, so the counters change only on the UI thread, one increment at a
        /// time, and bound counts refresh there. obj is not used.
        /// </summary>
        private void AfterOrder(bool isSuccess, object obj)
        {

            this.Dispatcher.BeginInvoke(new Action(() => {
                if (isSuccess)
                {
                    SuccessCount++;
                }
                else
                {
                    FailCount++;
                }
            }));

        }
        #endregion
    }
    /// <summary>
    /// Editor for the execution settings of one ConfigType: the constructor loads every value from
    /// ConfigCenter with a built-in fallback, the properties hold the edits, and OKCommand writes
    /// them back, saves and closes. Nothing is persisted unless DoSave runs.
    /// </summary>
    public class DlgSwitchExeParamViewModel : LDWindowViewModel
    {
        #region Fields

        private OrderQtyTypeInfo qtyTypeInfo;
        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private double _volume;
        private double _volumeMax = 100;
        private string _volumeUnit;
        private double _volumeStepValue = 0.01;
        private int _volumeDecimal = 2;
        private bool _isSwitchLinkModify;

        private ConfigType _configType;
        private bool _isBeforConfirm;
        private bool _isBeforCancelConfirm;
        private bool _afterConfirm;
        private bool _isFocusOK;
        private bool _isFocusCancel;
        private double _shortcutValue1;
        private double _shortcutValue2;
        private double _shortcutValue3;
        private double _shortcutValue4;
        private bool _byAbsoluteValue;
        private bool _byPercentage;
        private bool isLinkModify;
        private bool _afterClear;
        private System.Windows.Visibility isExeOrder = System.Windows.Visibility.Collapsed;

        #endregion

        #region Constructors

        /// <summary>
        /// IsExeOrder becomes visible only for CL3010 and otherwise keeps its Collapsed initial
        /// value. Init must run after _configType is assigned, because every read in it uses that
        /// type.
        /// </summary>
        public DlgSwitchExeParamViewModel(ConfigType configType)
        {
            _configType = configType;
            if (_configType == ConfigType.CL3010)
            {
                IsExeOrder = System.Windows.Visibility.Visible;
            }
            Init();

        }

        private void Init()
        {
            // The fallbacks passed here are: confirmation before and after both on, focus type 1,
            // shortcuts 100, 55, 33 and 25, and absolute offsets.
            IsBeforConfirm = ConfigCenter.Instance.GetConfigBool(_configType, "befor_confirm", true);
            // Focus is stored as a number: 1 gives focus to OK and any other stored value selects
            // Cancel. DoSave writes it back as 1 or 0.
            IsFocusOK = ConfigCenter.Instance.GetConfigInt(_configType, "focus_type", 1) == 1;
            IsFocusCancel = !IsFocusOK;
            AfterConfirm = ConfigCenter.Instance.GetConfigBool(_configType, "after_confirm", true);

            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value1", 100);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value2", 55);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value4", 25);

            // offset_way holds only the absolute-value flag; ByPercentage is derived here as its
            // opposite and is not written by DoSave.
            ByAbsoluteValue = ConfigCenter.Instance.GetConfigBool(_configType, "offset_way", true);
            ByPercentage = !ByAbsoluteValue;
            // Loaded from the same paired ConfigType that the branch at the end of DoSave writes it to.
            IsBeforCancelConfirm = ConfigCenter.Instance.GetConfigBool(_configType == ConfigType.CL3030 ? ConfigType.CL3034 : _configType == ConfigType.CL3031 ? ConfigType.CL3035 : _configType == ConfigType.CL3021 ? ConfigType.CL3049 : ConfigType.CL3094, "is_befor_cancel_confirm", true);


            AfterClear = ConfigCenter.Instance.GetConfigBool(_configType, "clean_code", false);

            ISLinkModify = ConfigCenter.Instance.GetConfigBool(_configType, "is_LinkModify", false);

            IsSwitchLinkModify = ConfigCenter.Instance.GetConfigBool(_configType, "IsSwitchLinkModify", false);

            QtyInfosInit();
        }

        /// <summary>
        /// Builds the quantity-type choices, each a label paired with a Qty_type code, then selects
        /// the stored default and restores its amount.
        /// </summary>
        private void QtyInfosInit()
        {
            var infos = new List<OrderQtyTypeInfo>();
            infos.Add(new OrderQtyTypeInfo("绝对金额", 2));
            infos.Add(new OrderQtyTypeInfo("持仓比例", 4));
            infos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
            infos.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
            infos.Add(new OrderQtyTypeInfo("产品净值比例", 11));
            infos.Add(new OrderQtyTypeInfo("可用比例", 5));
            infos.Add(new OrderQtyTypeInfo("期初可用比例", 23));
            // The type 27 entry is offered only when SystemFunctionCenter lists 27 in
            // TradeStrategySetList.
            if (SystemFunctionCenter.Instance.TradeStrategySetList.Any(o => o == 27))
            {
                infos.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
            }
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(infos);
            // The fallback type 4 matches the second entry, a percentage type, and the fallback
            // amount is 0.
            int defaultQty = ConfigCenter.Instance.GetConfigInt(_configType, "DefaultQty", 4);
            double defaultQtyValue = ConfigCenter.Instance.GetConfigDouble(_configType, "DefaultQtyValue", 0);
            // Assigning QtyTypeInfo runs its setter, which sets unit, step, precision and maximum
            // and resets Volume to 0, so the stored amount must be assigned afterwards. If the
            // stored type is not in the list, such as 27 while that entry is not offered,
            // FirstOrDefault returns null and the unit settings keep their initial values.
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(x => x.Qty_type == defaultQty);
            // Volume rounds with the precision just chosen: a stored 12.6 under type 2 (0
            // decimals) becomes 13, while under a percentage type 12.3456 becomes 12.35.
            Volume = defaultQtyValue;
        }
        #endregion

        #region Properties
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return qtyTypeInfos; }
            set
            {
                SetProperty(ref qtyTypeInfos, value);
            }
        }
        /// <summary>
        /// The selection is stored and raised before the unit fields change; a null selection
        /// leaves the unit fields and Volume untouched.
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set
            {
                SetProperty(ref qtyTypeInfo, value);
                if (value != null)
                {
                    // Type 2 is edited in whole 万元 with no practical upper bound; every other type
                    // is a percentage with two decimals, a step of 0.01 and a maximum of 100.
                    if (value.Qty_type == 2)
                    {
                        VolumeUnit = "万元";
                        VolumeStepValue = 1;
                        VolumeDecimal = 0;
                        VolumeMax = Double.MaxValue;
                    }
                    else
                    {
                        VolumeUnit = "%";
                        VolumeStepValue = 0.01;
                        VolumeDecimal = 2;
                        VolumeMax = 100;
                    }
                    // Any non-null selection clears the amount, even reselecting the same item,
                    // because this block runs whether or not SetProperty saw a change.
                    Volume = 0;
                }
            }
        }


        public double Volume
        {
            get => _volume;
            set
            {
                // Rounding uses the current VolumeDecimal, so it depends on QtyTypeInfo being set
                // first. VolumeMax is not enforced here; it is only exposed for the view.
                value = Math.Round(value, VolumeDecimal);
                SetProperty(ref _volume, value);
            }
        }

        public double VolumeMax
        {
            get => _volumeMax;
            set => SetProperty(ref _volumeMax, value);
        }

        public string VolumeUnit
        {
            get => _volumeUnit;
            set => SetProperty(ref _volumeUnit, value);
        }

        public double VolumeStepValue
        {
            get => _volumeStepValue;
            set => SetProperty(ref _volumeStepValue, value);
        }

        public int VolumeDecimal
        {
            get => _volumeDecimal;
            set => SetProperty(ref _volumeDecimal, value);
        }
        public bool IsSwitchLinkModify
        {
            get => _isSwitchLinkModify;
            set => SetProperty(ref _isSwitchLinkModify, value);
        }

        public System.Windows.Visibility IsExeOrder
        {
            get => isExeOrder;
            set => SetProperty(ref isExeOrder, value);
        }

        public bool IsBeforConfirm
        {
            get => _isBeforConfirm;
            set => SetProperty(ref _isBeforConfirm, value);
        }
        public bool IsBeforCancelConfirm
        {
            get => _isBeforCancelConfirm;
            set => SetProperty(ref _isBeforCancelConfirm, value);
        }
        public bool AfterConfirm
        {
            get => _afterConfirm;
            set => SetProperty(ref _afterConfirm, value);
        }

        public bool IsFocusOK
        {
            get => _isFocusOK;
            set => SetProperty(ref _isFocusOK, value);
        }

        public bool IsFocusCancel
        {
            get => _isFocusCancel;
            set => SetProperty(ref _isFocusCancel, value);
        }

        public double ShortcutValue1
        {
            get => _shortcutValue1;
            set => SetProperty(ref _shortcutValue1, value);
        }

        public double ShortcutValue2
        {
            get => _shortcutValue2;
            set => SetProperty(ref _shortcutValue2, value);
        }

        public double ShortcutValue3
        {
            get => _shortcutValue3;
            set => SetProperty(ref _shortcutValue3, value);
        }

        public double ShortcutValue4
        {
            get => _shortcutValue4;
            set => SetProperty(ref _shortcutValue4, value);
        }

        public bool ByAbsoluteValue
        {
            get => _byAbsoluteValue;
            set => SetProperty(ref _byAbsoluteValue, value);
        }

        public bool ByPercentage
        {
            get => _byPercentage;
            set => SetProperty(ref _byPercentage, value);
        }

        public bool ISLinkModify
        {
            get => isLinkModify;
            set => SetProperty(ref isLinkModify, value);
        }


        public bool AfterClear
        {
            get => _afterClear;
            set => SetProperty(ref _afterClear, value);
        }

        #endregion

        #region 执行命令
        private System.Windows.Input.ICommand okCommand;
        public System.Windows.Input.ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSave);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Writes every edited value to _configType and saves it. It then writes the cancel-confirm
        /// flag to the paired type and saves that separately, and both saves finish before the
        /// dialog closes.
        /// </summary>
        private void DoSave()
        {
            ConfigCenter.Instance.SetConfigBool(_configType, "befor_confirm", IsBeforConfirm);
            ConfigCenter.Instance.SetConfigInt(_configType, "focus_type", IsFocusOK ? 1 : 0);
            ConfigCenter.Instance.SetConfigBool(_configType, "after_confirm", AfterConfirm);
            ConfigCenter.Instance.SetConfigDouble(_configType, "shortcut_value1", ShortcutValue1);
            ConfigCenter.Instance.SetConfigDouble(_configType, "shortcut_value2", ShortcutValue2);
            ConfigCenter.Instance.SetConfigDouble(_configType, "shortcut_value3", ShortcutValue3);
            ConfigCenter.Instance.SetConfigDouble(_configType, "shortcut_value4", ShortcutValue4);
            ConfigCenter.Instance.SetConfigBool(_configType, "offset_way", ByAbsoluteValue);
            ConfigCenter.Instance.SetConfigBool(_configType, "clean_code", AfterClear);
            ConfigCenter.Instance.SetConfigBool(_configType, "is_LinkModify", ISLinkModify);
            // QtyTypeInfo is null when the stored default type was not in the list; the stored
            // type is then kept.
            if (QtyTypeInfo != null)
                ConfigCenter.Instance.SetConfigInt(_configType, "DefaultQty", QtyTypeInfo.Qty_type);
            // Volume is saved even when QtyTypeInfo is null; in that case it was rounded to the
            // initial two decimals.
            ConfigCenter.Instance.SetConfigDouble(_configType, "DefaultQtyValue", Volume);
            ConfigCenter.Instance.SetConfigBool(_configType, "IsSwitchLinkModify", IsSwitchLinkModify);
            ConfigCenter.Instance.SaveConfig(_configType);
            // The pairing is CL3030 to CL3034, CL3031 to CL3035, CL3021 to CL3049, and every other
            // type, CL3010 included, to CL3094. This chain must stay in step with the conditional
            // in Init, or the flag would be read from a different type than the one it is written
            // to.
            if (_configType == ConfigType.CL3030)
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.CL3034, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                ConfigCenter.Instance.SaveConfig(ConfigType.CL3034);
            }
            else if (_configType == ConfigType.CL3031)
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.CL3035, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                ConfigCenter.Instance.SaveConfig(ConfigType.CL3035);
            }
            else if (_configType == ConfigType.CL3021)
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.CL3049, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                ConfigCenter.Instance.SaveConfig(ConfigType.CL3049);
            }
            else
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.CL3094, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                ConfigCenter.Instance.SaveConfig(ConfigType.CL3094);
            }
            // Closes with a true result only after both saves have run.
            Close(true);
        }

        #endregion
    }
}

/*
 * Holds the editable state of one buy/sell code-swap row, meaning the code to sell, the code to
 * buy and a quantity with its type, for WPF binding through Prism's BindableBase. UpdateChange
 * builds the list of quantity types and loads the configured default type and value. Choosing a
 * quantity type then sets the unit, step, decimals and maximum that the Volume setter rounds to.
 * Changes flow out through events: OnLinkedValueChanged on type or volume edits,
 * DoSellStockCodeArg on a new sell code, and DoOKEventArg from the confirm and delete commands.
 */
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TradeBase
{
    /// <summary>
    /// 无易变更类
    /// </summary>
    public class ChangeStockInfo : BindableBase
    {
        public event Action<ChangeStockInfo, bool, bool> DoOKEventArg;
        public event Action<ChangeStockInfo, StockCodeInfo> DoSellStockCodeArg;
        public event Action<ChangeStockInfo, bool> OnLinkedValueChanged;

        private bool isinit;
        /// <summary>
        /// Runs UpdateChange at once, so a new row already has its type list, default type and
        /// default volume.
        /// </summary>
        public ChangeStockInfo(int dimension = 1)
        {
            UpdateChange(dimension);
        }

        /// <summary>
        /// Rebuilds only on the first call or when the dimension changes; any other call does
        /// nothing and leaves the current selection and volume intact.
        /// </summary>
        public void UpdateChange(int dimension)
        {
            // Falls back to the current type, or 4 before any is chosen, when config has no
            // DefaultQty entry.
            int defaultType = QtyTypeInfo == null ? 4 : QtyTypeInfo.Qty_type;
            if (dimension != this.dimension || !isinit)
            {
                this.dimension = dimension;

                List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
                list.Add(new OrderQtyTypeInfo("绝对金额", (int)CodeQtyType.ABSOLUTE_VALUE));
                list.Add(new OrderQtyTypeInfo("持仓比例", (int)CodeQtyType.POSITION_RATIO));

                // The two trading-group ratio types are offered only for dimension 1.
                if (this.dimension == 1)
                {
                    list.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)CodeQtyType.GR_EST_W));
                    list.Add(new OrderQtyTypeInfo("交易组净值比例", (int)CodeQtyType.GR_CUR_ASSET));
                }
                list.Add(new OrderQtyTypeInfo("产品净值比例", (int)CodeQtyType.PF_CUR_ASSET));
                list.Add(new OrderQtyTypeInfo("可用比例", (int)CodeQtyType.AVAILABLE_RATIO));
                list.Add(new OrderQtyTypeInfo("期初可用比例", (int)CodeQtyType.PF_BEG_AVAIL));
                // The adjusted-asset-ratio type appears only when the system strategy settings
                // include ADJUST_ASSET_RATIO.
                if (SystemFunctionCenter.Instance.TradeStrategySetList.Any(o=>o ==(int)CodeTradeStrategySet.ADJUST_ASSET_RATIO))
                {
                    list.Add(new OrderQtyTypeInfo("产品调整资产比例", (int)CodeQtyType.PF_ADJ_RATIO));
                }
                QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);

                int qtyType = ConfigCenter.Instance.GetConfigInt(_configType, "DefaultQty", defaultType);
                double volume = ConfigCenter.Instance.GetConfigDouble(_configType, "DefaultQtyValue", 0);
                // If the configured type is not in the list, this yields null, and the unit, step
                // and decimals keep their previous values.
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Qty_type == qtyType);
                // Must follow the QtyTypeInfo assignment, because that setter resets Volume to 0
                // and sets VolumeDecimal. For example, a configured 12.3456 on a percent type is
                // stored as 12.35.
                Volume = volume;
                isinit = true;
            }

        }

        /// <summary>
        /// Taken from the clock ticks at construction.
        /// </summary>
        public long Id = DateTime.Now.Ticks;
        /// <summary>
        /// Written by UpdateChange and compared there to decide whether to rebuild.
        /// </summary>
        public int dimension = 1;

        /// <summary>
        /// Config section for reading the default type and value. It is set by its initializer
        /// before the constructor body calls UpdateChange.
        /// </summary>
        private ConfigType _configType = ConfigType.NEW_ORDER_GROUP_BUY;

        public event Action<ChangeStockInfo> OnCanBringInStockCodeChanged;
        private bool _canBringInStockCode;
        /// <summary>
        /// 从标的池拖入的代码
        /// </summary>
        public bool CanBringInStockCode
        {
            get { return _canBringInStockCode; }
            // Raises OnCanBringInStockCodeChanged on every assignment, even the same value. It
            // does not raise PropertyChanged.
            set
            {
                _canBringInStockCode = value;
                OnCanBringInStockCodeChanged?.Invoke(this);
            }
        }

        private Visibility crossButtonVisibility = Visibility.Hidden;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty(ref crossButtonVisibility, value); }
        }

        private StockCodeInfo _sellStockCodeInfo;
        public StockCodeInfo SellStockCodeInfo
        {
            get { return _sellStockCodeInfo; }
            set
            {
                // DoSellStockCodeArg fires only when a different reference is assigned.
                if (_sellStockCodeInfo != value)
                {
                    SetProperty(ref _sellStockCodeInfo, value);
                    DoSellStockCodeArg?.Invoke(this, value);
                }
            }
        }

        private string _sellCodeText;
        public string SellCodeText
        {
            get { return _sellCodeText; }
            set
            {
                if (_sellCodeText != value)
                {
                    SetProperty(ref _sellCodeText, value);
                }
            }
        }

        /// <summary>
        /// Unlike the sell side, changing the buy code raises only PropertyChanged.
        /// </summary>
        private StockCodeInfo _buyStockCodeInfo;
        public StockCodeInfo BuyStockCodeInfo
        {
            get { return _buyStockCodeInfo; }
            set
            {
                if (_buyStockCodeInfo != value)
                {
                    SetProperty(ref _buyStockCodeInfo, value);
                }
            }
        }

        private string _buyCodeText;
        public string BuyCodeText
        {
            get { return _buyCodeText; }
            set
            {
                if (_buyCodeText != value)
                {
                    SetProperty(ref _buyCodeText, value);
                }
            }
        }

        private ObservableCollection<OrderQtyTypeInfo> _qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return _qtyTypeInfos; }
            set { SetProperty(ref _qtyTypeInfos, value); }
        }

        private OrderQtyTypeInfo _qtyTypeInfo;
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return _qtyTypeInfo; }
            // The code after SetProperty runs even when the same item is reassigned, so any
            // non-null assignment resets the volume.
            set
            {
                SetProperty(ref _qtyTypeInfo, value);
                if (value != null)
                {
                    // Absolute amounts take whole-number steps with no upper limit; every other
                    // type is a percentage with two decimals, capped at 100.
                    if (value.Qty_type == (int)CodeQtyType.ABSOLUTE_VALUE)
                    {
                        VolumeUnit = "万元";
                        VolumeStepValue = 1;
                        VolumeDecimal = 0;
                        VolumeMax = double.MaxValue;
                    }
                    else
                    {
                        VolumeUnit = "%";
                        VolumeStepValue = 0.01;
                        VolumeDecimal = 2;
                        VolumeMax = 100;
                    }
                    // Setting Volume here raises OnLinkedValueChanged(false) before the true
                    // raised below, so listeners see both.
                    Volume = 0;

                    OnLinkedValueChanged?.Invoke(this, true);
                }

            }
        }

        private double _volume;
        public double Volume
        {
            get { return _volume; }
            set
            {
                // Rounds to the current type's decimals. For example, 12.6 becomes 13 under
                // ABSOLUTE_VALUE, and 12.3456 becomes 12.35 under a percentage type.
                value = Math.Round(value, VolumeDecimal);
                SetProperty(ref _volume, value);
                // Raised on every assignment, whether or not the rounded value changed.
                OnLinkedValueChanged?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Starts at 100, matching the percentage defaults of step 0.01 and 2 decimals, until a
        /// type is chosen.
        /// </summary>
        private double _volumeMax = 100d;
        public double VolumeMax
        {
            get { return _volumeMax; }
            set { SetProperty(ref _volumeMax, value); }
        }

        private string _volumeUnit;
        public string VolumeUnit
        {
            get { return _volumeUnit; }
            set { SetProperty(ref _volumeUnit, value); }
        }

        private double _volumeStepValue = 0.01;
        public double VolumeStepValue
        {
            get { return _volumeStepValue; }
            set { SetProperty(ref _volumeStepValue, value); }
        }

        private int _volumeDecimal = 2;
        public int VolumeDecimal
        {
            get { return _volumeDecimal; }
            set { SetProperty(ref _volumeDecimal, value); }
        }

        private ICommand okCommand;
        public ICommand OKCommand
        {
            // The command is created on first access and reused afterwards.
            get
            {
                if (okCommand == null)
                {
                    okCommand = new Telerik.Windows.Controls.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }

        private void DoOK(object obj)
        {
            // The last argument, true, marks a confirm; DeletePosi sends false with the same
            // event.
            DoOKEventArg(this, true, true);
        }

        private ICommand deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new Telerik.Windows.Controls.DelegateCommand(DeletePosi);
                }
                return deleteCommand;
            }
        }

        private void DeletePosi(object obj)
        {
            // Shares DoOKEventArg with DoOK and passes false as the last argument, so subscribers
            // treat it as removing this row.
            DoOKEventArg(this, true, false);
        }
    }
}

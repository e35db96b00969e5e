/*
 * Backs a manual order dialog for one stock command. Assigning SelectOrderInfo derives the
 * direction, remaining quantity and default volume, then re-subscribes to quotations with this
 * instance as the callback. The first quote after each assignment fills Price; later quotes only
 * refresh RealTimeData. The split options set Volume to a fraction of the remaining quantity
 * rounded to 100-share lots, and OK closes the dialog with a true result.
 */
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class TradeOfBasketCommandManualOrderDlgViewModel : BasketDlgParamModel, IQuotaCallBack
    {
        private StockCommandInfo selectOrderInfo;
        private Style backgroundBrush;
        private Style _ButtonStyle;
        private bool _OrderDirBuy;
        private bool _OrderDirSale;
        private double _EnableCount;
        private string _EnableCountUnit;
        private bool _IsSelectAll;
        private bool _IsSelect2;
        private bool _IsSelect3;
        private bool _IsSelect4;
        private bool _IsSelect5;
        private double _VolumeMaxnum;
        private int _VolumeDecimal;
        private StockRealTime _realTimeData;
        private ICommand _oKCommand;
        private double? price = 0;
        private double? _Volume = 0;
        private string _VolumeUnit = "股";
        /// <summary>
        /// Volume steps default to 100 shares, the same lot size used by the split options.
        /// </summary>
        private double _VolumeStepValue = 100;
        /// <summary>
        /// True until the first quote after a new SelectOrderInfo has filled Price, so later quotes
        /// leave a user-entered price alone.
        /// </summary>
        private bool autoPrice = true;

        public StockCommandInfo SelectOrderInfo
        {
            get { return selectOrderInfo; }
            set
            {
                SetProperty(ref selectOrderInfo, value, "SelectOrderInfo");
                if (value != null)
                {
                    // A Command_dir of 1 marks a buy; exactly one direction flag ends up true, and
                    // its setter swaps in the matching border and button style.
                    OrderDirBuy = value.Command_dir == 1;
                    OrderDirSale = !OrderDirBuy;
                    // Remaining quantity: Command_qty 10000, Order_qty 3000 and Cancel_qty 1000
                    // give 6000.
                    EnableCount = value.Command_qty - value.Order_qty - value.Cancel_qty;
                    EnableCountUnit = "股";
                    // The fraction options are cleared before IsSelectAll is set, so Volume starts
                    // at the full remaining quantity, which also becomes the volume cap.
                    IsSelect2 = false;
                    IsSelect3 = false;
                    IsSelect4 = false;
                    IsSelect5 = false;
                    IsSelectAll = true;
                    VolumeMaxnum = EnableCount;
                    Volume = EnableCount;
                    autoPrice = true;
                    // Drops the previous stock's quote before re-subscribing for the new code and
                    // exchange, with this instance receiving the quotations.
                    RealTimeData = null;
                    //清除订阅
                    //订阅 
                    QuotationDataCenter.Instance.ResetSubQuotation(value.StockCodeNo, value.Exchange_no, value.StockCode, this);
                }
            }
        }
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value, "BackgroundBrush"); }
        }
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value, "ButtonStyle"); }
        }
        /// <summary>
        /// 买
        /// </summary>
        public bool OrderDirBuy
        {
            get { return _OrderDirBuy; }
            set
            {
                SetProperty(ref _OrderDirBuy, value, "OrderDirBuy");
                // Only a true assignment changes the styles; a false one leaves them for the other
                // flag's setter to replace.
                if (value)
                {
                    BackgroundBrush = LDStyle.BuyBorderStock;
                    ButtonStyle = Application.Current.FindResource("BuyButtonStyle") as Style;
                }
            }
        }
        /// <summary>
        /// 卖
        /// </summary>
        public bool OrderDirSale
        {
            get { return _OrderDirSale; }
            set
            {
                SetProperty(ref _OrderDirSale, value, "OrderDirSale");
                if (value)
                {
                    BackgroundBrush = LDStyle.SellBorderStock;
                    ButtonStyle = Application.Current.FindResource("SellButtonStyle") as Style;
                }
            }
        }
        /// <summary>
        /// 可卖数量
        /// </summary>
        public double EnableCount
        {
            get { return _EnableCount; }
            set { SetProperty(ref _EnableCount, value, "EnableCount"); }
        }
        public string EnableCountUnit
        {
            get { return _EnableCountUnit; }
            set { SetProperty(ref _EnableCountUnit, value, "EnableCountUnit"); }
        }
        /// <summary>
        /// 是否选择全部
        /// </summary>
        public bool IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                SetProperty(ref _IsSelectAll, value, "IsSelectAll");
                // Only a true value sets Volume; clearing an option leaves Volume unchanged.
                if (value)
                {
                    Volume = EnableCount;
                }
            }
        }
        /// <summary>
        /// 2等分
        /// </summary>
        public bool IsSelect2
        {
            get { return _IsSelect2; }
            set
            {
                SetProperty(ref _IsSelect2, value, "IsSelect2");
                if (value)
                {
                    // Halves the remaining quantity and rounds it to whole 100-share lots: 1050
                    // gives 525, or 5.25 lots, so 500. Math.Round rounds halves to even, so 500
                    // gives 2.5 lots and becomes 200. The 3-, 4- and 5-part options work the same
                    // way.
                    Volume = Math.Round(EnableCount / 2 / 100) * 100;
                }
            }
        }
        /// <summary>
        /// 3等分
        /// </summary>
        public bool IsSelect3
        {
            get { return _IsSelect3; }
            set
            {
                SetProperty(ref _IsSelect3, value, "IsSelect3");
                if (value)
                {
                    Volume = Math.Round(EnableCount / 3 / 100) * 100;
                }
            }
        }
        /// <summary>
        /// 4等分
        /// </summary>
        public bool IsSelect4
        {
            get { return _IsSelect4; }
            set
            {
                SetProperty(ref _IsSelect4, value, "IsSelect4");
                if (value)
                {
                    Volume = Math.Round(EnableCount / 4 / 100) * 100;
                }
            }
        }
        /// <summary>
        /// 5等分
        /// </summary>
        public bool IsSelect5
        {
            get { return _IsSelect5; }
            set
            {
                SetProperty(ref _IsSelect5, value, "IsSelect5");
                if (value)
                {
                    Volume = Math.Round(EnableCount / 5 / 100) * 100;
                }
            }
        }

        public double? Price
        {
            get { return price; }
            set
            {
                // A cleared price is stored as 0, so Price never holds null; Volume below does the
                // same.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref price, value, "Price");
            }
        }

        public double? Volume
        {
            get { return _Volume; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _Volume, value, "Volume");
            }
        }

        public double VolumeMaxnum
        {
            get { return _VolumeMaxnum; }
            set
            {
                SetProperty(ref _VolumeMaxnum, value, "VolumeMaxnum");
            }
        }

        public string VolumeUnit
        {
            get
            {
                return _VolumeUnit;
            }
            set
            {
                SetProperty(ref _VolumeUnit, value, "VolumeUnit");
            }
        }

        public double VolumeStepValue
        {
            get
            {
                return _VolumeStepValue;
            }
            set
            {
                SetProperty(ref _VolumeStepValue, value, "VolumeStepValue");
            }
        }

        public int VolumeDecimal
        {
            get
            {
                return _VolumeDecimal;
            }
            set
            {
                SetProperty(ref _VolumeDecimal, value, "VolumeDecimal");
            }
        }

        public StockRealTime RealTimeData
        {
            get
            {
                return _realTimeData;
            }
            set
            {
                SetProperty(ref _realTimeData, value, "RealTimeData");
            }
        }

        public void OnQuotationRecevied(Commom.Extensions.QuotationData obj)
        {
            // Quotes that arrive while no command is selected are ignored.
            if (obj == null || SelectOrderInfo == null)
            {
                return;
            }
            UpdateQuotation(obj.stockData);
        }

        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            // A fresh snapshot replaces RealTimeData on every quote, whether or not the price is
            // filled.
            RealTimeData = new StockRealTime(SelectOrderInfo.StockCodeNo, SelectOrderInfo.StockName, marketData);

            if (autoPrice)
            {
                double unit = marketData.PriceUnit;
                int lastprice = marketData.NewPrice;
                // Falls back to the previous close when there is no latest price.
                if (lastprice == 0)
                {
                    lastprice = lastprice = marketData.NewPrice;
                    if (lastprice == 0)
                    {
                        lastprice = lastprice = marketData.PrevClose;
                    }
                }
                // Prices arrive as integers scaled by PriceUnit: NewPrice 12340 with a PriceUnit
                // of 1000 gives 12.34.
                Price = lastprice / unit;

                autoPrice = false;
            }
            
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (_oKCommand == null)
                {
                    _oKCommand = new DelegateCommand(DoSave);
                }
                return _oKCommand;
            }
        }

        /// <summary>
        /// Closes the dialog with a true result without checking Price or Volume against
        /// VolumeMaxnum.
        /// </summary>
        private void DoSave()
        {
            Close(true);
        }
    }
}

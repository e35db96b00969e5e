/*
 * This file holds the sell-side counterpart of the basket buy view, plus SwitchOrderModel, a flat
 * row of order fields. The view builds a ViewInitParam with Direction.SELL and the
 * BasketSellCommand config and hands it to LDSwitchCommandViewModel. It binds the window and the
 * account ListView to that model, and UnInit tears the model down before the base.
 * SwitchOrderModel copies the same fields from either a buy or a sell command info and derives its
 * display precision from the price step.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TradeBase;
using Direction = WELVAVEX.Client.Commom.Enums.Direction;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SwitchCommand
{
    /// <summary>
    /// BasketSellCommandView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BasketSellCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketSellCommandView : PluginBase
    {
        LDSwitchCommandViewModel NewViewModel;

        public BasketSellCommandView()
        {
            InitializeComponent();

            this.Title = "新指令下达";
           
                  
            // Unlike the buy view, this uses ConfigType.BasketSellCommand, so the view model
            // receives the basket sell configuration.
            ViewInitParam param = new ViewInitParam()
            {
                ClientType = (ClientType)this.ClientType,
                Config = ConfigType.BasketSellCommand,
                IsCommand = true,
                Dir = Direction.SELL,

            };

            NewViewModel = new LDSwitchCommandViewModel(param);
            this.DataContext = NewViewModel;

            ListView.DataContext = NewViewModel.AccountViewModel;//账户列表页

        }
        public override bool UnInit()
        {
            NewViewModel.UnInit();
            return base.UnInit();
        } 
    }

    public class SwitchOrderModel
    {
        /// <summary>
        /// Both constructors copy the same set of fields, with step_price becoming Price_Step and
        /// OrderDir becoming dir. Neither sets ComboCode, so it stays null until assigned.
        /// </summary>
        public SwitchOrderModel(BuyCommandInfo Info)
        {
            this.AssetAccoName = Info.AssetAccoName;
            this.AssetAccoNo = Info.AssetAccoNo;
            this.ExchGroupName = Info.ExchGroupName;
            this.Exch_group_No = Info.Exch_group_No;
            this.Product_Name = Info.Product_Name;
            this.Product_No = Info.Product_No;
            this.OperatorID = Info.OperatorID;
            this.Min_Qty = Info.Min_Qty;
            this.Price = Info.Price;
            this.Price_Step = Info.step_price;
            this.Qty = Info.Qty;
            this.StockCode = Info.StockCode;
            this.StockCodeNo = Info.StockCodeNo;
            this.StockName = Info.StockName;
            this.Exchange_no = Info.Exchange_no;
            this.FloatPrice = Info.FloatPrice;
            this.dir = Info.OrderDir;


        }

        public SwitchOrderModel(SellCommandInfo Info)
        {
            this.AssetAccoName = Info.AssetAccoName;
            this.AssetAccoNo = Info.AssetAccoNo;
            this.ExchGroupName = Info.ExchGroupName;
            this.Exch_group_No = Info.Exch_group_No;
            this.Product_Name = Info.Product_Name;
            this.Product_No = Info.Product_No;
            this.OperatorID = Info.OperatorID;
            this.Min_Qty = Info.Min_Qty;
            this.Price = Info.Price;
            this.Price_Step = Info.step_price;
            this.Qty = Info.Qty;
            this.StockCode = Info.StockCode;
            this.StockCodeNo = Info.StockCodeNo;
            this.StockName = Info.StockName;
            this.Exchange_no = Info.Exchange_no;
            this.FloatPrice = Info.FloatPrice;
            this.dir = Info.OrderDir;
        }

        public int Product_No { get; set; }
        public string Product_Name { get; set; }
        public int Exch_group_No { get; set; }
        public string ExchGroupName { get; set; }
        public int AssetAccoNo { get; set; }
        public string AssetAccoName { get; set; }
        public int dir { get; set; }
        public int OperatorID { get; set; }
        public string StockName { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public int Exchange_no { get; set; }
        public int Min_Qty { get; set; }
        /// <summary>
        /// Computed on every read from Price_Step, so changing the step changes the precision at
        /// once.
        /// </summary>
        public int Precision
        {
            get
            {
                return GetPrecision(Price_Step);
            }
        }
        public float Price_Step { get; set; }

        /// <summary>
        /// Counts decimal places in the tick: 0.01f formats as "0.01", the dot is at index 1, and 4
        /// - 1 - 1 gives 2. The format drops trailing zeros, so 0.50f gives "0.5" and a result of
        /// 1. A whole step such as 1f has no dot, IndexOf returns -1, and the result is 0.
        /// </summary>
        private int GetPrecision(float priceTick)
        {
            string tickString = priceTick.ToString("0.##########");
            int forwardStep = tickString.IndexOf('.');
            // Also covers a dot at index 0, which this format does not produce because it always
            // writes a leading digit.
            if (forwardStep <= 0)
            {
                return 0;
            }
            return tickString.Length - forwardStep - 1;
        }
        public double FloatPrice { get; set; }
        public double Qty { get; set; }
        public double Price { get; set; }
        public string ComboCode { get; set; }

    }

}

/*
 * Holds the split-order settings of an order-entry view: the price range and price mode, the
 * per-piece quantity bounds and the send intervals. It also cuts one order quantity into a list of
 * smaller OrderInfo pieces. OnReceivedQuotation and UpdateLimtPrice keep MinPrice, MaxPrice and
 * the tick step in line with the market and with the direction set through SetDir, and
 * SetSplitLimitMaxQty seeds the quantity bounds from the security. The save and load commands both
 * first ask the server for a stored template, and the shared isOtherWayQuerySplit flag tells the
 * reply handler whether to write the current settings (modify or add) or read the stored ones
 * back. The Generation* methods read the same bound properties to price the pieces and cut them
 * into lots, and GeneratioSplitOrderSendTemplate wraps a finished list into a SplitOrderModel.
 */
#region
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.PubEvents;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ResponsepubL_5_220 = WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_220;
using ResponsepubL_5_221 = WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_221;
using ResponsepubL_5_222 = WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_222;
using WELVAVEX.Client.GridViewPlugin;
using System.Windows.Input;
using System.Data;
using Telerik.Windows.Data;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using Spire.Xls;
using System.Windows.Forms;
#endregion

namespace TradeBase
{
    /// <summary>
    /// Every bindable value goes through SetProperty so the view is notified. Several setters
    /// cascade into other properties (IsShowSplitParam, IsRandomPrice, IsFixationQty, IsRandomQty,
    /// LimitMaxQty), so the order of assignments inside methods decides the final state.
    /// </summary>
    public class SplitOrderParamModel : WELVAVEX.ClientPlugin.LDViewModelBase
    {
        /// <summary>
        /// Supplies MinOrderAmt, which the per-account split methods turn into a minimum piece size
        /// measured in lots.
        /// </summary>
        private WELVAVEX.Client.DataCenter.SetupTemplateModel LocalConfig;
        /// <summary>
        /// Set by SetStockCode or SetSplitLimitMaxQty. The save and load commands refuse to run
        /// while it is null, and every template request is keyed by its code and exchange.
        /// </summary>
        private WELVAVEX.Client.DataCenter.Data.CodeInfo StockCode;

        /// <summary>
        /// Compared against the TradeBase.OrderDir constants to decide which side of the price
        /// range the limit price bounds. It is also sent as order_dir in every template request, so
        /// it must be set before saving or loading.
        /// </summary>
        private int OrderDir;
        private bool _IsShowSplitParam;
        private bool _IsDoSplitOrder;
        private double _maxprice;
        private double _minprice;
        private double _orderMaxprice;
        private double _orderMinprice;
        private WELVAVEX.Client.DataCenter.StockRealTime _realTimeData;
        private bool _IsShowSplitOrderColumn = true;
        private bool _showSplitOrderManage = true;
        private bool _IsRandomPrice = true;
        private bool _showRandomPirce = true;
        private bool _IsNotRandomPrice;
        /// <summary>
        /// Default tick used until the first quotation arrives with AutoPrice set.
        /// </summary>
        private double priceStepValue = 0.01;
        private int priceDecimal = 3;

        private ObservableCollection<WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo> _SplitPriceTypeList = new ObservableCollection<WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo>();
        private WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo _SplitPriceType;


        private bool _IsFixationQty;
        private bool _IsRandomQty = true;
        private long _maxQty;
        private int _minQty;
        private string _maxQtyName = "最大数量";
        private int minUnit;
        private int _codeMinQty = 100;
        private string sellVolumeUnit = "股";
        /// <summary>
        /// Starts at long.MaxValue, so MaxQty is not clamped until LimitMaxQty is assigned.
        /// </summary>
        private long _limitMaxQty = long.MaxValue;
        /// <summary>
        /// Both interval bounds start at 500. They are copied unchanged into the SplitOrderModel,
        /// and this class does not check that the minimum is below the maximum.
        /// </summary>
        private int _IntervalTimeMax = 500;//拆单最大时间间隔
        private int _IntervalTimeMin = 500;

        // 拆单样式
        private Style _ButtonStyle;
        /// <summary>
        /// When true, the success alerts of the template add, modify and load replies are
        /// suppressed. Each of those success paths resets it to false, so a caller that wants a
        /// silent request must set it again before every request.
        /// </summary>
        public bool isAutoSplit;
        /// <summary>
        /// Written by the template query reply: true when the server returned at least one template
        /// row, false otherwise.
        /// </summary>
        private bool isExistSpiltOrderTemplate;
        /// <summary>
        /// Set to true by the save command and to false by the load command. It is read only when
        /// the query reply arrives, so it must stay unchanged while that request is in flight.
        /// </summary>
        private bool isOtherWayQuerySplit;

        /// <summary>
        /// Reading SystemConfig.IsShowSplitParam through the property means a false value also
        /// clears IsDoSplitOrder. SplitPriceTypeInit runs while SplitPriceType is still null, so it
        /// always ends up selecting price type 6.
        /// </summary>
        public SplitOrderParamModel(SetupTemplateModel localConfig, Style style)
        {
            LocalConfig = localConfig;
            IsShowSplitParam = SystemConfig.IsShowSplitParam;
            SplitPriceTypeInit();
            SetButtonStyle(style);
        }

        #region 公共方法

        /// <summary>
        /// A null code is ignored and the previous StockCode stays in place. The volume unit label
        /// is chosen by IsBond alone.
        /// </summary>
        public void SetStockCode(WELVAVEX.Client.DataCenter.Data.CodeInfo code)
        {
            if (code == null)
                return;
            StockCode = code;
            MinUnit = code.MinUnit;
            SellVolumeUnit = code.IsBond ? "张" : "股";
        }

        /// <summary>
        /// Call this before quotations or limit prices arrive, because the range logic in
        /// OnReceivedQuotation and UpdateLimtPrice reads OrderDir.
        /// </summary>
        public void SetDir(int dir)
        {
            OrderDir = dir;
        }

        /// <summary>
        /// PriceDecimal and RealTimeData are refreshed on every call. The tick step and the price
        /// range are recomputed only when AutoPrice is true; otherwise the range the user entered
        /// is kept.
        /// </summary>
        public void OnReceivedQuotation(WELVAVEX.Client.DataCenter.StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice, double LimitPrice = 0.0)
        {
            if (marketData == null)
            {
                return;
            }
            PriceDecimal = marketData.PriceDecimal;
            RealTimeData = marketData;
            if (AutoPrice)
            {
                // Both ends start at the last price. The branches below overwrite one or both
                // ends, and a direction none of them matches leaves the range at this single
                // price.
                MaxPrice = MinPrice = marketData.LastPrice;
                // Exchange numbers 3 and 4 are the ones the code's own comments treat as Hong Kong
                // connect. They take their tick from a price-band table instead of from the price
                // decimals.
                if (ExchangeNo == 3 || ExchangeNo == 4)
                {
                    var codeInfo = WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(ExchangeNo, StockCode);
                    LogHelper.Logger.Debug("证券代码为：" + StockCode + "最高价：" + RealTimeData.HightestPrice + "最低价：" + RealTimeData.LowestPrice);

                    // A row matches when begin_price is at most LastPrice and LastPrice is below
                    // end_price, and its stock_type equals the code's StockType, or 1 when the
                    // code lookup finds nothing. For example, a last price of 10.5 matches a row
                    // spanning 10 to 20 but not one spanning 5 to 10.
                    var data =
                        WELVAVEX.Client.DataCenter.HKMinimumPriceDataCenter.Instance.InfoDatas
                            .FirstOrDefault(
                                o =>
                                    o.begin_price <= marketData.LastPrice && marketData.LastPrice < o.end_price
                                        && (codeInfo == null ? 1 : codeInfo.CodeInfo.StockType) ==
                                        o.stock_type);
                    if (data != null)
                    {
                        PriceStepValue = data.step_price;
                    }
                    else
                    {
                        // No band matched, so a fixed step of 0.001 is used.
                        PriceStepValue = 0.001;
                    }
                }
                else
                {
                    // Outside exchanges 3 and 4 the step depends only on the number of price
                    // decimals.
                    PriceStepValue = ContractCodeCenter.GetStockStep(PriceDecimal);
                    LogHelper.Logger.Debug("证券代码为：" + StockCode + "涨停价：" + RealTimeData.UpperLimitPrice + "跌停价：" + RealTimeData.LowerLimitPrice);
                }
                // A limit price at or below 0.00001 counts as absent, which covers both 0 and the
                // default argument.
                if (LimitPrice > 0.00001)
                {
                    // On the buy side the limit price is the top of the range.
                    if ((this.OrderDir == TradeBase.OrderDir.BUY) || (this.OrderDir == TradeBase.OrderDir.MarginBuy) || (this.OrderDir == TradeBase.OrderDir.BuyReturn))
                    {
                        if (ExchangeNo == 3 || ExchangeNo == 4)
                        {
                            // For exchanges 3 and 4 the outer order bounds are opened to
                            // 0..1000000. The bottom of the range becomes the day's low rather
                            // than a limit-down price, and the limit stays the top.
                            this.OrderMaxPrice = 1000000;
                            this.OrderMinPrice = 0;

                            MinPrice = RealTimeData.LowestPrice;
                            MaxPrice = LimitPrice;
                        }
                        else
                        {
                            // Elsewhere the limit caps both the outer bound and the range, and the
                            // floor is the limit-down price.
                            this.OrderMaxPrice = MaxPrice = LimitPrice;
                            this.OrderMinPrice = MinPrice = RealTimeData.LowerLimitPrice;
                        }
                    }
                    else if ((this.OrderDir == TradeBase.OrderDir.SELL) || (this.OrderDir == TradeBase.OrderDir.MarginSell) || (this.OrderDir == TradeBase.OrderDir.BuyReturn))
                    {
                        // On the sell side the limit price is the bottom of the range. The top is
                        // the day's high for exchanges 3 and 4, and the limit-up price elsewhere.
                        if (ExchangeNo == 3 || ExchangeNo == 4)
                        {
                            this.OrderMaxPrice = 1000000;
                            this.OrderMinPrice = 0;
                            MaxPrice = RealTimeData.HightestPrice;
                            MinPrice = LimitPrice;
                        }
                        else
                        {
                            this.OrderMaxPrice = MaxPrice = RealTimeData.UpperLimitPrice;
                            this.OrderMinPrice = MinPrice = LimitPrice;
                        }
                    }
                    else if ((this.OrderDir == TradeBase.OrderDir.AntiRepo) || (this.OrderDir == TradeBase.OrderDir.SellRepo))
                    {
                        // For these two directions the range is the day's high and low, and
                        // OrderMaxPrice and OrderMinPrice keep their earlier values.
                        MaxPrice = RealTimeData.HightestPrice;
                        MinPrice = RealTimeData.LowestPrice;
                    }
                }
                else
                {
                    // With no limit price the range spans the whole day: high and low for
                    // exchanges 3 and 4, and limit-up and limit-down elsewhere.
                    if (ExchangeNo == 3 || ExchangeNo == 4)
                    {
                        this.OrderMaxPrice = 1000000;
                        this.OrderMinPrice = 0;
                        MaxPrice = RealTimeData.HightestPrice;
                        MinPrice = RealTimeData.LowestPrice;
                    }
                    else
                    {
                        // A limit-up price of zero or less is treated as absent. MaxPrice then
                        // falls back to the last price and OrderMaxPrice is opened to
                        // double.MaxValue.
                        if (RealTimeData.UpperLimitPrice > 0.00000)
                            this.OrderMaxPrice = MaxPrice = RealTimeData.UpperLimitPrice;
                        else
                        {
                            MaxPrice = RealTimeData.LastPrice;
                            OrderMaxPrice = double.MaxValue;
                        }
                        this.OrderMinPrice = MinPrice = RealTimeData.LowerLimitPrice;
                    }
                }
               
            }
        }

        /// <summary>
        /// Recomputes the range from the stored RealTimeData without refreshing the tick step, and
        /// does nothing before the first quotation. Only buy and sell directions are handled here.
        /// For any other direction, or a limit at or below 0.00001, the range is left collapsed at
        /// the last price.
        /// </summary>
        public void UpdateLimtPrice(double LimitPrice,int ExchangeNo)
        {
            if(RealTimeData==null)
            {
                return;
            }
            MaxPrice = MinPrice = RealTimeData.LastPrice;
            if(LimitPrice>0.00001)
            {
                if ((this.OrderDir == TradeBase.OrderDir.BUY) || (this.OrderDir == TradeBase.OrderDir.MarginBuy) || (this.OrderDir == TradeBase.OrderDir.BuyReturn))
                {
                    // This runs first for both exchange groups. For exchanges 3 and 4,
                    // OrderMaxPrice is then overwritten with 1000000, while MaxPrice stays at the
                    // limit.
                    this.OrderMaxPrice = MaxPrice = LimitPrice;
                    if (ExchangeNo == 3 || ExchangeNo == 4)
                    {
                        this.OrderMaxPrice = 1000000;
                        this.OrderMinPrice = 0;

                        MinPrice = RealTimeData.LowestPrice;
                    }
                    else
                    {
                        this.OrderMinPrice = MinPrice = RealTimeData.LowerLimitPrice;
                    }
                }
                else if ((this.OrderDir == TradeBase.OrderDir.SELL) || (this.OrderDir == TradeBase.OrderDir.MarginSell) || (this.OrderDir == TradeBase.OrderDir.BuyReturn))
                {
                    if (ExchangeNo == 3 || ExchangeNo == 4)
                    {
                        this.OrderMaxPrice = 1000000;
                        this.OrderMinPrice = 0;
                        MaxPrice = RealTimeData.HightestPrice;
                        MinPrice = LimitPrice;
                    }
                    else
                    {
                        this.OrderMaxPrice = MaxPrice = RealTimeData.UpperLimitPrice;
                        this.OrderMinPrice = MinPrice = LimitPrice;
                    }
                }
            }
        }
        #endregion

        #region 绑定属性
        /// <summary>
        /// Hiding the parameters also switches IsDoSplitOrder off, so the save and load commands
        /// refuse to run until it is turned on again.
        /// </summary>
        public bool IsShowSplitParam
        {
            get { return _IsShowSplitParam; }
            set
            {
                // IsDoSplitOrder is cleared before this property's own notification, so both
                // changes reach the view.
                if (value == false)
                {
                    IsDoSplitOrder = false;
                }
                SetProperty(ref _IsShowSplitParam, value, "IsShowSplitParam");
            }
        }

        public bool ShowSplitOrderManage
        {
            get { return _showSplitOrderManage; }
            set
            {
                SetProperty(ref _showSplitOrderManage, value, "ShowSplitOrderManage");
            }
        }


        /// <summary>
        /// The save and load commands check this flag before they send anything.
        /// </summary>
        public bool IsDoSplitOrder
        {
            get { return _IsDoSplitOrder; }
            set
            {
                SetProperty(ref _IsDoSplitOrder, value, "IsDoSplitOrder");
            }
        }

        /// <summary>
        /// 价格随机
        /// </summary>
        public bool IsRandomPrice
        {
            get { return _IsRandomPrice; }
            set
            {
                SetProperty(ref _IsRandomPrice, value, "IsRandomPrice");
                // Keeps IsNotRandomPrice as the inverse after every assignment. Setting
                // IsNotRandomPrice directly does not flow back here.
                IsNotRandomPrice = !IsRandomPrice;
            }
        }

        public bool ShowRandomPirce
        {
            get { return _showRandomPirce; }
            set { SetProperty(ref _showRandomPirce, value, "ShowRandomPirce"); }
        }

        /// <summary>
        /// MaxPrice and MinPrice bound the random price in the split methods. They are written into
        /// the template string, and in non-random mode they are copied onto each piece.
        /// </summary>
        public double MaxPrice
        {
            get { return _maxprice; }
            set
            {
                SetProperty(ref _maxprice, value, "MaxPrice");
            }
        }
        public double MinPrice
        {
            get { return _minprice; }
            set
            {
                SetProperty(ref _minprice, value, "MinPrice");
            }
        }

        /// <summary>
        /// OrderMaxPrice and OrderMinPrice are written only by the quotation methods and are not
        /// read anywhere else in this class.
        /// </summary>
        public double OrderMaxPrice
        {
            get { return _orderMaxprice; }
            set
            {
                SetProperty(ref _orderMaxprice, value, "OrderMaxPrice");
            }
        }

        public double OrderMinPrice
        {
            get { return _orderMinprice; }
            set
            {
                SetProperty(ref _orderMinprice, value, "OrderMinPrice");
            }
        }
        /// <summary>
        /// The split methods do not read this value; they use calcParam.Stockcode.StepPrice for
        /// their price grid.
        /// </summary>
        public double PriceStepValue
        {
            get { return priceStepValue; }
            set
            {
                SetProperty(ref priceStepValue, value, "PriceStepValue");
            }
        }
        public int PriceDecimal
        {
            get { return priceDecimal; }
            set
            {
                SetProperty(ref priceDecimal, value, "PriceDecimal");
            }
        }

        /// <summary>
        /// UpdateLimtPrice depends on this holding the latest quotation and returns early while it
        /// is null.
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                SetProperty(ref _realTimeData, value, "RealTimeData");
            }
        }

        /// <summary>
        /// When this is true and a SplitPriceType is selected, each generated piece carries the
        /// range and price type, and its amount is re-estimated at MaxPrice.
        /// </summary>
        public bool IsNotRandomPrice
        {
            get { return _IsNotRandomPrice; }
            set
            {
                SetProperty(ref _IsNotRandomPrice, value, "IsNotRandomPrice");
            }
        }

        /// <summary>
        /// 报价类型
        /// </summary>
        public ObservableCollection<OrderPriceTypeInfo> SplitPriceTypeList
        {
            get { return _SplitPriceTypeList; }
            set
            {
                SetProperty(ref _SplitPriceTypeList, value, "SplitPriceTypeList");
            }
        }

        /// <summary>
        /// Its Price_type is written into the template as SplitPriceType, and the order builders
        /// copy its number and name onto each piece.
        /// </summary>
        public OrderPriceTypeInfo SplitPriceType
        {
            get { return _SplitPriceType; }
            set
            {
                SetProperty(ref _SplitPriceType, value, "SplitPriceType");
            }
        }

        /// <summary>
        /// Only a true value changes the label, and a false value leaves it as it was. This class
        /// does not clear IsRandomQty when this flag is set.
        /// </summary>
        public bool IsFixationQty
        {
            get { return _IsFixationQty; }
            set
            {
                SetProperty(ref _IsFixationQty, value, "IsFixationQty");
                if (value)
                {
                    MaxQtyName = "拆单数量";
                }
            }
        }

        /// <summary>
        /// The mirror of IsFixationQty: true restores the random-quantity label. The split methods
        /// choose random sizes whenever this is true.
        /// </summary>
        public bool IsRandomQty
        {
            get { return _IsRandomQty; }
            set
            {
                SetProperty(ref _IsRandomQty, value, "IsRandomQty");
                if (value)
                {
                    MaxQtyName = "最大数量";
                }
            }
        }

        public string MaxQtyName
        {
            get
            {
                return _maxQtyName;
            }
            set
            {
                SetProperty(ref _maxQtyName, value, "MaxQtyName");
            }
        }
        /// <summary>
        /// Measured in shares, not lots; the split methods divide it by the minimum unit. The Hong
        /// Kong paths in the split methods overwrite it with a clamped value, so the view sees that
        /// change.
        /// </summary>
        public long MaxQty
        {
            get { return _maxQty; }
            set
            {
                SetProperty(ref _maxQty, value, "MaxQty");
            }
        }
        /// <summary>
        /// Also measured in shares. Integer division by the minimum unit turns it into a lot count,
        /// so 250 with a unit of 100 becomes 2 lots.
        /// </summary>
        public int MinQty
        {
            get { return _minQty; }
            set
            {
                SetProperty(ref _minQty, value, "MinQty");
            }
        }
        /// <summary>
        /// Assigned only by SetSplitLimitMaxQty, from the security's MinQty.
        /// </summary>
        public int CodeMinQty
        {
            get { return _codeMinQty; }
            set
            {
                SetProperty(ref _codeMinQty, value, "CodeMinQty");
            }
        }
        public int MinUnit
        {
            get { return minUnit; }
            set
            {
                SetProperty(ref minUnit, value, "MinUnit");
            }
        }
        public string SellVolumeUnit
        {
            get { return sellVolumeUnit; }
            set
            {
                SetProperty(ref sellVolumeUnit, value, "SellVolumeUnit");
            }
        }

        /// <summary>
        /// 拆单限制的最大数量
        /// </summary>
        public long LimitMaxQty
        {
            get { return _limitMaxQty; }
            set
            {
                SetProperty(ref _limitMaxQty, value, "LimitMaxQty");
                // The new limit can only lower MaxQty, never raise it. For example, MaxQty 50000
                // with a new limit of 30000 becomes 30000, while MaxQty 20000 stays 20000.
                if (MaxQty > LimitMaxQty)
                {
                   MaxQty = LimitMaxQty;
                }
            }
        }

        /// <summary>
        /// 拆单最大时间隔
        /// </summary>
        public int IntervalTimeMax
        {
            get { return _IntervalTimeMax; }
            set
            {
                SetProperty(ref _IntervalTimeMax, value, "IntervalTimeMax");
            }
        }
        /// <summary>
        /// 拆单最小时间隔
        /// </summary>
        public int IntervalTimeMin
        {
            get { return _IntervalTimeMin; }
            set
            {
                SetProperty(ref _IntervalTimeMin, value, "IntervalTimeMin");
            }
        }

        /// <summary>
        /// 下单金额
        /// </summary>
        public double OrderAmt { get; set; }

        /// <summary>
        /// A plain auto-property that raises no change notification, unlike the bound properties
        /// above.
        /// </summary>
        public long TotalOrderQty { get; set; }
        #endregion


        #region 私有方法
        /// <summary>
        /// Rebuilds the list each time it is called. Labels 1 to 11 run through the book from the
        /// fifth ask to the fifth bid, 6 is labelled as the latest price and 99 as the order price.
        /// </summary>
        public void SplitPriceTypeInit()
        {
            SplitPriceTypeList = new ObservableCollection<WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo>();
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("卖五价", 1));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("卖四价", 2));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("卖三价", 3));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("卖二价", 4));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("卖一价", 5));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("最新价", 6));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("买一价", 7));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("买二价", 8));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("买三价", 9));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("买四价", 10));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("买五价", 11));
            SplitPriceTypeList.Add(new WELVAVEX.Client.Commom.Model.OrderPriceTypeInfo("订单价格", 99));
            // Keeps the current selection by its Price_type number, so a rebuild does not lose the
            // user's choice. An id of 0 (no selection yet) matches nothing in the list.
            int tmpid = SplitPriceType == null ? 0 : SplitPriceType.Price_type;
            SplitPriceType = SplitPriceTypeList.FirstOrDefault(o => o.Price_type == tmpid);
            if (SplitPriceType == null)
            {
                // Falls back to price type 6 when the previous choice is not in the rebuilt list.
                SplitPriceType = SplitPriceTypeList.FirstOrDefault(o => o.Price_type == 6);
            }
        }
        #endregion

        #region 拆单样式控制
        /// <summary>
        /// 拆单样式
        /// </summary>
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                SetProperty(ref _ButtonStyle, value, "ButtonStyle");
            }
        }

        /// <summary>
        /// 设置窗口拆单样式
        /// </summary>
        /// <param name="style"></param>
        public void SetButtonStyle(Style style)
        {
            ButtonStyle = style;
        }

        /// <summary>
        /// 保存拆单
        /// </summary>
        private ICommand saveSpiltOrderCommand;
        /// <summary>
        /// Created once on first access and reused afterwards, so the view always binds the same
        /// command instance.
        /// </summary>
        public ICommand SaveSpiltOrderCommand
        {
            get
            {
                if (saveSpiltOrderCommand == null)
                {
                    saveSpiltOrderCommand = new DelegateCommand(DoSaveSpiltOrderOK);
                }
                return saveSpiltOrderCommand;
            }
        }

        /// <summary>
        /// 保存拆单
        /// </summary>
        /// <param name="obj"></param>
        private void DoSaveSpiltOrderOK(object obj)
        {
            if (!IsDoSplitOrder)
            {
                Alert("请先勾选拆单选择框！");
                return;
            }
            if (StockCode == null)
            {
                Alert("请选择证券代码！");
                return;
            }

            // Marks this query as a save, so the reply writes the current settings: a modify when
            // a template exists and an add when it does not.
            isOtherWayQuerySplit = true; // 设置操作标志
            GetQuerySplitOrderResult(StockCode);
        }

        private ICommand loadSpiltOrderCommand;
        public ICommand LoadSpiltOrderCommand
        {
            get
            {
                if (loadSpiltOrderCommand == null)
                {
                    loadSpiltOrderCommand = new DelegateCommand(DoLoadSpiltOrder);
                }
                return loadSpiltOrderCommand;
            }
        }

        /// <summary>
        /// 设置拆单限制的最大数量
        /// </summary>
        /// <param name="calcparam"></param>
        public void SetSplitLimitMaxQty(CalcParam calcparam)
        {
            // A null Stockcode leaves the current code and quantities untouched, but LimitMaxQty
            // is still updated below.
            if (calcparam.Stockcode != null)
            {
                StockCode = calcparam.Stockcode;
                // MaxQty, MinQty and CodeMinQty all start at the security's minimum order
                // quantity, cast to int.
                MaxQty = (int)calcparam.Stockcode.MinQty;
                MinQty = (int)calcparam.Stockcode.MinQty;
                CodeMinQty = (int)StockCode.MinQty;
                SetStockCode(calcparam.Stockcode);
            }
            // Assigned last so that its setter can clamp the MaxQty seeded above. For example, a
            // seeded MaxQty of 100 is left alone by any limit of 100 or more.
            LimitMaxQty = GetMaxQty(calcparam);
        }
        /// <summary>
        /// 获取最大数量
        /// </summary>
        /// <returns></returns>
        public int GetMaxQty(CalcParam calcparam)
        {
            // With no parameters or no code, a fixed limit of 1000000 is returned.
            if (calcparam == null || calcparam.Stockcode == null)
            {
                return 1000000;
            }

            if (calcparam.PriceTypeInfo == null)
            {
                return (int)calcparam.Stockcode.MaxQty;
            }

            // Price type 12 takes the after-market maximum.
            if (calcparam.PriceTypeInfo.Price_type == 12)
            {
                return (int)calcparam.Stockcode.AfterMarketMaxQty;
            }
            // Price types 2 through 7 take the market-price maximum. Any other type, like a
            // missing PriceTypeInfo, takes the plain MaxQty.
            if (calcparam.PriceTypeInfo.Price_type == 2 || calcparam.PriceTypeInfo.Price_type == 3 || calcparam.PriceTypeInfo.Price_type == 4
                || calcparam.PriceTypeInfo.Price_type == 5 || calcparam.PriceTypeInfo.Price_type == 6 || calcparam.PriceTypeInfo.Price_type == 7)
            {
                return (int)calcparam.Stockcode.MarketPriceMaxQty;
            }
            return (int)calcparam.Stockcode.MaxQty;
        }

        /// <summary>
        /// 修改拆单配置
        /// </summary>
        /// <param name="value"></param>
        private void DoModifySplitOrder(string value)
        {
            // Product, group and asset account are sent as 0, so the template is keyed only by
            // stock code, exchange and OrderDir. The value argument is the comma-separated
            // key=value string built in OnQuerySplitOrderRecevied.
            var request = new WELVAVEX.Client.Contract.NewRequest.RequestpubL_5_221(
                OperatorManager.Instance.GetOperatorInfo().CommonDTO)
            {
                stock_code = StockCode.StockCode,
                exch_no = StockCode.ExchangeNo,
                order_dir = OrderDir,
                pd_no = 0,
                exch_group_no = 0,
                asset_acco_no = 0,
                config_value = value
            };
            // The menu number is looked up from the request's own function code before sending.
            request.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(request.CommonDTO.function_code);
            // Sent asynchronously over TCP with a 10000 timeout, so the reply handler may run
            // after other commands have changed the properties.
            CommServiceHelper.Ins[Channel.TCP].AsyncExecute<WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_221>(request, Instance_OnReceviedSpiltTemplateModifyCallBack, 10000);

        }

        /// <summary>
        /// Alerts go through DispatcherHelper.Invoke on the view's Dispatcher so they are shown on
        /// the UI thread.
        /// </summary>
        private void Instance_OnReceviedSpiltTemplateModifyCallBack(WELVAVEX.Client.Contract.BaseResponse response)
        {
            if (response.IsSuccess)
            {
                // An automatic save stays silent; the flag is reset only on success.
                if (!isAutoSplit)
                {
                    WELVAVEX.Client.DataCenter.Helper.DispatcherHelper.Invoke(Dispatcher, delegate
                    {
                        Alert("修改拆单模板成功！");
                    });
                }
                isAutoSplit = false;
            }
            else
            {
                // On failure the server's error text is shown whether or not isAutoSplit is set,
                // and isAutoSplit keeps its value.
                WELVAVEX.Client.DataCenter.Helper.DispatcherHelper.Invoke(Dispatcher, delegate
                {
                    AlertError(response.ErrorInfo, 13);
                });

            }
        }


        /// <summary>
        /// Builds the same request shape as DoModifySplitOrder but with the add request type. It is
        /// reached only when the query found no template for this code, exchange and direction.
        /// </summary>
        private void DoAddSplitOrder(string value)
        {
            var request = new WELVAVEX.Client.Contract.NewRequest.RequestpubL_5_220(
                OperatorManager.Instance.GetOperatorInfo().CommonDTO)
            {
                stock_code = StockCode.StockCode,
                exch_no = StockCode.ExchangeNo,
                order_dir = OrderDir,
                pd_no = 0,
                exch_group_no = 0,
                asset_acco_no = 0,
                config_value = value
            };
            request.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(request.CommonDTO.function_code);
            CommServiceHelper.Ins[Channel.TCP].AsyncExecute<WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_220>(request, Instance_OnReceviedSpiltTemplateAddCallBack, 10000);

        }

        /// <summary>
        /// Same handling as the modify reply except for the success message.
        /// </summary>
        private void Instance_OnReceviedSpiltTemplateAddCallBack(WELVAVEX.Client.Contract.BaseResponse response)
        {
            if (response.IsSuccess)
            {
                if (!isAutoSplit)
                {
                    WELVAVEX.Client.DataCenter.Helper.DispatcherHelper.Invoke(Dispatcher, delegate
                    {
                        Alert("新增拆单模板成功！");
                    });
                }
                isAutoSplit = false;
            }
            else
            {
                WELVAVEX.Client.DataCenter.Helper.DispatcherHelper.Invoke(Dispatcher, delegate
                {
                    AlertError(response.ErrorInfo, 13);
                });
            }
        }


        /// <summary>
        /// Uses the same guards as saving, except that the missing-code message differs.
        /// </summary>
        private void DoLoadSpiltOrder(object obj)
        {
            if (!IsDoSplitOrder)
            {
                Alert("请先勾选拆单选择框！");
                return;
            }
            if (StockCode == null)
            {
                Alert("请输入证券代码！");
                return;
            }

            // Marks this query as a load, so the reply copies the stored settings into the
            // properties.
            isOtherWayQuerySplit = false;//设置操作标志
            GetQuerySplitOrderResult(StockCode);

        }

        /// <summary>
        /// Both commands funnel through this query. What happens next depends on
        /// isOtherWayQuerySplit when the reply arrives.
        /// </summary>
        private void GetQuerySplitOrderResult(WELVAVEX.Client.DataCenter.Data.CodeInfo code)
        {
            if (code == null)
                return;
            var request =
                new WELVAVEX.Client.Contract.NewRequest.RequestpubL_5_222(
                    OperatorManager.Instance.GetOperatorInfo().CommonDTO)
                {
                    stock_code = code.StockCode,
                    exch_no = code.ExchangeNo,
                    order_dir = OrderDir
                };
            request.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(request.CommonDTO.function_code);
            CommServiceHelper.Ins[Channel.TCP].AsyncExecute<WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_222>(request, OnQuerySplitOrderRecevied, 10000);


        }

        /// <summary>
        /// The settings string is built from the current properties before the reply is inspected,
        /// so a save sends the values as they are when the reply arrives. A failed response does
        /// nothing at all: no alert and no state change.
        /// </summary>
        private void OnQuerySplitOrderRecevied(WELVAVEX.Client.Contract.BaseResponse response)
        {
            // Starts as null; the first += treats null as empty. A typical result is
            // IsRandomPrice=1,MaxPrice=10.5,MinPrice=10,...,SplitPriceType=6,IsRandomQty=1,MaxQty=1000,MinQty=100,IntervalTimeMin=500,IntervalTimeMax=500.
            string valueStr = null;
            if (IsRandomPrice)
            {
                valueStr += "IsRandomPrice=1,";
            }
            else
            {
                valueStr += "IsRandomPrice=0,";
            }
            valueStr += "MaxPrice=" + MaxPrice + ",MinPrice=" + MinPrice + ",MinPrice="
                        + MinPrice + ",SplitPriceType=" + SplitPriceType.Price_type + ",";
            // Fixed mode writes only MaxQty, while random mode also writes MinQty.
            if (IsFixationQty)
            {
                valueStr += "IsFixationQty=1,MaxQty=" + MaxQty + ",";
            }
            else
            {
                valueStr += "IsRandomQty=1,MaxQty=" + MaxQty + ",MinQty=" + MinQty + ",";
            }

            valueStr += "IntervalTimeMin=" + IntervalTimeMin + ",IntervalTimeMax=" + IntervalTimeMax + "";
            if (response.IsSuccess)
            {
                var req = response as WELVAVEX.Client.Contract.NewResponse.ResponsepubL_5_222;
                // A template counts as existing when the reply's DataList has any rows; only the
                // first row is used.
                if (req != null && req.DataList.Count > 0)
                {
                    //拆单模板存在
                    isExistSpiltOrderTemplate = true;

                    if (!isOtherWayQuerySplit)
                    {
                        // The stored value is split on commas into key=value pairs, and unknown
                        // keys are skipped. For example, MaxPrice=10.5 sets MaxPrice to 10.5, and
                        // int.Parse or Double.Parse throws on a value that does not parse.
                        string[] config_values = req.DataList[0].config_value.Split(',');
                        foreach (var item in config_values)
                        {
                            if (item.Split('=')[0] == "IsRandomPrice")
                            {
                                if (item.Split('=')[1] == "1")
                                {
                                    IsRandomPrice = true;
                                }
                                else
                                {
                                    IsRandomPrice = false;
                                }
                            }
                            if (item.Split('=')[0] == "MaxPrice")
                            {
                                MaxPrice = Double.Parse(item.Split('=')[1]);
                            }

                            if (item.Split('=')[0] == "MinPrice")
                            {
                                MinPrice = Double.Parse(item.Split('=')[1]);
                            }

                            if (item.Split('=')[0] == "SplitPriceType")
                            {
                                SplitPriceType = SplitPriceTypeList.FirstOrDefault(p => p.Price_type == (int.Parse(item.Split('=')[1])));
                            }

                            // The presence of the key alone sets the flag, and no key here sets
                            // either quantity flag back to false.
                            if (item.Split('=')[0] == "IsFixationQty")
                            {
                                IsFixationQty = true;
                            }
                            if (item.Split('=')[0] == "IsRandomQty")
                            {
                                IsRandomQty = true;
                            }
                            if (item.Split('=')[0] == "MaxQty")
                            {
                                // Parsed as int although MaxQty is a long property.
                                MaxQty = int.Parse(item.Split('=')[1]);
                            }
                            if (item.Split('=')[0] == "MinQty")
                            {
                                MinQty = int.Parse(item.Split('=')[1]);
                            }

                            if (item.Split('=')[0] == "IntervalTimeMin")
                            {
                                IntervalTimeMin = int.Parse(item.Split('=')[1]);
                            }
                            if (item.Split('=')[0] == "IntervalTimeMax")
                            {
                                IntervalTimeMax = int.Parse(item.Split('=')[1]);
                            }
                        }
                        // The load succeeded; the alert is skipped for automatic runs and the flag
                        // is reset.
                        if (!isAutoSplit)
                        {
                            WELVAVEX.Client.DataCenter.Helper.DispatcherHelper.Invoke(Dispatcher, delegate { Alert("加载拆单模板成功！"); });
                        }
                        isAutoSplit = false;
                    }
                    else
                    {
                        // Saving with an existing template overwrites it with the string built
                        // above.
                        DoModifySplitOrder(valueStr);
                    }
                }
                else
                {
                    //拆单模板不存在
                    isExistSpiltOrderTemplate = false;

                    // A load for which the server has no template shows an error and leaves the
                    // properties unchanged.
                    if (!isOtherWayQuerySplit)
                    {
                        WELVAVEX.Client.DataCenter.Helper.DispatcherHelper.Invoke(Dispatcher, delegate
                        {
                            AlertError("该证券代码没有相应的拆单模板！", 13);
                        });
                    }
                    else
                    {
                        // Saving without an existing template creates one from the string built
                        // above.
                        DoAddSplitOrder(valueStr);
                    }

                }
            }
        }
        /// <summary>
        /// [多账户普通交易生成多账户证券交易订单对应的拆单列表
        /// </summary>
        /// <param name="totalOrderQty">所有账户下单股数量</param>
        /// <param name="sendID">发送ID</param>
        /// <param name="batchNo">批量序号</param>
        /// <param name="accounts">账户</param>
        /// <param name="calcParam">计算参数</param>
        /// <returns></returns>
        public List<OrderInfo> GenerationMulitSplitOrder(ref long totalOrderQty,ref int sendID, int batchNo, List<AccountItem> accounts, CalcParam calcParam)
        {

            // Pieces for all selected accounts go into one list. totalOrderQty and sendID are
            // passed by ref and carry on across accounts, so SendIDs keep rising through the whole
            // batch.
            List<OrderInfo> orderInfoList = new List<OrderInfo>();
            // Accounts that are not selected, or whose computed quantity is missing or zero or
            // less, produce no pieces.
            foreach (var accountItem in accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0))
            {
                var orderQty = accountItem.CalcOrderQty;
                // The account's main quantity uses the caller's batch number and the stock's own
                // exchange.
                List<OrderInfo> listorderInfo = GenerationSplitOrder(ref totalOrderQty, ref sendID, batchNo, accountItem, calcParam,orderQty.Value, false);
                orderInfoList.AddRange(listorderInfo);

                //港股通卖出非本市场仓位
                if (calcParam.QtyTypeInfo.Qty_type == 21  //数量策略是港股通非本市场仓位
                    && accountItem.Direction == 2 //卖出
                    && accountItem.OtherExchQty > 0) //港交所仓位数量大于0
                {
                    // An extra set of pieces for the account's position on the other exchange: the
                    // quantity type must be 21, the direction 2 and OtherExchQty above zero. It
                    // gets a freshly issued batch number and isOtherExch true, which swaps
                    // exchange 3 and 4 on each piece.
                    List<OrderInfo> otherOrderInfo = GenerationSplitOrder(ref totalOrderQty, ref sendID, WELVAVEX.Client.DataCenter.DC.CommomDC.Ins.GetBizBatchNo(WELVAVEX.Client.DataCenter.DC.BizNoType.OrderBatch), accountItem, calcParam, (long)accountItem.OtherExchQty, true);
                    orderInfoList.AddRange(otherOrderInfo);
                }

            }
            return orderInfoList;
        }
        /// <summary>
        /// 多账户普通交易生成证券交易订单对应的拆单列表
        /// </summary>
        /// <param name="totalOrderQty">总数量</param>
        /// <param name="sendID">发送ID</param>
        /// <param name="batchNo">批次ID</param>
        /// <param name="account">账户</param>
        /// <param name="calcParam">计算参数</param>
        /// <param name="calcQty">计算数量</param>
        /// <param name="isOtherExch">是否另一交易所股票</param>
        /// <returns></returns>
        public List<OrderInfo> GenerationSplitOrder(ref long totalOrderQty, ref int sendID, int batchNo, AccountItem account, CalcParam calcParam, long calcQty, bool isOtherExch)
        {
            List<OrderInfo> orderInfoList = new List<OrderInfo>();


            // Quantities are handled in lots of minUnit shares. The sign of calcQty is dropped, so
            // a negative quantity splits the same as a positive one.
            int minUnit = calcParam.Stockcode.MinUnit;
            long orderQty = Math.Abs(calcQty);

            int minQty = 0;

            //计算最小数量如果成交金额小于了最小下单金额
            double minOrderAmt = LocalConfig.MinOrderAmt;
            // The minimum order amount is converted to quantity at MinPrice in random-price mode,
            // and at the account's own order price otherwise.
            double limitPrice = IsRandomPrice ? MinPrice : account.OrderPrice;
            
            if (limitPrice > 0)
            {
                // The minimum lot count is derived from the minimum amount. For example, an amount
                // of 5000 at price 10 with 100-share lots gives (int)(5 + 1) = 6 lots. A price of
                // zero or less leaves the minimum at 0.
                minQty = (int)(minOrderAmt / limitPrice / minUnit + 1);
            }

            //港股通限制单笔下单数量
            if(calcParam.IsHK)
            {
                // The Hong Kong path caps the bound MaxQty property itself at the smallest of the
                // code's MaxQty, 3000 lots and its current value. With 100-share lots that cap is
                // 300000 shares, and the lowered value stays after this call.
                MaxQty = Math.Min(Math.Min((int)calcParam.Stockcode.MaxQty, 3000 * calcParam.Stockcode.MinUnit),
                    MaxQty);

            }
            // Converts the share bounds to lots. For example, MaxQty 10000 with 100-share lots
            // gives 100 lots, and MinQty 200 gives 2 lots.
            int maxQty = (int)(MaxQty / minUnit);//最大拆单数量
            int minimumQty = (int)MinQty / minUnit;//最小拆单数量
            // The user's minimum is raised to the amount-based minimum, so in the example above 2
            // lots become 6.
            if (minimumQty < minQty)
            {
                minimumQty = minQty;
            }
            // The maximum is never allowed below the minimum, and it is at least 1 lot, so each
            // piece can hold at least one lot.
            if (maxQty < minQty)
            {
                maxQty = minQty;
            }
            if (maxQty < 1)
            {
                maxQty = 1;
            }


            // Each pass emits one piece and subtracts it. The remainder rule below makes the last
            // piece absorb any leftover smaller than the minimum, so the loop ends with nothing
            // left.
            do
            {
                // A new generator is seeded for each piece from the clock ticks plus sendID, and
                // the same generator draws both the quantity and the price.
                Random ran = new Random((int)DateTime.Now.Ticks + sendID);
                // Incremented before use, so the first piece gets the incoming sendID plus one,
                // and the caller's counter ends at the last piece's id.
                sendID++;

                WELVAVEX.Client.DataCenter.OrderInfo orderInfo = new WELVAVEX.Client.DataCenter.OrderInfo();
                orderInfo.SendID = sendID;
                orderInfo.Product_No = account.AccountInfo.ProductNo;
                orderInfo.Exch_group_No = account.AccountInfo.ExchGroupNo;
                orderInfo.Asset_account_No = account.AccountInfo.AssetAccoNo;

                orderInfo.ComboCode = calcParam.ComboCode == null ? "" : calcParam.ComboCode.ComboCode;
                if (isOtherExch)
                {
                    //港股通卖出非本地仓位
                    orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo == 3 ? 4 : 3;
                }
                else
                {
                    // Pieces that are not for the other exchange keep the stock's own exchange
                    // number.
                    orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo;
                }
                orderInfo.Order_oper_way = calcParam.OrderOperWay;

                orderInfo.StockCode = calcParam.Stockcode.Code;
                orderInfo.StockCodeNo = calcParam.Stockcode.CodeNo;
                orderInfo.Direction = account.Direction;

                orderInfo.comm_operator = account.CommandOperator;
                orderInfo.Command_id = account.CommandID;

                orderInfo.Batch_no = batchNo;

                //计算拆单数量
                orderInfo.VolumeTotalOriginal = IsRandomQty ? orderQty <= minimumQty * minUnit ? orderQty : ran.Next(minimumQty, (int)(orderQty <= maxQty * minUnit ? orderQty / minUnit : maxQty) + 1) * minUnit : (orderQty >= maxQty * minUnit ? maxQty * minUnit : orderQty);
                // If the shares left after this piece would fall below the minimum, this piece
                // takes them. For example, 10400 shares fixed at 100 lots with a 6-lot minimum
                // would leave 400, so one piece of 10400 is sent.
                if (orderQty - orderInfo.VolumeTotalOriginal < minimumQty * minUnit)
                {
                    orderInfo.VolumeTotalOriginal = orderQty;
                }

                //订单报价类型
                if (calcParam.IsHK)
                {
                    //港股通委托类型为 增 改 撤
                    orderInfo.PriceType = calcParam.DeclareType;
                }
                else
                {
                    // For the Hong Kong path the price type is the declare type taken from
                    // calcParam instead.
                    orderInfo.PriceType = calcParam.PriceTypeInfo.Price_type;
                }

                //需要报价
                if (calcParam.NeedPrice)
                {
                    // A random price is a whole number of steps between MinPrice and MaxPrice.
                    // Random.Next excludes its upper bound, so MinPrice 10, MaxPrice 11 and step
                    // 0.5 pick step 20 or 21, which gives 10.0 or 10.5. Otherwise the account's
                    // order price is used. Either price is rounded to calcParam.PriceDecimal.
                    orderInfo.LimitPrice = Math.Round(IsRandomPrice ? ((double)ran.Next((int)(MinPrice / calcParam.Stockcode.StepPrice), (int)(MaxPrice / calcParam.Stockcode.StepPrice))) * (double)calcParam.Stockcode.StepPrice : account.OrderPrice, calcParam.PriceDecimal);
                    if (orderInfo.Exchange_no == 3 || orderInfo.Exchange_no == 4)
                    {
                        // Prices on exchanges 3 and 4 are passed through GetHKPrice with the
                        // parameters' SmallChange and decimal digits.
                        orderInfo.LimitPrice = WELVAVEX.Client.Commom.Helper.CalculateHelper.GetHKPrice(orderInfo.LimitPrice, calcParam.SmallChange, calcParam.NumberDecimalDigits);//港股通修正证券价格
                    }
                    // The amount is account.AllAMT times the piece volume, rounded to two
                    // decimals.
                    orderInfo.Execution_amt = Math.Round(((double)account.AllAMT) * orderInfo.VolumeTotalOriginal, 2); //委托金额
                }
                else
                {
                    // 不需要报价
                    orderInfo.LimitPrice = 0;
                    // Without a price, the amount is estimated at the limit-up price, or set to 0
                    // when no quotation is attached.
                    orderInfo.Execution_amt = calcParam.RealTimeData==null?0:(calcParam.RealTimeData.UpperLimitPrice) * orderInfo.VolumeTotalOriginal;
                }


                // In non-random mode the range and chosen price type travel on the piece, and the
                // name is shown in place of a price.
                if (IsNotRandomPrice && SplitPriceType != null)
                {
                    orderInfo.MaxPrice = MaxPrice;
                    orderInfo.MinPrice = MinPrice;
                    orderInfo.SplitPriceType = SplitPriceType.Price_type;
                    orderInfo.LimitPriceStr = SplitPriceType.Name_type;

                    // This overrides the amounts set above with a MaxPrice estimate and marks the
                    // amount text as a reference figure.
                    orderInfo.Execution_amt = MaxPrice * orderInfo.VolumeTotalOriginal;
                    orderInfo.Execution_amt_str += "（参考）";
                }

                //万分之多少
                orderInfo.MarketRate = calcParam.RealTimeData == null?0:orderInfo.Execution_amt/ calcParam.RealTimeData.TodayAmount;

                orderInfo.Product_Name = account.AccountInfo.ProductName;
                orderInfo.Exch_Group_Name = account.AccountInfo.ExchGroupName;
                orderInfo.Asset_Account_Name = account.AccountInfo.AssetAccoName;
                orderInfo.StockName = calcParam.Stockcode.Name;
                orderInfo.Acco_concat_info = calcParam.AccoConcatInfo;
                orderInfo.OrderMsg = "下单中。。。";
                orderInfo.Str_Temp = sendID.ToString();
                // One debug line per piece records the account, quantity rule, prices and
                // direction.
                string Str = string.Format("多账户普通交易订单拆单，账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10},证券代码：{11},订单方向：{12},申报类型：{13}", account.AccountInfo,
                    account.AccountInfo.NAV,
                    account.StockPositionInfo == null ? 0 : account.StockPositionInfo.OrderAvailableQty,
                    calcParam.QtyTypeInfo.Name_type,
                    calcParam.Volume, calcParam.VolumeUnit, account.CalcOrderQty,
                    calcParam.LastPrice, orderInfo.LimitPrice,
                    account.AccountInfo.Available, calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type,
                    calcParam.Stockcode.Code, calcParam.DirName, calcParam.PriceTypeInfo == null ? 0 : calcParam.PriceTypeInfo.Price_type);
                LogHelper.Logger.Debug(Str);

                // Running total across all calls for this batch, passed back through ref.
                totalOrderQty += orderInfo.VolumeTotalOriginal;
                orderInfoList.Add(orderInfo);

                // The loop stops once the remainder is zero or below the minimum piece size.
                orderQty -= orderInfo.VolumeTotalOriginal;
            }
            while (orderQty >=  minimumQty * minUnit && orderQty > 0);

            return orderInfoList;

        }

        /// <summary>
        /// 拆单生成拆单发送模板
        /// </summary>
        /// <param name="orderInfos"></param>
        /// <returns></returns>
        public SplitOrderModel GeneratioSplitOrderSendTemplate(List<WELVAVEX.Client.DataCenter.OrderInfo> orderInfos, CalcParam calcParam)
        {
            // An empty or null list yields null, so callers must check before sending.
            if (orderInfos == null || orderInfos.Count == 0)
            {
                return null;
            }

            // Header fields come from the first order, including the interval bounds read from
            // this model. Only pieces marked NeedSend with a positive volume are sent, yet
            // TotalSplitOrderQty sums all given orders.
            SplitOrderModel req = new SplitOrderModel()
            {
                LDSendOrderList = orderInfos.Where(p => p.NeedSend && p.VolumeTotalOriginal > 0).ToList(),
                Dir = orderInfos.FirstOrDefault().Direction,
                Exch_No = orderInfos.FirstOrDefault().Exchange_no,
                Product_No = orderInfos.GroupBy(p => p.Product_No).Count() >= 2 ? 0 : orderInfos.FirstOrDefault().Product_No,//批量单账户ID从接口读取
                Exch_group_No = orderInfos.FirstOrDefault().Exch_group_No,
                AssetAccoNo = orderInfos.FirstOrDefault().Asset_account_No,
                ComboCode = orderInfos.FirstOrDefault().ComboCode,
                Product_Name = orderInfos.GroupBy(p => p.Product_No).Count() >= 2 ? "混合" : orderInfos.FirstOrDefault().Product_Name,
                Exch_group_name = orderInfos.GroupBy(p => p.Exch_group_No).Count() >= 2 ? "混合" : orderInfos.FirstOrDefault().Exch_Group_Name,
                StockCode = orderInfos.FirstOrDefault().StockCode,
                StockCodeNo=orderInfos.FirstOrDefault().StockCodeNo,
                StockName = orderInfos.FirstOrDefault().StockName,


                IntervalTimeMax = IntervalTimeMax,
                IntervalTimeMin = IntervalTimeMin,
                MaxPrice = orderInfos.FirstOrDefault().MaxPrice,
                MinPrice = orderInfos.FirstOrDefault().MinPrice,
                SplitPriceType = orderInfos.FirstOrDefault().SplitPriceType,
                //订单类型
                price_type = orderInfos.FirstOrDefault().PriceType,
                TotalSplitOrderQty = orderInfos.Sum(p=>p.VolumeTotalOriginal),
                Order_Batch_No = orderInfos.FirstOrDefault().Batch_no,
                PriceDecimal = calcParam.PriceDecimal,
                order_oper_way = calcParam.OrderOperWay

            };
            return req;
        }

        /// <summary>
        /// 生成证券订单对应的拆单列表
        /// </summary>
        /// <param name="orderInfos">订单</param>
        /// <returns></returns>
        public List<WELVAVEX.Client.DataCenter.OrderInfo> GenerationSplitOrder(List<WELVAVEX.Client.DataCenter.OrderInfo> orderInfos)
        {
            // Re-splits orders that are already built, one source order at a time, and returns all
            // pieces in one flat list.
            List<WELVAVEX.Client.DataCenter.OrderInfo> orderSplitInfoList = new List<WELVAVEX.Client.DataCenter.OrderInfo>();

            // The id is local and incremented once per source order, so all pieces cut from one
            // source share the same SendID, starting at 1.
            int sendId = 0;
            foreach (var sourceOrderInfo in orderInfos)
            {
                // Uses 100-share lots when the code lookup fails, and the code's own unit
                // otherwise.
                var minUnit = 100;
                var codeData = WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(sourceOrderInfo.StockCodeNo);
                if (codeData != null)
                {
                    minUnit = codeData.CodeInfo.MinUnit;

                    //港股通限制单笔下单数量
                    if(codeData.CodeInfo.ExchangeNo==3||codeData.CodeInfo.ExchangeNo==4)
                    {
                        // For exchanges 3 and 4 the bound MaxQty is lowered as in the per-account
                        // method, and the change persists for later source orders.
                        MaxQty = (int) Math.Min(Math.Min(codeData.CodeInfo.MaxQty, 3000*codeData.CodeInfo.MinUnit),
                        MaxQty);
                    }
                }


                // Each bound falls back to 1 lot when it is below one unit. For example, MinQty 50
                // with 100-share lots gives a minimum of 1 lot instead of 0.
                int maxQty = MaxQty < minUnit ? 1 : (int)(MaxQty / minUnit);//最大拆单数量
                int minQty = MinQty < minUnit ? 1 : (int)MinQty / minUnit;//最小拆单数量

                // Each source order gets its own newly issued batch number.
                int batchNo = WELVAVEX.Client.DataCenter.DC.CommomDC.Ins.GetBizBatchNo(WELVAVEX.Client.DataCenter.DC.BizNoType.OrderBatch);
                long orderQty = sourceOrderInfo.VolumeTotalOriginal;
                sendId++;
                do
                {
                    var quotationData = WELVAVEX.Client.DataCenter.DC.QuotationDC.Instance.GetQuotationData(sourceOrderInfo.StockCodeNo);
                    // A new generator is seeded for each piece from the clock ticks plus the
                    // source's id.
                    Random ran = new Random((int)DateTime.Now.Ticks + sendId);

                    WELVAVEX.Client.DataCenter.OrderInfo orderInfo = new WELVAVEX.Client.DataCenter.OrderInfo();
                    orderInfo.SendID = sendId;
                    orderInfo.Product_No = sourceOrderInfo.Product_No;
                    orderInfo.Exch_group_No = sourceOrderInfo.Exch_group_No;
                    orderInfo.Asset_account_No = sourceOrderInfo.Asset_account_No;

                    orderInfo.ComboCode = sourceOrderInfo.ComboCode;
                    orderInfo.Exchange_no = sourceOrderInfo.Exchange_no;
                    orderInfo.Order_oper_way = sourceOrderInfo.Order_oper_way;

                    orderInfo.StockCode = sourceOrderInfo.StockCode;
                    orderInfo.StockCodeNo = sourceOrderInfo.StockCodeNo;
                    orderInfo.Direction = sourceOrderInfo.Direction;

                    orderInfo.comm_operator = sourceOrderInfo.comm_operator;
                    orderInfo.Command_id = sourceOrderInfo.Command_id;

                    orderInfo.Batch_no = batchNo;

                    // Uses the same quantity rule and remainder absorption as the per-account
                    // split, with minQty in place of minimumQty.
                    orderInfo.VolumeTotalOriginal = IsRandomQty ? orderQty <= minQty * minUnit ? orderQty : ran.Next(minQty, (int)(orderQty <= maxQty * minUnit ? orderQty / minUnit : maxQty) + 1) * minUnit : (orderQty >= maxQty * minUnit ? maxQty * minUnit : orderQty);
                    if (orderQty - orderInfo.VolumeTotalOriginal < minQty * minUnit)
                    {
                        orderInfo.VolumeTotalOriginal = orderQty;
                    }

                    orderInfo.PriceType = sourceOrderInfo.PriceType;
                    // Price type 6 keeps the source's limit price; every other type reads the
                    // matching price from the current quotation.
                    if (sourceOrderInfo.PriceType == 6)
                    {
                        orderInfo.LimitPrice = sourceOrderInfo.LimitPrice;
                    }
                    else
                    {
                        orderInfo.LimitPrice = WELVAVEX.Client.DataCenter.DC.QuotationDC.Instance.GetPriceByType(quotationData, sourceOrderInfo.PriceType);
                    }

                    if (quotationData != null && quotationData.stockData != null)
                    {
                        // The amount is estimated from the quotation's UpPrice scaled by
                        // PriceUnit, and MarketRate compares it with the quotation's Total. Both
                        // stay unset when no quotation data is found.
                        orderInfo.Execution_amt = ((double)quotationData.stockData.UpPrice / quotationData.stockData.PriceUnit) * orderInfo.VolumeTotalOriginal;
                        orderInfo.MarketRate = orderInfo.Execution_amt / quotationData.stockData.Total;
                    }
                    if (IsNotRandomPrice && SplitPriceType != null)
                    {
                        orderInfo.MaxPrice = MaxPrice;
                        orderInfo.MinPrice = MinPrice;
                        orderInfo.SplitPriceType = SplitPriceType.Price_type;
                        orderInfo.LimitPriceStr = SplitPriceType.Name_type;

                        orderInfo.Execution_amt = MaxPrice * orderInfo.VolumeTotalOriginal;
                        orderInfo.Execution_amt_str += "(参考)";
                    }
                    orderInfo.Product_Name = sourceOrderInfo.Product_Name;
                    orderInfo.Exch_Group_Name = sourceOrderInfo.Exch_Group_Name;
                    orderInfo.Asset_Account_Name = sourceOrderInfo.Asset_Account_Name;
                    orderInfo.StockName = sourceOrderInfo.StockName;
                    orderInfo.Acco_concat_info = sourceOrderInfo.Acco_concat_info;
                    orderInfo.OrderMsg = "下单中。。。";
                    orderInfo.Str_Temp = sendId.ToString();
                    // The order amount is the limit price times the rate looked up for the
                    // account, exchange and direction, times the volume.
                    orderInfo.OrderAmt = orderInfo.LimitPrice * WELVAVEX.Client.DataCenter.DC.HKRateDC.Ins.GetRate(new WELVAVEX.Client.DataCenter.Data.AccountKey(orderInfo.Product_No, orderInfo.Asset_account_No, orderInfo.Exch_group_No), orderInfo.Exchange_no, orderInfo.Direction) * orderInfo.VolumeTotalOriginal;
                    orderSplitInfoList.Add(orderInfo);
                    // The loop ends once the remainder falls below the minimum piece size, which
                    // the absorption rule makes zero.
                    orderQty -= orderInfo.VolumeTotalOriginal;
                } while (orderQty >= minQty * minUnit && minQty > 0);
            }

            return orderSplitInfoList;
        }



        #region [多账户两融交易生成多账户证券交易订单对应的拆单列表	Time：2014.10.16]

        /// <summary>
        /// [多账户两融交易生成多账户证券交易订单对应的拆单列表	Time：2014.10.16]
        /// </summary>
        /// <param name="totalOrderQty">多账户总下单数量</param>
        /// <param name="sendID">发送ID</param>
        /// <param name="batchNo">批量序号</param>
        /// <param name="accounts">账户</param>
        /// <param name="calcParam">计算参数</param>
        /// <returns></returns>
        public List<OrderInfo> GenerationMulitRzrqSplitOrder(ref long totalOrderQty, ref int sendID, int batchNo, List<AccountItem> accounts, CalcParam calcParam)
        {
            // A null parameter set returns an empty list rather than throwing.
            if (calcParam == null)
            {
                return new List<OrderInfo>();
            }

            List<OrderInfo> orderInfoList = new List<OrderInfo>();
            // Uses the same account filter as the ordinary multi-account split. There is no second
            // pass for the other exchange, and batchNo is the same for all accounts.
            foreach (var accountItem in accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0))
            {
                var orderQty = accountItem.CalcOrderQty;
                // Each account is cut by GenerationRzRqOrder, which shares the sendID and total
                // counters through ref.
                List<OrderInfo> listorderInfo = GenerationRzRqOrder(ref totalOrderQty, ref sendID, batchNo, accountItem, calcParam, orderQty.Value);
                orderInfoList.AddRange(listorderInfo);
            }
            return orderInfoList;
        }

        /// <summary>
        /// [生成两融交易账户证券交易订单对应的拆单列表  Time：2014.10.16]
        /// </summary>
        /// <param name="nTotalOrderQty"></param>
        /// <param name="sendID"></param>
        /// <param name="batchNo"></param>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <param name="calcQty"></param>
        /// <returns></returns>
        public List<OrderInfo> GenerationRzRqOrder(ref long nTotalOrderQty, ref int sendID, int batchNo, AccountItem account, CalcParam calcParam, long calcQty)
        {
            // Follows the ordinary per-account split without the Hong Kong quantity cap or the
            // exchange swap, and always uses PriceTypeInfo for the price type.
            if (calcParam == null)
            {
                return new List<OrderInfo>();
            }

            List<OrderInfo> orderInfoList = new List<OrderInfo>();
            int minUnit = calcParam.Stockcode.MinUnit;
            long orderQty = Math.Abs(calcQty);

            int minQty = 0;

            //计算最小数量如果成交金额小于了最小下单金额
            double minOrderAmt = LocalConfig.MinOrderAmt;
            double limitPrice = IsRandomPrice ? MinPrice : account.OrderPrice;
            
            if (limitPrice > 0)
            {
                // Same amount-based minimum as the ordinary split: an amount of 5000 at price 10
                // with 100-share lots gives 6 lots.
                minQty = (int)(minOrderAmt / limitPrice / minUnit + 1);
            }

            // Converts to lots and raises the bounds to the amount minimum and to at least 1 lot,
            // as in the ordinary split.
            int maxQty = (int)(MaxQty / minUnit);//最大拆单数量
            int minimumQty = (int)MinQty / minUnit;//最小拆单数量
            if (minimumQty < minQty)
            {
                minimumQty = minQty;
            }
            if (maxQty < minQty)
            {
                maxQty = minQty;
            }
            if (maxQty < 1)
            {
                maxQty = 1;
            }

            // Each pass emits one piece, and a leftover below the minimum is absorbed, so the loop
            // ends with nothing left.
            do
            {
                Random ran = new Random((int)DateTime.Now.Ticks + sendID);
                sendID++;

                OrderInfo orderInfo = new OrderInfo();
                orderInfo.SendID = sendID;
                orderInfo.Product_No = account.AccountInfo.ProductNo;
                orderInfo.Exch_group_No = account.AccountInfo.ExchGroupNo;
                orderInfo.Asset_account_No = account.AccountInfo.AssetAccoNo;

                orderInfo.ComboCode = calcParam.ComboCode == null ? "" : calcParam.ComboCode.ComboCode;
                orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo;
                orderInfo.Order_oper_way = calcParam.OrderOperWay;

                orderInfo.StockCode = calcParam.Stockcode.Code;
                orderInfo.StockCodeNo = calcParam.Stockcode.CodeNo;
                orderInfo.Direction = account.Direction;

                orderInfo.comm_operator = account.CommandOperator;
                orderInfo.Command_id = account.CommandID;

                orderInfo.Batch_no = batchNo;

                //计算拆单数量
                orderInfo.VolumeTotalOriginal = IsRandomQty ? orderQty <= minimumQty * minUnit ? orderQty : ran.Next(minimumQty, (int)(orderQty <= maxQty * minUnit ? orderQty / minUnit : maxQty) + 1) * minUnit : (orderQty >= maxQty * minUnit ? maxQty * minUnit : orderQty);
                // Absorbs a remainder below the minimum piece size into this piece, so no
                // undersized piece is left over.
                if (orderQty - orderInfo.VolumeTotalOriginal < minimumQty * minUnit)
                {
                    orderInfo.VolumeTotalOriginal = orderQty;
                }

                orderInfo.PriceType = calcParam.PriceTypeInfo.Price_type;

                //需要报价
                if (calcParam.NeedPrice)
                {
                    // Same stepped random price as the ordinary split, but with no Hong Kong price
                    // correction afterwards.
                    orderInfo.LimitPrice = Math.Round(IsRandomPrice ? ((double)ran.Next((int)(MinPrice / calcParam.Stockcode.StepPrice), (int)(MaxPrice / calcParam.Stockcode.StepPrice))) * (double)calcParam.Stockcode.StepPrice : account.OrderPrice, calcParam.PriceDecimal);
                    // Unlike the ordinary split, the amount here is the piece's own limit price
                    // times its volume, rounded to two decimals.
                    orderInfo.Execution_amt = Math.Round(((double)orderInfo.LimitPrice) * orderInfo.VolumeTotalOriginal, 2); //委托金额
                }
                else
                {
                    // 不需要报价
                    orderInfo.LimitPrice = 0;
                    // Without a price, the amount is estimated at the limit-up price, or set to 0
                    // when no quotation is attached.
                    orderInfo.Execution_amt = calcParam.RealTimeData == null ? 0 : (calcParam.RealTimeData.UpperLimitPrice) * orderInfo.VolumeTotalOriginal;
                }


                // In non-random mode the piece carries the range and price type, and its amount is
                // replaced by the MaxPrice reference estimate.
                if (IsNotRandomPrice && SplitPriceType != null)
                {
                    orderInfo.MaxPrice = MaxPrice;
                    orderInfo.MinPrice = MinPrice;
                    orderInfo.SplitPriceType = SplitPriceType.Price_type;
                    orderInfo.LimitPriceStr = SplitPriceType.Name_type;

                    orderInfo.Execution_amt = MaxPrice * orderInfo.VolumeTotalOriginal;
                    orderInfo.Execution_amt_str += "（参考）";
                }

                //万分之多少
                orderInfo.MarketRate = calcParam.RealTimeData == null ? 0 : orderInfo.Execution_amt / calcParam.RealTimeData.TodayAmount;

                orderInfo.Product_Name = account.AccountInfo.ProductName;
                orderInfo.Exch_Group_Name = account.AccountInfo.ExchGroupName;
                orderInfo.Asset_Account_Name = account.AccountInfo.AssetAccoName;
                orderInfo.StockName = calcParam.Stockcode.Name;
                orderInfo.Acco_concat_info = calcParam.AccoConcatInfo;
                orderInfo.OrderMsg = "下单中。。。";
                orderInfo.Str_Temp = sendID.ToString();
                string Str = string.Format("多账户两融交易订单拆单，账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10},证券代码：{11},订单方向：{12},申报类型：{13}", account.AccountInfo,
                    account.AccountInfo.NAV,
                    account.StockPositionInfo == null ? 0 : account.StockPositionInfo.OrderAvailableQty,
                    calcParam.QtyTypeInfo.Name_type,
                    calcParam.Volume, calcParam.VolumeUnit, account.CalcOrderQty,
                    calcParam.LastPrice, orderInfo.LimitPrice,
                    account.AccountInfo.Available, calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type,
                    calcParam.Stockcode.Code, calcParam.DirName, calcParam.PriceTypeInfo == null ? 0 : calcParam.PriceTypeInfo.Price_type);
                LogHelper.Logger.Debug(Str);

                // Adds to the caller's running total for the whole batch.
                nTotalOrderQty += orderInfo.VolumeTotalOriginal;
                orderInfoList.Add(orderInfo);

                // Subtracts this piece; the loop stops when the remainder is zero or below the
                // minimum.
                orderQty -= orderInfo.VolumeTotalOriginal;
            }
            while (orderQty >= minimumQty * minUnit && orderQty > 0);

            return orderInfoList;
        }
        #endregion
        #endregion





 
        #region 拆单管理窗口
        private ICommand cancelSplitOrder;
        /// <summary>
        /// Created once on first access and reused, like the other commands.
        /// </summary>
        public ICommand CancelSplitOrder
        {
            get
            {
                if (cancelSplitOrder == null)
                {
                    cancelSplitOrder = new DelegateCommand(DoCancelSplitOrder);
                }
                return cancelSplitOrder;
            }
        }

        private void DoCancelSplitOrder(object obj)
        {

            // Opens the split-order management view as a dialog with a freshly created view model
            // constructed with false.
            SplitOrderInfoManangeViewModel splitdlgVM = new SplitOrderInfoManangeViewModel(false);
            ShowDialog<SplitOrderInfoManangeView>(splitdlgVM);
        }
        #endregion

    }
}

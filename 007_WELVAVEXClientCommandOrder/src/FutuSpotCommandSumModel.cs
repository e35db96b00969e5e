/*
 * Holds one row of a futures-and-stock command summary as a bindable model whose setters raise
 * change notifications for binding. Besides plain stored fields, it derives two spread figures,
 * DealPanKou and ConsultPanKou. They come from the filled futures and stock market values, the
 * per-basket replace cash times the basket count, a contract unit looked up from ContractCode, and
 * the open quantities of the futures and stock commands in the trading data centers that carry
 * this row's batch number. The computation runs when FutuDealMarketValue, SpotDealMarketValue or
 * ReplaceCash changes, and when calcPanKou is called. The inputs it reads, and the two direction
 * fields that gate its display strings, must be set first for the results to show.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;
using Telerik.Windows.Controls;

using _TraderDataCenterManager = WELVAVEX.Client.DataCenter.TraderDataCenterManager;
using _FutuTradingDataCenter = WELVAVEX.Client.DataCenter.FutuTradingDataCenter;
using _StockTradingDataCenter = WELVAVEX.Client.DataCenter.StockTradingDataCenter;
using _BasketInfoDirectModel = WELVAVEX.Client.DataCenter.BasketInfoDirectModel;
using LDsdkDefineEx;

using _DataToNoMap = WELVAVEX.Client.DataCenter.DataToNoMap;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows;
using WELVAVEX.Client.SetParamDlg;
using System.Windows;

namespace WELVAVEX.Client.CommandOrder
{    
    /// <summary>
    /// Most setters compare with the stored value before calling SetProperty, so PropertyChanged
    /// fires only on a real change. The exceptions are the Show text updates, which run on every
    /// assignment, and the three market-value/cash setters, which recompute the spreads.
    /// </summary>
    public class FutuSpotCommandSumModel : BindableBase
    {
        public FutuSpotCommandSumModel()
            : base()
        {
        }

        /// <summary>
        /// Batch number matched against comm_batch_no of futures commands and Batch_no of stock
        /// commands when the spreads are computed. Changing it does not recompute them, so set it
        /// before the market values or call calcPanKou afterwards.
        /// </summary>
        private int _CommandBatchNo;
        public int CommandBatchNo
        {
            get { return _CommandBatchNo; }
            set
            {
                if (_CommandBatchNo != value)
                {
                    SetProperty(ref _CommandBatchNo, value);
                }
            }
        }

        private string _CommandState;
        public string CommandState
        {
            get { return _CommandState; }
            set
            {
                if (_CommandState != value)
                {
                    SetProperty(ref _CommandState, value);
                }
            }
        }

        private int _ContractCodeNo;
        public int ContractCodeNo
        {
            get { return _ContractCodeNo; }
            set
            {
                if (_ContractCodeNo != value)
                {
                    SetProperty(ref _ContractCodeNo, value);
                }
            }
        }

        /// <summary>
        /// Key, together with 11, for the contract info lookup that supplies Contract_unit. If the
        /// lookup returns null, or a unit of 0, both spreads are forced to 0. Changing this value
        /// alone triggers no recalculation.
        /// </summary>
        private string _ContractCode;
        public string ContractCode
        {
            get { return _ContractCode; }
            set
            {
                if (_ContractCode != value)
                {
                    SetProperty(ref _ContractCode, value);
                }
            }
        }

        private int _OpenClose;
        public int OpenClose
        {
            get { return _OpenClose; }
            set
            {
                if (_OpenClose != value)
                {
                    SetProperty(ref _OpenClose, value);
                }
            }
        }

        /// <summary>
        /// A value of -1 stops ShowContractNum and ShowContractRemainNum from being refreshed, and
        /// together with SpotDirection it also gates the two spread display strings.
        /// </summary>
        private int _FutuDirection;
        public int FutuDirection
        {
            get { return _FutuDirection; }
            set
            {
                if (_FutuDirection != value)
                {
                    SetProperty(ref _FutuDirection, value);
                }
            }
        }

        private double _ContractNum;

        /// <summary>
        /// The display text is rewritten on every assignment, even an unchanged one, whenever
        /// FutuDirection is not -1. With FutuDirection at -1, ShowContractNum keeps whatever it
        /// held before, which is null until first set. Example: assigning 3 gives "3" and 2.5 gives
        /// "2.5", using the default double-to-string conversion.
        /// </summary>
        public double ContractNum
        {
            get { return _ContractNum; }
            set
            {
                if (_ContractNum != value)
                {
                    SetProperty(ref _ContractNum, value);
                }

                // This reads FutuDirection as it is now, so setting the direction after the
                // quantity leaves the text stale until the quantity is assigned again.
                if (FutuDirection != -1)
                {
                    ShowContractNum = _ContractNum.ToString();
                }
            }
        }

        /// <summary>
        /// Text shown in place of ContractNum. It is set only through the ContractNum setter or
        /// directly by callers.
        /// </summary>
        private string _ShowContractNum;
        public string ShowContractNum
        {
            get { return _ShowContractNum; }
            set
            {
                if (_ShowContractNum != value)
                {
                    SetProperty(ref _ShowContractNum, value);
                }
            }
        }

        private double _ContractRemainNum;

        /// <summary>
        /// Same pattern as ContractNum: the text copy follows every assignment unless FutuDirection
        /// is -1.
        /// </summary>
        public double ContractRemainNum
        {
            get { return _ContractRemainNum; }
            set
            {
                if (_ContractRemainNum != value)
                {
                    SetProperty(ref _ContractRemainNum, value);
                }

                if (FutuDirection != -1)
                {
                    ShowContractRemainNum = _ContractRemainNum.ToString();
                }
            }
        }

        private string _ShowContractRemainNum;
        public string ShowContractRemainNum
        {
            get { return _ShowContractRemainNum; }
            set
            {
                if (_ShowContractRemainNum != value)
                {
                    SetProperty(ref _ShowContractRemainNum, value);
                }
            }
        }

        private string _HedgeType;
        public string HedgeType
        {
            get { return _HedgeType; }
            set
            {
                if (_HedgeType != value)
                {
                    SetProperty(ref _HedgeType, value);
                }
            }
        }

        /// <summary>
        /// These quantities are auto-properties with no SetProperty call, so changing them raises
        /// no PropertyChanged and bound controls will not refresh on their own.
        /// </summary>
        public double FutuOrderQty { get; set; }        //期货已委托数量
        public double FutuCancelQty { get; set; }       //期货已撤单数量
        public double FutuAwaitCancelQty { get; set; }  //期货待撤数量
        public double FutuStrikeQty { get; set; }       //期货已成交数量


        /// <summary>
        /// Stock-side counterparts to the futures quantities above. They also raise no change
        /// notification.
        /// </summary>
        public double SpotCommandQty { get; set; }      //股票指令数量
        public double SpotOrderQty { get; set; }        //股票已委托数量
        public double SpotCancelQty { get; set; }       //股票已撤单数量
        public double SpotAwaitCancelQty { get; set; }  //股票待撤数量
        public double SpotStrikeQty { get; set; }       //股票已成交数量

        
        private double _CommandNum;
        public double CommandNum
        {
            get { return _CommandNum; }
            set
            {
                if (_CommandNum != value)
                {
                    SetProperty(ref _CommandNum, value);
                }
            }
        }

        private double _OrderNum;
        public double OrderNum
        {
            get { return _OrderNum; }
            set
            {
                if (_OrderNum != value)
                {
                    SetProperty(ref _OrderNum, value);
                }
            }
        }

        private double _DealVolume;
        public double DealVolume
        {
            get { return _DealVolume; }
            set
            {
                if (_DealVolume != value)
                {
                    SetProperty(ref _DealVolume, value);
                }
            }
        }

        private double cancel_qty;
        public double Cancel_qty
        {
            get { return cancel_qty; }
            set
            {
                if (cancel_qty != value)
                {
                    SetProperty(ref cancel_qty, value);
                }
            }
        }

        /// <summary>
        /// Stored as ulong and kept apart from BasketName and BasketNum, with no link between them
        /// enforced here.
        /// </summary>
        private ulong _BasketID;
        public ulong BasketID
        {
            get { return _BasketID; }
            set
            {

                if (_BasketID != value)
                {
                    SetProperty(ref _BasketID, value);
                }
            }
        }

        private string _BasketName;
        public string BasketName
        {
            get { return _BasketName; }
            set
            {
                if (_BasketName != value)
                {
                    SetProperty(ref _BasketName, value);
                }
            }
        }

        private int _SpotDirection;
        public int SpotDirection
        {
            get { return _SpotDirection; }
            set
            {
                if (_SpotDirection != value)
                {
                    SetProperty(ref _SpotDirection, value);
                }
            }
        }

        /// <summary>
        /// Kept as text and parsed with double.TryParse in the spread calculation. Null or
        /// non-numeric text parses to 0, which removes the replace-cash term from DealPanKou.
        /// </summary>
        private string _BasketNum;
        public string BasketNum
        {
            get { return _BasketNum; }
            set
            {
                if (_BasketNum != value)
                {
                    SetProperty(ref _BasketNum, value);
                }
            }
        }

        private string _BasketRemainNum;
        public string BasketRemainNum
        {
            get { return _BasketRemainNum; }
            set
            {
                if (_BasketRemainNum != value)
                {
                    SetProperty(ref _BasketRemainNum, value);
                }
            }
        }

        /// <summary>
        /// Both ratios are only stored here, and nothing in this class computes them.
        /// </summary>
        private double _FutuDealRatio;
        public double FutuDealRatio
        {
            get { return _FutuDealRatio; }
            set
            {
                if (_FutuDealRatio != value)
                {
                    SetProperty(ref _FutuDealRatio, value);
                }
            }
        }

        private double _SpotDealRatio;
        public double SpotDealRatio
        {
            get { return _SpotDealRatio; }
            set
            {
                if (_SpotDealRatio != value)
                {
                    SetProperty(ref _SpotDealRatio, value);
                }
            }
        }

        /// <summary>
        /// The spreads are recomputed only when the value actually changes. The calculation reads
        /// ReplaceCash, BasketNum, ContractCode, CommandBatchNo and SpotDealMarketValue as they are
        /// at this moment, so those should already be set.
        /// </summary>
        private double _FutuDealMarketValue;
        public double FutuDealMarketValue
        {
            get { return _FutuDealMarketValue; }
            set
            {
                if (_FutuDealMarketValue != value)
                {
                    SetProperty(ref _FutuDealMarketValue, value);

                    #region 实际价差

                    // TryParse sets the out value to 0 when parsing fails, including for null
                    // text, so a missing replace cash counts as zero rather than throwing.
                    double ReplaceCashValue = 0;
                    //解析每个篮子的置换资金
                    double.TryParse(this.ReplaceCash, out ReplaceCashValue);

                    double BasketNumValue = 0;
                    //解析每个篮子的股票数量
                    double.TryParse(this.BasketNum, out BasketNumValue);


                    // This guard avoids dividing by a zero unit. Both spreads drop to 0 when the
                    // contract is unknown or its unit is 0.
                    if (_DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode) == null || _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit == 0)
                    {
                        this.DealPanKou = 0;
                        this.ConsultPanKou = 0;
                    }
                    else
                    {
                        // DealPanKou = (futures value − stock value − replace cash × basket count)
                        // / unit. Example: 3,000,000, 2,900,000, "5000" and "2" with a unit of 300
                        // gives (3,000,000 − 2,900,000 − 10,000) / 300 = 300.
                        this.DealPanKou = this.FutuDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit - this.SpotDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit - ReplaceCashValue * BasketNumValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;

                        double open_limit_price = 0;

                        double close_limit_price = 0;

                        // The full futures command list is fetched and scanned on each
                        // recalculation, and only entries with this row's batch number contribute.
                        List<FutuCommandInfoModel> detailFuList = _TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
                        foreach (var item in detailFuList)
                        {
                            if (item.comm_batch_no == this.CommandBatchNo)
                            {
                                // Open quantity is commanded minus filled minus cancelled, valued
                                // at comm_limit_price with no fallback to an actual price.
                                // Example: price 4000, qty 5, filled 2, cancelled 1 adds 4000 × 2
                                // = 8000.
                                open_limit_price += ((item.comm_limit_price * (item.comm_qty - item.strike_qty - item.comm_cancel_qty)));
                            }
                        }
                        List<StockCommandInfoModel> detailSpList = _TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                        foreach (var item in detailSpList)
                        {
                            if (item.Batch_no == this.CommandBatchNo)
                            {
                                // Remaining stock quantity is valued at each command's
                                // Limit_price (LimitActualPrice where that is 0), using the same
                                // ordered minus executed minus cancelled rule.
                                close_limit_price += ((item.Limit_price==0?item.LimitActualPrice:item.Limit_price) * (item.Command_qty - item.Execution_qty - item.Cancel_qty));
                            }
                        }
                        // In this setter the open futures sum is added unscaled, while the open
                        // stock sum is divided by Contract_unit, as in calcPanKou.
                        this.ConsultPanKou = this.DealPanKou + open_limit_price - close_limit_price / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;
                    }
                    #endregion
                }
            }
        }

        private double _SpotDealMarketValue;
        /// <summary>
        /// This repeats the FutuDealMarketValue recalculation with identical formulas, triggered
        /// when the stock-side filled value changes.
        /// </summary>
        public double SpotDealMarketValue
        {
            get { return _SpotDealMarketValue; }
            set
            {
                if (_SpotDealMarketValue != value)
                {
                    SetProperty(ref _SpotDealMarketValue, value);

                    #region 实际价差

                    double ReplaceCashValue = 0;
                    //解析每个篮子的置换资金
                    double.TryParse(this.ReplaceCash, out ReplaceCashValue);

                    double BasketNumValue = 0;
                    //解析每个篮子的股票数量
                    double.TryParse(this.BasketNum, out BasketNumValue);

                    // A null contract lookup or a zero unit zeroes both spreads, as in the other
                    // setters.
                    if (_DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode) == null || _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit == 0)
                    {
                        this.DealPanKou = 0;
                        this.ConsultPanKou = 0;
                    }
                    else
                    {
                        this.DealPanKou = this.FutuDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit
                            - this.SpotDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit
                             - ReplaceCashValue * BasketNumValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;

                        double open_limit_price = 0;

                        double close_limit_price = 0;

                        // Here too futures commands are valued at comm_limit_price only, with no
                        // fallback when it is 0.
                        List<FutuCommandInfoModel> detailFuList = _TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
                        foreach (var item in detailFuList)
                        {
                            if (item.comm_batch_no == this.CommandBatchNo)
                            {
                                open_limit_price += ((item.comm_limit_price * (item.comm_qty - item.strike_qty - item.comm_cancel_qty)));
                            }
                        }
                        List<StockCommandInfoModel> detailSpList = _TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                        foreach (var item in detailSpList)
                        {
                            if (item.Batch_no == this.CommandBatchNo)
                            {
                                close_limit_price += ((item.Limit_price==0?item.LimitActualPrice:item.Limit_price) * (item.Command_qty - item.Execution_qty - item.Cancel_qty));
                            }
                        }
                        // Again only the open stock sum is divided by Contract_unit.
                        this.ConsultPanKou = this.DealPanKou + open_limit_price - close_limit_price / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;
                    }
                    #endregion

                }
            }
        }

        private string _OrderPanKou;
        public string OrderPanKou
        {
            get { return _OrderPanKou; }
            set
            {
                if (_OrderPanKou != value)
                {
                    SetProperty(ref _OrderPanKou, value);
                }
            }
        }

        /// <summary>
        /// Text value parsed in the spread calculation. A change to it triggers the same
        /// recomputation as the two market-value setters.
        /// </summary>
        private string _ReplaceCash;
        public string ReplaceCash
        {
            get { return _ReplaceCash; }
            set
            {
                if (_ReplaceCash != value)
                {
                    SetProperty(ref _ReplaceCash, value);

                    #region 实际价差

                    // Parsing the value just stored, so the new replace cash is what enters
                    // DealPanKou.
                    double ReplaceCashValue = 0;
                    //解析每个篮子的置换资金
                    double.TryParse(this.ReplaceCash, out ReplaceCashValue);

                    double BasketNumValue = 0;
                    //解析每个篮子的股票数量
                    double.TryParse(this.BasketNum, out BasketNumValue);

                    // Same null and zero-unit guard as the market-value setters.
                    if (_DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode) == null || _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit == 0)
                    {
                        this.DealPanKou = 0;
                        this.ConsultPanKou = 0;
                    }
                    else
                    {
                        this.DealPanKou = this.FutuDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit
                            - this.SpotDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit
                             - ReplaceCashValue * BasketNumValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;

                        double open_limit_price = 0;

                        double close_limit_price = 0;

                        List<FutuCommandInfoModel> detailFuList = _TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
                        foreach (var item in detailFuList)
                        {
                            if (item.comm_batch_no == this.CommandBatchNo)
                            {
                                open_limit_price += ((item.comm_limit_price * (item.comm_qty - item.strike_qty - item.comm_cancel_qty)));
                            }
                        }
                        List<StockCommandInfoModel> detailSpList = _TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                        foreach (var item in detailSpList)
                        {
                            if (item.Batch_no == this.CommandBatchNo)
                            {
                                close_limit_price += ((item.Limit_price==0?item.LimitActualPrice:item.Limit_price) * (item.Command_qty - item.Execution_qty - item.Cancel_qty));
                            }
                        }
                        // Worked through with the earlier numbers: DealPanKou 300 plus open
                        // futures 8000, minus an open stock value of 6000 divided by unit 300,
                        // gives 300 + 8000 − 20 = 8280.
                        this.ConsultPanKou = this.DealPanKou + open_limit_price - close_limit_price / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// The N2 display text is refreshed on every assignment, even an unchanged one, provided
        /// neither direction is -1. This lets a later reassignment fill the text after the
        /// directions are set.
        /// </summary>
        private double _DealPanKou;
        public double DealPanKou
        {
            get { return _DealPanKou; }
            set
            {
                if (_DealPanKou != value)
                {
                    SetProperty(ref _DealPanKou, value);
                }

                // The "N2" format uses the current culture's separators, so 1234.5 may show as
                // "1,234.50".
                if (FutuDirection != -1 && SpotDirection != -1)
                {
                    ShowDealPanKou = this.DealPanKou.ToString("N2");
                }
            }
        }

        /// <summary>
        /// Starts empty, so the cell stays blank until a DealPanKou assignment passes the direction
        /// check.
        /// </summary>
        private string _ShowDealPanKou = "";
        public string ShowDealPanKou
        {
            get { return _ShowDealPanKou; }
            set
            {
                if (_ShowDealPanKou != value)
                {
                    SetProperty(ref _ShowDealPanKou, value);
                }
            }
        }

        private double _ConsultPanKou;
        /// <summary>
        /// Unlike DealPanKou, the display text is refreshed only when the value changes. If the
        /// directions become valid after the value was set, ShowConsultPanKou stays "" until
        /// ConsultPanKou takes a different value.
        /// </summary>
        public double ConsultPanKou
        {
            get { return _ConsultPanKou; }
            set
            {
                if (_ConsultPanKou != value)
                {
                    SetProperty(ref _ConsultPanKou, value);

                    if (this.FutuDirection != -1 && this.SpotDirection != -1)
                    {
                        this.ShowConsultPanKou = ConsultPanKou.ToString("N2");
                    }
                }
            }
        }

        /// <summary>
        /// Starts empty for the same reason as ShowDealPanKou.
        /// </summary>
        private string _ShowConsultPanKou = "";
        public string ShowConsultPanKou
        {
            get { return _ShowConsultPanKou; }
            set
            {
                if (_ShowConsultPanKou != value)
                {
                    SetProperty(ref _ShowConsultPanKou, value);
                }
            }
        }

        /// <summary>
        /// These basis and deviation figures are stored as preformatted text only, and no
        /// calculation in this class reads or writes them.
        /// </summary>
        private string _NominalBaseDiff;
        public string NominalBaseDiff
        {
            get { return _NominalBaseDiff; }
            set
            {
                if (_NominalBaseDiff != value)
                {
                    SetProperty(ref _NominalBaseDiff, value);
                }
            }
        }

        private string _BasketsBaseDiff;
        public string BasketsBaseDiff
        {
            get { return _BasketsBaseDiff; }
            set
            {
                if (_BasketsBaseDiff != value)
                {
                    SetProperty(ref _BasketsBaseDiff, value);
                }
            }
        }

        private string _TrackingDeviation;
        public string TrackingDeviation
        {
            get { return _TrackingDeviation; }
            set
            {
                if (_TrackingDeviation != value)
                {
                    SetProperty(ref _TrackingDeviation, value);
                }
            }
        }

        /// <summary>
        /// Each group, product and account is held as a numeric id plus a separate name string, and
        /// the class does not keep the two consistent.
        /// </summary>
        private int _FutuExchangeGroup;
        public int FutuExchangeGroup
        {
            get { return _FutuExchangeGroup; }
            set
            {
                if (_FutuExchangeGroup != value)
                {
                    SetProperty(ref _FutuExchangeGroup, value);
                }
            }
        }

        private string _FutuExchangeGroupName;
        public string FutuExchangeGroupName
        {
            get { return _FutuExchangeGroupName; }
            set
            {
                if (_FutuExchangeGroupName != value)
                {
                    SetProperty(ref _FutuExchangeGroupName, value);
                }
            }
        }

        private int _SpotExchangeGroup;
        public int SpotExchangeGroup
        {
            get { return _SpotExchangeGroup; }
            set
            {
                if (_SpotExchangeGroup != value)
                {
                    SetProperty(ref _SpotExchangeGroup, value);
                }
            }
        }

        private string _SpotExchangeGroupName;
        public string SpotExchangeGroupName
        {
            get { return _SpotExchangeGroupName; }
            set
            {
                if (_SpotExchangeGroupName != value)
                {
                    SetProperty(ref _SpotExchangeGroupName, value);
                }
            }
        }

        private int _FutuProduct;
        public int FutuProduct
        {
            get { return _FutuProduct; }
            set
            {
                if (_FutuProduct != value)
                {
                    SetProperty(ref _FutuProduct, value);
                }
            }
        }

        private string _FutuProductName;
        public string FutuProductName
        {
            get { return _FutuProductName; }
            set
            {
                if (_FutuProductName != value)
                {
                    SetProperty(ref _FutuProductName, value);
                }
            }
        }

        private int _SpotProduct;
        public int SpotProduct
        {
            get { return _SpotProduct; }
            set
            {
                if (_SpotProduct != value)
                {
                    SetProperty(ref _SpotProduct, value);
                }
            }
        }

        private string _SpotProductName;
        public string SpotProductName
        {
            get { return _SpotProductName; }
            set
            {
                if (_SpotProductName != value)
                {
                    SetProperty(ref _SpotProductName, value);
                }
            }
        }

        private int _FutuAccount;
        public int FutuAccount
        {
            get { return _FutuAccount; }
            set
            {
                if (_FutuAccount != value)
                {
                    SetProperty(ref _FutuAccount, value);
                }
            }
        }

        private string _FutuAccountName;
        public string FutuAccountName
        {
            get { return _FutuAccountName; }
            set
            {
                if (_FutuAccountName != value)
                {
                    SetProperty(ref _FutuAccountName, value);
                }
            }
        }

        private int _SpotAccount;
        public int SpotAccount
        {
            get { return _SpotAccount; }
            set
            {
                if (_SpotAccount != value)
                {
                    SetProperty(ref _SpotAccount, value);
                }
            }
        }

        private string _SpotAccountName;
        public string SpotAccountName
        {
            get { return _SpotAccountName; }
            set
            {
                if (_SpotAccountName != value)
                {
                    SetProperty(ref _SpotAccountName, value);
                }
            }
        }

        /// <summary>
        /// This setter skips the outer equality check and relies on SetProperty's own comparison,
        /// so the notification behaviour matches the other setters.
        /// </summary>
        private int _Command_operator;
        public int Command_operator
        {
            get { return _Command_operator; }
            set
            {
                SetProperty(ref _Command_operator, value);
            }
        }

        private string _Command_operator_name;
        public string Command_operator_name
        {
            get { return _Command_operator_name; }
            set
            {
                SetProperty(ref _Command_operator_name, value);
            }
        }

        private int _Command_executor;
        public int Command_executor
        {
            get { return _Command_executor; }
            set
            {
                SetProperty(ref _Command_executor, value);
            }
        }

        private string _command_executor_name;
        public string Command_executor_name
        {
            get { return _command_executor_name; }
            set
            {
                SetProperty(ref _command_executor_name, value);
            }
        }

        /// <summary>
        /// End date and time are plain ints, and the class neither validates nor interprets them.
        /// </summary>
        private int _Command_end_date;
        public int Command_end_date
        {
            get { return _Command_end_date; }
            set
            {
                if (_Command_end_date != value)
                {
                    SetProperty(ref _Command_end_date, value);
                }
            }
        }

        private int _Command_end_time;
        public int Command_end_time
        {
            get { return _Command_end_time; }
            set
            {
                if (_Command_end_time != value)
                {
                    SetProperty(ref _Command_end_time, value);
                }
            }
        }

        private int _Command_date;
        public int Command_date
        {
            get { return _Command_date; }
            set
            {
                if (_Command_date != value)
                {
                    SetProperty(ref _Command_date, value);
                }
            }
        }

        private int _Command_time;
        public int Command_time
        {
            get { return _Command_time; }
            set
            {
                if (_Command_time != value)
                {
                    SetProperty(ref _Command_time, value);
                }
            }
        }

        /// <summary>
        /// Kept as text for display, and not used by the spread calculation, which reads prices
        /// from the data center commands.
        /// </summary>
        private string _FutuLimitPrice;
        public string FutuLimitPrice
        {
            get { return _FutuLimitPrice; }
            set
            {
                if (_FutuLimitPrice != value)
                {
                    SetProperty(ref _FutuLimitPrice, value);
                }
            }
        }

        /// <summary>
        /// This runs the spread computation without any change check, so callers can refresh after
        /// altering inputs that do not trigger it themselves. Those inputs are ContractCode,
        /// CommandBatchNo, BasketNum, the directions, or the commands held in the data centers.
        /// </summary>
        public void calcPanKou()
        {
            double ReplaceCashValue = 0;
            //解析每个篮子的置换资金
            double.TryParse(this.ReplaceCash, out ReplaceCashValue);

            double BasketNumValue = 0;
            //解析每个篮子的股票数量
            double.TryParse(this.BasketNum, out BasketNumValue);

            // Same guard as in the setters: an unknown contract or a zero unit zeroes both
            // spreads.
            if (_DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode) == null || _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit == 0)
            {
                this.DealPanKou = 0;
                this.ConsultPanKou = 0;
            }
            else
            {
                this.DealPanKou = this.FutuDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit
                    - this.SpotDealMarketValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit
                     - ReplaceCashValue * BasketNumValue / _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;

                double open_limit_price = 0;

                double close_limit_price = 0;

                List<FutuCommandInfoModel> detailFuList = _TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
                foreach (var item in detailFuList)
                {
                    if (item.comm_batch_no == this.CommandBatchNo)
                    {
                        // Here a futures command with comm_limit_price 0 is valued at
                        // limit_actual_price, which the setters do not do. For such commands the
                        // two paths can therefore give different ConsultPanKou values.
                        open_limit_price += ((item.comm_limit_price==0?item.limit_actual_price:item.comm_limit_price) * (item.comm_qty - item.strike_qty - item.comm_cancel_qty));
                    }
                }
                List<StockCommandInfoModel> detailSpList = _TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                foreach (var item in detailSpList)
                {
                    if (item.Batch_no == this.CommandBatchNo)
                    {
                        // Stock commands use the same price fallback as in the setters, so only
                        // the futures side differs between the two paths.
                        close_limit_price += ((item.Limit_price==0?item.LimitActualPrice:item.Limit_price) * (item.Command_qty - item.Execution_qty - item.Cancel_qty));
                    }
                }
                // Assigning DealPanKou first matters, because ConsultPanKou is built on the value
                // just stored.
                this.ConsultPanKou = this.DealPanKou + open_limit_price
                    - close_limit_price /
                    _DataToNoMap.Instance.GetContractCodeInfo(11, this.ContractCode).Contract_unit;
            }
        }
    }
}

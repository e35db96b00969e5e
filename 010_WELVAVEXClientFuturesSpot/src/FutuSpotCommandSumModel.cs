/*
 * Holds one futures-spot command batch as a Prism BindableBase row. Raw numbers sit in double and
 * int properties, and parallel Show strings hold the text a view binds to. The FutuDirection,
 * SpotDirection, ContractNum, DealPanKou and ConsultPanKou setters copy raw values into those
 * strings, but only while the relevant direction is not -1. So each string is a snapshot of its
 * source at the moment of that setter call. calcPanKou derives DealPanKou and ConsultPanKou from
 * the deal market values, ReplaceCash, BasketNum, a contract unit from DataToNoMap, and the open
 * futures and stock commands that share CommandBatchNo.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;
namespace WELVAVEX.Client.FuturesSpot
{

    /// <summary>
    /// BindableBase.SetProperty stores the value and raises PropertyChanged only when the new value
    /// differs from the stored one. The outer != checks in most setters therefore only skip a call
    /// that would leave everything unchanged. For strings, != is an ordinal, case-sensitive
    /// comparison.
    /// </summary>
    public class FutuSpotCommandSumModel : BindableBase
    {
        #region Field

        private int _CommandBatchNo;
        private string _CommandState;
        private string _ContractCode;
        private int _OpenClose;
        private int _FutuDirection;
        private double _ContractNum;
        /// <summary>
        /// Unlike the other Show fields, which start as empty strings, this one has no initializer.
        /// It stays null until ContractNum changes while FutuDirection is not -1.
        /// </summary>
        private string _ShowContractNum;
        private double _CommandNum;
        private double _OrderNum;
        private double _DealVolume;
        private double cancel_qty;
        private string _BasketName;
        private int _SpotDirection;
        private double _BasketNum;
        private string _ShowBasketName = "";
        private string _ShowBasketNum = "";
        private double _FutuDealRatio;
        private double _SpotDealRatio;
        private double _FutuDealMarketValue;
        private double _SpotDealMarketValue;
        private int _HedgeType;
        private double _OrderPanKou;
        private string _ShowOrderPanKou = "";
        private double _ReplaceCash;
        private string _ShowReplaceCash = "";
        private double _DealPanKou;
        private string _ShowDealPanKou = "";
        private double _ConsultPanKou;
        private string _ShowConsultPanKou = "";
        private double _NominalBaseDiff;
        private string _ShowNominalBaseDiff = "";
        private double _BasketsBaseDiff;
        private string _ShowBasketsBaseDiff = "";
        private double _TrackingDeviation;
        private string _ShowTrackingDeviation = "";
        private int _FutuExchangeGroup;
        private string _FutuExchangeGroupName;
        private int _SpotExchangeGroup;
        private string _SpotExchangeGroupName;
        private int _FutuProduct;
        private string _FutuProductName;
        private int _SpotProduct;
        private string _SpotProductName;
        private int _FutuAccount;
        private string _FutuAccountName;
        private int _SpotAccount;
        private string _SpotAccountName;
        private int _Command_operator = 0;
        private String _Command_operator_name;
        private int _Command_executor = 0;
        private String _command_executor_name;
        private int _Command_end_date;
        private int _Command_end_time;
        private int _Command_date;
        private int _Command_time;
        #endregion
        #region Property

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
        /// When the value changes, the setter stores it and, unless it is -1, rewrites
        /// ShowNominalBaseDiff. The five combined strings are rewritten only if SpotDirection is
        /// also not -1. Because the refresh runs only on a change, assigning the default 0 to a
        /// fresh instance formats nothing and the Show strings stay empty.
        /// </summary>
        public int FutuDirection
        {
            get { return _FutuDirection; }
            set
            {
                if (_FutuDirection != value)
                {
                    SetProperty(ref _FutuDirection, value);
                    // The text is a snapshot. The NominalBaseDiff, BasketsBaseDiff, OrderPanKou
                    // and TrackingDeviation setters never refresh their strings, so those values
                    // must be assigned before this direction changes. "N2" uses the current
                    // culture, so 1234.5 becomes "1,234.50" under en-US.
                    if (FutuDirection != -1)
                    {
                        ShowNominalBaseDiff = NominalBaseDiff.ToString("N2");
                        // SpotDirection's setter runs the same five assignments. Whichever
                        // direction changes last, with both not -1, produces the combined text.
                        if (SpotDirection != -1)
                        {
                            ShowBasketsBaseDiff = BasketsBaseDiff.ToString("N2");
                            ShowOrderPanKou = OrderPanKou.ToString("N2");
                            ShowTrackingDeviation = TrackingDeviation.ToString("N2");
                            ShowDealPanKou = DealPanKou.ToString("N2");
                            ShowConsultPanKou = ConsultPanKou.ToString("N2");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The refresh depends on FutuDirection at the moment of this call, and FutuDirection's
        /// setter never touches ShowContractNum. If ContractNum is set while FutuDirection is -1,
        /// its text is not written until ContractNum changes again.
        /// </summary>
        public double ContractNum
        {
            get { return _ContractNum; }
            set
            {
                if (_ContractNum != value)
                {
                    SetProperty(ref _ContractNum, value);
                    if (FutuDirection != -1)
                    {
                        // ToString() with no format keeps every digit: 3 gives "3" and 2.5 gives
                        // "2.5", unlike the "N2" strings elsewhere.
                        ShowContractNum = ContractNum.ToString();
                    }
                }
            }
        }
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
        /// <summary>
        /// These futures quantities are plain auto-properties that raise no PropertyChanged, so a
        /// binding sees only the value present when it reads them. Nothing in this class reads
        /// them.
        /// </summary>
        public double FutuOrderQty { get; set; }
        public double FutuCancelQty { get; set; }
        public double FutuAwaitCancelQty { get; set; }
        public double FutuStrikeQty { get; set; }

        /// <summary>
        /// The spot quantities are likewise plain auto-properties without change notification,
        /// independent of CommandNum, OrderNum, DealVolume and Cancel_qty.
        /// </summary>
        public double SpotCommandQty { get; set; }
        public double SpotOrderQty { get; set; }
        public double SpotCancelQty { get; set; }
        public double SpotAwaitCancelQty { get; set; }
        public double SpotStrikeQty { get; set; }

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

        public string ShowBasketName
        {
            get { return _ShowBasketName; }
            set
            {
                if (_ShowBasketName != value)
                {
                    SetProperty(ref _ShowBasketName, value);
                }
            }
        }
        /// <summary>
        /// This mirrors FutuDirection for the spot side. When the value changes to anything but -1,
        /// it writes ShowBasketNum, ShowBasketName and ShowReplaceCash, plus the combined strings
        /// if FutuDirection is not -1. It never writes ShowNominalBaseDiff, which only
        /// FutuDirection's setter formats.
        /// </summary>
        public int SpotDirection
        {
            get { return _SpotDirection; }
            set
            {
                if (_SpotDirection != value)
                {
                    SetProperty(ref _SpotDirection, value);
                    if (SpotDirection != -1)
                    {
                        ShowBasketNum = BasketNum.ToString();
                        // The name is copied as it stands, so a null BasketName makes
                        // ShowBasketName null rather than empty.
                        ShowBasketName = BasketName;
                        ShowReplaceCash = ReplaceCash.ToString("N2");
                        if (FutuDirection != -1)
                        {
                            ShowBasketsBaseDiff = BasketsBaseDiff.ToString("N2");
                            ShowOrderPanKou = OrderPanKou.ToString("N2");
                            ShowTrackingDeviation = TrackingDeviation.ToString("N2");
                            ShowDealPanKou = DealPanKou.ToString("N2");
                            ShowConsultPanKou = ConsultPanKou.ToString("N2");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Its setter does not refresh ShowBasketNum, so a later change stays invisible in the text
        /// until SpotDirection changes. calcPanKou multiplies it by ReplaceCash.
        /// </summary>
        public double BasketNum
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
        public string ShowBasketNum
        {
            get { return _ShowBasketNum; }
            set
            {
                if (_ShowBasketNum != value)
                {
                    SetProperty(ref _ShowBasketNum, value);
                }
            }
        }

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
        /// Changing either deal market value does not recompute anything; DealPanKou and
        /// ConsultPanKou move only when calcPanKou runs again.
        /// </summary>
        public double FutuDealMarketValue
        {
            get { return _FutuDealMarketValue; }
            set
            {
                if (_FutuDealMarketValue != value)
                {
                    SetProperty(ref _FutuDealMarketValue, value);
                }
            }
        }
        public double SpotDealMarketValue
        {
            get { return _SpotDealMarketValue; }
            set
            {
                if (_SpotDealMarketValue != value)
                {
                    SetProperty(ref _SpotDealMarketValue, value);
                }
            }
        }

        public int HedgeType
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
        /// 下单盘口
        /// </summary>
        public double OrderPanKou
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
        public string ShowOrderPanKou
        {
            get { return _ShowOrderPanKou; }
            set
            {
                if (_ShowOrderPanKou != value)
                {
                    SetProperty(ref _ShowOrderPanKou, value);
                }
            }
        }
        /// <summary>
        /// calcPanKou multiplies this by BasketNum. Its setter does not refresh ShowReplaceCash,
        /// which only SpotDirection's setter writes.
        /// </summary>
        public double ReplaceCash
        {
            get { return _ReplaceCash; }
            set
            {
                if (_ReplaceCash != value)
                {
                    SetProperty(ref _ReplaceCash, value);
                }
            }
        }
        public string ShowReplaceCash
        {
            get { return _ShowReplaceCash; }
            set
            {
                if (_ShowReplaceCash != value)
                {
                    SetProperty(ref _ShowReplaceCash, value);
                }
            }
        }
        /// <summary>
        /// 成交盘口
        /// </summary>
        public double DealPanKou
        {
            get { return _DealPanKou; }
            set
            {
                if (_DealPanKou != value)
                {
                    SetProperty(ref _DealPanKou, value);
                    // The check uses both directions' current values. If either is -1,
                    // ShowDealPanKou keeps its older text until a direction setter rewrites it.
                    if (FutuDirection != -1 && SpotDirection != -1)
                    {
                        ShowDealPanKou = DealPanKou.ToString("N2");
                    }
                }
            }
        }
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
        /// <summary>
        /// 商定盘口
        /// </summary>
        public double ConsultPanKou
        {
            get { return _ConsultPanKou; }
            set
            {
                if (_ConsultPanKou != value)
                {
                    SetProperty(ref _ConsultPanKou, value);
                    // This has the same gate as DealPanKou. Because calcPanKou assigns both
                    // through their setters, their text follows each recalculation once both
                    // directions are valid.
                    if (FutuDirection != -1 && SpotDirection != -1)
                    {
                        ShowConsultPanKou = ConsultPanKou.ToString("N2");
                    }
                }
            }
        }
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
        /// Only FutuDirection's setter formats this into ShowNominalBaseDiff, and only when that
        /// direction is not -1.
        /// </summary>
        public double NominalBaseDiff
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
        public string ShowNominalBaseDiff
        {
            get { return _ShowNominalBaseDiff; }
            set
            {
                if (_ShowNominalBaseDiff != value)
                {
                    SetProperty(ref _ShowNominalBaseDiff, value);
                }
            }
        }
        public double BasketsBaseDiff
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
        public string ShowBasketsBaseDiff
        {
            get { return _ShowBasketsBaseDiff; }
            set
            {
                if (_ShowBasketsBaseDiff != value)
                {
                    SetProperty(ref _ShowBasketsBaseDiff, value);
                }
            }
        }
        public double TrackingDeviation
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
        public string ShowTrackingDeviation
        {
            get { return _ShowTrackingDeviation; }
            set
            {
                if (_ShowTrackingDeviation != value)
                {
                    SetProperty(ref _ShowTrackingDeviation, value);
                }
            }
        }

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
        /// These four setters skip the outer != check. SetProperty's own equality test still
        /// suppresses PropertyChanged when the value is unchanged, so they behave like the guarded
        /// setters.
        /// </summary>
        public int Command_operator
        {
            get { return _Command_operator; }
            set { SetProperty(ref _Command_operator, value); }
        }
        public String Command_operator_name
        {
            get { return _Command_operator_name; }
            set { SetProperty(ref _Command_operator_name, value); }
        }
        public int Command_executor
        {
            get { return _Command_executor; }
            set { SetProperty(ref _Command_executor, value); }
        }
        public String Command_executor_name
        {
            get { return _command_executor_name; }
            set { SetProperty(ref _command_executor_name, value); }
        }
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
        #endregion
        #region Method
        /// <summary>
        /// This recomputes DealPanKou, then ConsultPanKou, which builds on it. Both are assigned
        /// through their setters, so their Show strings update when both directions are not -1.
        /// Call it after ContractCode, CommandBatchNo, the deal market values, ReplaceCash and
        /// BasketNum are set, and again whenever any of them change.
        /// </summary>
        public void calcPanKou()
        {
            // The literal 11 is passed as is together with ContractCode. Contract_unit from the
            // result is the divisor for every later term.
            var info = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode);
            // A missing contract or a zero unit sets both results to 0 and stops. This prevents
            // double division by zero, which would produce Infinity or NaN rather than throw.
            if (info == null || info.Contract_unit == 0)
            {
                DealPanKou = 0;
                ConsultPanKou = 0;
                return;
            }
            // The formula is (futures value − spot value − ReplaceCash × BasketNum) / unit. With
            // futures 1,200,000, spot 1,150,000, ReplaceCash 1,000, BasketNum 10 and unit 300:
            // 4,000 − 3,833.33 − 33.33 = 133.33.
            DealPanKou = FutuDealMarketValue / info.Contract_unit - SpotDealMarketValue / info.Contract_unit - ReplaceCash * BasketNum / info.Contract_unit;
            #region 商定盘口
            // The futures sum is price times remaining quantity over matching futures commands. It
            // is not divided by the contract unit.
            double DealPanKousum = 0;
            var FutuCommandInfos = WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
            foreach (WELVAVEX.Client.DataCenter.FutuCommandInfoModel item in FutuCommandInfos)
            {
                // Only commands whose batch number equals this row's CommandBatchNo count. With no
                // match or an empty collection the sum stays 0.
                if (item.comm_batch_no == this.CommandBatchNo)
                {
                    // A zero comm_limit_price falls back to limit_actual_price. For example, limit
                    // 0, actual 4,000, comm_qty 5, strike_qty 3 and comm_cancel_qty 1 add 4,000 ×
                    // 1 = 4,000.
                    DealPanKousum += (item.comm_limit_price == 0 ? item.limit_actual_price : item.comm_limit_price) * (item.comm_qty - item.strike_qty - item.comm_cancel_qty);
                }
            }
            double DealPanKousum2 = 0;
            // Stock commands are filtered by Batch_no the same way, and their sum is later divided
            // by the contract unit.
            var StockCommandInfos = WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
            foreach (WELVAVEX.Client.DataCenter.StockCommandInfoModel item in StockCommandInfos)
            {
                if (item.Batch_no == this.CommandBatchNo)
                {
                    // Remaining stock quantity is Command_qty minus Execution_qty minus
                    // Cancel_qty. A zero Limit_price falls back to LimitActualPrice.
                    DealPanKousum2 += (item.Limit_price == 0 ? item.LimitActualPrice : item.Limit_price) * (item.Command_qty - item.Execution_qty - item.Cancel_qty);
                }
            }
            // By operator precedence only the stock sum is divided by the unit; the futures sum is
            // added whole. With DealPanKou 133.33, futures sum 4,000, stock sum 5,000 and unit
            // 300, the result is 133.33 + 4,000 − 16.67 = 4,116.67. With no matching commands,
            // ConsultPanKou equals DealPanKou.
            ConsultPanKou = DealPanKou + DealPanKousum - DealPanKousum2 / info.Contract_unit;
            #endregion
        }
        #endregion
    }
}

/*
 * Bindable summary of one order batch across a Futu side and a Spot side: contract, quantities,
 * deal ratios, market values, basket data, per-side product, account and exchange-group ids and
 * names, and several PanKou and base-difference figures. Each figure shown in the grid has a
 * string Show* twin, mostly formatted with "N2" (two decimals with group separators). A Show* twin
 * is filled only while the relevant direction is not -1, so a side marked -1 keeps its display
 * strings as they were. The direction setters copy the current numbers into the Show* strings, so
 * numbers set before a direction change appear at once. calcPanKou derives DealPanKou and
 * ConsultPanKou from the market values, basket cash, the contract unit and the live unfilled
 * orders of this batch.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotOrderSumModel : BindableBase
    {
        private int _OrderBatchNo;
        /// <summary>
        /// Matched against each order's Batch_no in calcPanKou, so it must be set before that
        /// method runs.
        /// </summary>
        public int OrderBatchNo
        {
            get { return _OrderBatchNo; }
            set
            {
                if (_OrderBatchNo != value)
                {
                    SetProperty(ref _OrderBatchNo, value);
                }
            }
        }

        private string _ContractCode;
        /// <summary>
        /// Key for the contract-unit lookup in calcPanKou; a code the map does not know makes both
        /// PanKou values 0.
        /// </summary>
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

        private int _FutuDirection;
        public int FutuDirection
        {
            get { return _FutuDirection; }
            set
            {
                // Work happens only on a real change, and the field starts at 0, so assigning 0 on
                // a new instance refreshes nothing.
                if (_FutuDirection != value)
                {
                    SetProperty(ref _FutuDirection, value);
                    // A value of -1 suppresses every Futu-dependent display string; they are not
                    // cleared, so they keep whatever they held before.
                    if (FutuDirection != -1)
                    {
                        // Copies the numbers as they are now; NominalBaseDiff has no refresh in
                        // its own setter, so it must be set before the direction change for its
                        // text to match.
                        ShowNominalBaseDiff = NominalBaseDiff.ToString("N2");
                        ShowFutuQty = FutuQty.ToString();
                        // Figures that need both sides are formatted only once both directions
                        // differ from -1; the Spot setter repeats this block, so whichever
                        // direction is set last fills them.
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
        private double _ContractNum;
        public double ContractNum
        {
            get { return _ContractNum; }
            set
            {
                if (_ContractNum != value)
                {
                    SetProperty(ref _ContractNum, value);
                }
            }
        }

        private string _OrderState;
        public string OrderState
        {
            get { return _OrderState; }
            set
            {
                if (_OrderState != value)
                {
                    SetProperty(ref _OrderState, value);
                }
            }
        }


        /// <summary>
        /// Plain auto-properties with no notification; nothing in this class reads them.
        /// </summary>
        public double FutuWasteQty { get; set; }
        public double FutuCancelQty { get; set; }
        public double FutuStrikeQty { get; set; }

        private double _FutuQty;
        public double FutuQty
        {
            get { return _FutuQty; }
            set
            {
                if (_FutuQty != value)
                {
                    SetProperty(ref _FutuQty, value);
                    // Unlike most numbers here, this setter refreshes its own display text, as
                    // long as the Futu side is not marked -1; e.g. 5 becomes "5" with no fixed
                    // decimals.
                    if (FutuDirection != -1)
                    {
                        ShowFutuQty = FutuQty.ToString();
                    }
                }
            }
        }
        private string _ShowFutuQty;
        /// <summary>
        /// Has no initializer, so it stays null until a refresh writes it, whereas the other Show*
        /// strings start as "".
        /// </summary>
        public string ShowFutuQty
        {
            get { return _ShowFutuQty; }
            set
            {
                if (_ShowFutuQty != value)
                {
                    SetProperty(ref _ShowFutuQty, value);
                }
            }
        }

        /// <summary>
        /// Spot-side counterparts, also plain auto-properties with no notification.
        /// </summary>
        public double SpotOrderQty { get; set; }
        public double SpotWasteQty { get; set; }
        public double SpotCancelQty { get; set; }
        public double SpotStrikeQty { get; set; }

        private double _SpotQty;
        public double SpotQty
        {
            get { return _SpotQty; }
            set
            {
                if (_SpotQty != value)
                {
                    SetProperty(ref _SpotQty, value);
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
        private string _ShowBasketName = "";
        /// <summary>
        /// Copied from BasketName only by the SpotDirection setter; changing BasketName alone
        /// leaves it unchanged.
        /// </summary>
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
        private int _SpotDirection;
        public int SpotDirection
        {
            get { return _SpotDirection; }
            set
            {
                // As with FutuDirection, refreshes happen only on an actual change from the
                // current value, which starts at 0.
                if (_SpotDirection != value)
                {
                    SetProperty(ref _SpotDirection, value);
                    // With -1 the basket strings keep their previous contents, "" on a new
                    // instance.
                    if (SpotDirection != -1)
                    {
                        // BasketNum and ReplaceCash do not refresh their own text, so their values
                        // must be in place before SpotDirection changes; e.g. ReplaceCash 1234.5
                        // shows as "1,234.50" in a culture using comma group separators.
                        ShowBasketNum = BasketNum.ToString();
                        ShowBasketName = BasketName;
                        ShowReplaceCash = ReplaceCash.ToString("N2");
                        // The same block as in the FutuDirection setter, so the combined figures
                        // appear as soon as both directions are something other than -1.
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
        /// Used in calcPanKou as a multiplier of ReplaceCash.
        /// </summary>
        private double _BasketNum;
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
        private string _ShowBasketNum = "";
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
        private double _FutuDealMarketValue;
        /// <summary>
        /// Together with SpotDealMarketValue, the main input to DealPanKou in calcPanKou; setting
        /// either does not recompute it.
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
        private double _SpotDealMarketValue;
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

        private int _HedgeType;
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
        private double _OrderPanKou;
        /// <summary>
        /// Has no display refresh of its own; ShowOrderPanKou changes only when a direction setter
        /// runs.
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
        private string _ShowOrderPanKou = "";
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
        private double _ReplaceCash;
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
        private string _ShowReplaceCash = "";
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
        private double _DealPanKou;
        public double DealPanKou
        {
            get { return _DealPanKou; }
            set
            {
                if (_DealPanKou != value)
                {
                    SetProperty(ref _DealPanKou, value);
                    // Refreshes its text only while both sides are active, so the result of
                    // calcPanKou reaches the display directly.
                    if (FutuDirection != -1 && SpotDirection != -1)
                    {
                        ShowDealPanKou = DealPanKou.ToString("N2");
                    }
                }
            }
        }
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
        public double ConsultPanKou
        {
            get { return _ConsultPanKou; }
            set
            {
                if (_ConsultPanKou != value)
                {
                    SetProperty(ref _ConsultPanKou, value);
                    // Same gating as DealPanKou; with either direction at -1 the new value is
                    // stored but ShowConsultPanKou keeps its old text.
                    if (FutuDirection != -1 && SpotDirection != -1)
                    {
                        ShowConsultPanKou = ConsultPanKou.ToString("N2");
                    }
                }
            }
        }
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

        private double _NominalBaseDiff;
        /// <summary>
        /// Like BasketsBaseDiff and TrackingDeviation, the setter only stores the value; its text
        /// is written by the direction setters.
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
        private string _ShowNominalBaseDiff = "";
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
        private double _BasketsBaseDiff;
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
        private string _ShowBasketsBaseDiff = "";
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
        private double _TrackingDeviation;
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
        private string _ShowTrackingDeviation = "";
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
        /// Must run after ContractCode, OrderBatchNo, the market values, ReplaceCash and BasketNum
        /// are set; the results go through the property setters, so their display text refreshes
        /// when both directions are active.
        /// </summary>
        public void calcPanKou()
        {
            // The contract is looked up with the fixed first argument 11 and ContractCode; an
            // unknown contract or a zero unit sets both values to 0 and stops before any division
            // by that unit.
            if (DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode) == null ||
                DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit == 0)
            {
                DealPanKou = 0;
                ConsultPanKou = 0;
                return;
            }
            // Each term is divided by the unit, e.g. Futu 1,200,000, Spot 1,150,000, ReplaceCash
            // 100, BasketNum 2 and unit 300 give (1,200,000 − 1,150,000 − 200) / 300 = 166.
            DealPanKou =
                FutuDealMarketValue / DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit -
                SpotDealMarketValue / DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit -
                ReplaceCash * BasketNum / DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit;
            double FutuEstimate = 0;
            double SpotEstimate = 0;
            // Scans every order the Futu trading data center returns and keeps only those in this
            // batch.
            foreach (var orderInfo in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel())
            {
                if (orderInfo.Batch_no == this.OrderBatchNo)
                {
                    // Orders whose status is the string "8" are left out of the estimate.
                    if (orderInfo.OrderStatus == "8")
                        continue;
                    // Limit price times the unfilled remainder: ordered volume minus traded minus
                    // cancelled; e.g. limit 4000 with 10 ordered, 7 traded and 1 cancelled adds
                    // 4000 × 2 = 8000.
                    FutuEstimate += orderInfo.LimitPrice * (orderInfo.VolumeTotalOriginal - orderInfo.VolumeTraded - orderInfo.CancelAmount);
                }
            }
            // Same pass over the Stock trading data center's orders, feeding the Spot estimate.
            foreach (var orderInfo in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel())
            {
                if (orderInfo.Batch_no == this.OrderBatchNo)
                {
                    if (orderInfo.OrderStatus == "8")
                        continue;
                    SpotEstimate += orderInfo.LimitPrice * (orderInfo.VolumeTotalOriginal - orderInfo.VolumeTraded - orderInfo.CancelAmount);
                }
            }
            // Division binds tighter than addition, so only SpotEstimate is divided by the unit,
            // while FutuEstimate is added as is; e.g. 166 + 8000 − 60,000 / 300 = 7966.
            ConsultPanKou = DealPanKou + FutuEstimate
                - SpotEstimate / DataToNoMap.Instance.GetContractCodeInfo(11, ContractCode).Contract_unit;
        }
    }
}

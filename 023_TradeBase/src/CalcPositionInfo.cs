/*
 * Holds the per-position working values used in trade calculations on top of StockPositionInfo:
 * computed quantity and amount, order and float prices, several target and starting ratios, a
 * selection flag, and the price step that drives display precision. Each constructor copies the
 * source through the base class and resets CalcAmt, CalcQty and LimtPrice to 0. When the source
 * carries code info, it also takes the minimum lot sizes and price step from it. The ratio and
 * selection setters raise PropertyChanged and then call handlers registered through SetHandler.
 * SetHoldRatio and SetBeginHoldRatio change a ratio without calling any handler.
 */
using System;
using WELVAVEX.Client.DataCenter;
using TradeBase.BaseInfo;
using WELVAVEX.Client.DataCenter.Data;

namespace TradeBase
{
    /// <summary>
    /// 计算后的持仓信息
    /// </summary>
    public class CalcPositionInfo : StockPositionInfo       
    {      
        private double? _qtyParam;
        /// <summary>
        /// Nullable: null and 0 are distinct values here, so readers must check HasValue before
        /// using it.
        /// </summary>
        public double? QtyParam
        {
            get { return _qtyParam; }
            set
            {
                SetProperty(ref this._qtyParam, value);
            }
        }

        private string _qtyParamStr;
        public string QtyParamStr
        {
            get { return _qtyParamStr; }
            set
            {
                SetProperty(ref this._qtyParamStr, value);
            }
        }

        /// <summary>
        /// Leaves every field at its default, including step_price, so Precision reports 0 until a
        /// step is assigned.
        /// </summary>
        public CalcPositionInfo()
        { }

        /// <summary>
        /// This source supplies the lot sizes directly, but step_price is not set here, so it stays
        /// 0 and Precision reports 0 decimals.
        /// </summary>
        public CalcPositionInfo(StockPositionInfoModel positionInfo):base(positionInfo)
        {
            CalcAmt = 0;
            CalcQty = 0;
            LimtPrice = 0;
            Min_Qty = positionInfo.Min_Qty;
            KCBMin_Qty = positionInfo.KCBMin_Qty;
        }

        public CalcPositionInfo(StockPosiData positionInfo)
            : base(positionInfo)
        {
            CalcAmt = 0;
            CalcQty = 0;
            LimtPrice = 0;
            // Without Code or CodeInfo, step_price stays 0 and Min_Qty and KCBMin_Qty keep
            // whatever the base constructor set.
            if (positionInfo.Code != null && positionInfo.Code.CodeInfo != null)
            {
                Min_Qty = Convert.ToInt32(positionInfo.Code.CodeInfo.MinUnit);
                KCBMin_Qty = Convert.ToInt32(positionInfo.Code.CodeInfo.MinQty);
                step_price = positionInfo.Code.CodeInfo.StepPrice;
            }
        }

        public CalcPositionInfo(ProductPosiData positionInfo)
            : base(positionInfo)
        {
            CalcAmt = 0;
            CalcQty = 0;
            LimtPrice = 0;
            // Same guard and copy as the StockPosiData constructor.
            if (positionInfo.Code != null && positionInfo.Code.CodeInfo != null)
            {
                Min_Qty = Convert.ToInt32(positionInfo.Code.CodeInfo.MinUnit);
                KCBMin_Qty = Convert.ToInt32(positionInfo.Code.CodeInfo.MinQty);
                step_price = positionInfo.Code.CodeInfo.StepPrice;
            }
        }

        public CalcPositionInfo(CombPosiData positionInfo)
            : base(positionInfo)
        {
            CalcAmt = 0;
            CalcQty = 0;
            LimtPrice = 0;
            // Same guard and copy as the StockPosiData constructor.
            if (positionInfo.Code != null && positionInfo.Code.CodeInfo != null)
            {
                Min_Qty = Convert.ToInt32(positionInfo.Code.CodeInfo.MinUnit);
                KCBMin_Qty = Convert.ToInt32(positionInfo.Code.CodeInfo.MinQty);
                step_price = positionInfo.Code.CodeInfo.StepPrice;
            }
        }

        private bool _IsSelect = false;
        /// <summary>
        /// 选中强平
        /// </summary>
        public bool IsSelect
        {
            get { return _IsSelect; }
            set
            {
                // The handler is called on every assignment, even when SetProperty sees an
                // unchanged value, and receives the new flag.
                SetProperty(ref this._IsSelect, value);
                if (IsSelect_ChangedHandler != null)
                {
                    IsSelect_ChangedHandler(this, value);
                }
            }
        }

        private double _FileQty = 0;
        /// <summary>
        /// 买入强平文件持仓
        /// </summary>
        public double FileQty
        {
            get { return _FileQty; }
            set
            {
                SetProperty(ref this._FileQty, value);
            }
        }

        private double _CalcQty = 0;
        /// <summary>
        /// 强平买入量
        /// </summary>
        public double CalcQty
        {
            get { return _CalcQty; }
            set
            {
                SetProperty(ref this._CalcQty, value);
            }
        }

        /// <summary>
        /// 当前强平金额
        /// </summary>
        public double CurAmt { get; set; }

        private double _CalcAmt = 0;
        /// <summary>
        /// 强平买入额
        /// </summary>
        public double CalcAmt
        {
            get { return _CalcAmt; }
            set
            {
                SetProperty(ref this._CalcAmt, value);
            }
        }

        private double compos_ratio = 0;
        /// <summary>
        /// 权重
        /// </summary>
        public double ComposRatio
        {
            get { return compos_ratio; }

            set
            {
                SetProperty(ref this.compos_ratio, value);
            }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double LimtPrice { get; set; }

        /// <summary>
        /// 浮动价格
        /// </summary>
        public double FloatPrice { get; set; }

        /// <summary>
        /// Public fields such as this and NAV, like the auto-properties LimtPrice, FloatPrice and
        /// CurAmt, raise no PropertyChanged, so bound views do not refresh when they change.
        /// </summary>
        public double AccountWeight = 0;

        /// <summary>
        /// 最小变动单位
        /// </summary>
        private float _step_price;
        public float step_price
        {
            get
            {
                return _step_price;
            }

            set
            {
                SetProperty(ref this._step_price, value);
            }
        }

        private string _CrncyType;
        public string CrncyType
        {
            // The getter derives the code from Exchange_no alone: 3 or 4 give HKD, and every other
            // number gives CNY.
            get
            {
                if (Exchange_no == 3 || Exchange_no == 4)
                    return "HKD";
                else
                {
                    return "CNY";
                }
            }
            set
            {
                _CrncyType = value;
            }
        }

        private int dir = 0;
        /// <summary>
        /// durction
        /// 0为多1为空4为强制转持仓
        /// </summary>
        public int Dir
        {
            get { return dir; }
            set
            {
                SetProperty(ref this.dir, value);
            }
        }

        public double NAV = 0;

        private event EventHandler<double> HoldEvaluNavRatio_ChangedHandler;
        private event EventHandler<double> HoldNavRatior_ChangedHandler;
        private event EventHandler<double> ProdHoldNavRatio_ChangedHandler;
        private event EventHandler<double> ProdHoldBeginNavRatio_ChangedHandler;
        private event EventHandler<double> ProdHoldBeginEvluaNavRatio_ChangedHandler;
        private event EventHandler<bool> IsSelect_ChangedHandler;
        /// <summary>
        /// 修改持仓
        /// </summary>
        /// <param name="HandlerDouble"></param>
        /// <param name="HandlerEvaluDouble"></param>
        /// <param name="HandlerProdDouble"></param>
        /// <param name="HandlerProdBeginDouble"></param>
        /// <param name="HandlerProdBeginEvaluDouble"></param>
        /// <param name="HandlerBool"></param>
        public void SetHandler(EventHandler<double> HandlerDouble, EventHandler<double> HandlerEvaluDouble,
            EventHandler<double> HandlerProdDouble = null, EventHandler<double> HandlerProdBeginDouble = null,
            EventHandler<double> HandlerProdBeginEvaluDouble = null, EventHandler<bool> HandlerBool = null )
        {
            // Each non-null handler is combined into its own event. HandlerDouble goes with
            // Target_hold_nav_ratio, HandlerEvaluDouble with Target_hold_begin_evalu_nav_ratio,
            // HandlerProdDouble with Prod_Target_hold_nav_ratio, HandlerProdBeginDouble with
            // Prod_Target_hold_begin_nav_ratio, HandlerProdBeginEvaluDouble with
            // Prod_Target_hold_begin_evlua_nav_ratio, and HandlerBool with IsSelect. Null
            // arguments leave existing subscriptions alone. Nothing in this class removes a
            // handler, so registering one delegate repeatedly makes it fire repeatedly.
            if (HandlerDouble != null)
            {
                if (HoldNavRatior_ChangedHandler == null)
                {
                    HoldNavRatior_ChangedHandler = new EventHandler<double>(HandlerDouble);
                }
                else
                {
                    HoldNavRatior_ChangedHandler += HandlerDouble;
                }
            }

            if (HandlerEvaluDouble != null)
            {
                if (HoldEvaluNavRatio_ChangedHandler == null)
                {
                    HoldEvaluNavRatio_ChangedHandler = new EventHandler<double>(HandlerEvaluDouble);
                }
                else
                {
                    HoldEvaluNavRatio_ChangedHandler += HandlerEvaluDouble;
                }
            }
            if (HandlerProdDouble != null)
            {
                if (ProdHoldNavRatio_ChangedHandler == null)
                {
                    ProdHoldNavRatio_ChangedHandler = new EventHandler<double>(HandlerProdDouble);
                }
                else
                {
                    ProdHoldNavRatio_ChangedHandler += HandlerProdDouble;
                }
            }
            if (HandlerProdBeginDouble != null)
            {
                if (ProdHoldBeginNavRatio_ChangedHandler == null)
                {
                    ProdHoldBeginNavRatio_ChangedHandler = new EventHandler<double>(HandlerProdBeginDouble);
                }
                else
                {
                    ProdHoldBeginNavRatio_ChangedHandler += HandlerProdBeginDouble;
                }
            }
            if (HandlerProdBeginEvaluDouble != null)
            {
                if (ProdHoldBeginEvluaNavRatio_ChangedHandler == null)
                {
                    ProdHoldBeginEvluaNavRatio_ChangedHandler = new EventHandler<double>(HandlerProdBeginEvaluDouble);
                }
                else
                {
                    ProdHoldBeginEvluaNavRatio_ChangedHandler += HandlerProdBeginEvaluDouble;
                }
            }

            if (HandlerBool != null)
            {
                if (IsSelect_ChangedHandler == null)
                {
                    IsSelect_ChangedHandler = new EventHandler<bool>(HandlerBool);
                }
                else
                {
                    IsSelect_ChangedHandler += HandlerBool;
                }               
            }
        }

        /// <summary>
        /// 修改是否选中
        /// </summary>
        /// <param name="HandlerBool"></param>
        public void SetHandler(EventHandler<bool> HandlerBool = null)
        {
            // Registers only the IsSelect handler, adding to any already present, exactly as the
            // HandlerBool argument of the longer overload does.
            if (HandlerBool != null)
            {
                if (IsSelect_ChangedHandler == null)
                {
                    IsSelect_ChangedHandler = new EventHandler<bool>(HandlerBool);
                }
                else
                {
                    IsSelect_ChangedHandler += HandlerBool;
                }
            }
        }

        private double target_hold_nav_ratio = 0;           //目标是否优先按照比例计算的合约权重
        /// <summary>
        /// 持仓比
        /// </summary>
        public double Target_hold_nav_ratio
        {
            get { return target_hold_nav_ratio; }

            set
            {
                SetProperty(ref this.target_hold_nav_ratio, value);
                // Fires after SetProperty on every assignment, so a handler that assigns this
                // property again re-enters itself. SetHoldRatio updates the value without calling
                // the handler.
                if (HoldNavRatior_ChangedHandler != null)
                {
                    this.HoldNavRatior_ChangedHandler(this, value);
                }
            }
        }

        private double prod_target_hold_nav_ratio = 0;//目标持仓对账单比
        /// <summary>
        /// 持仓比
        /// </summary>
        public double Prod_Target_hold_nav_ratio
        {
            get { return prod_target_hold_nav_ratio; }

            set
            {
                SetProperty(ref this.prod_target_hold_nav_ratio, value);
                if (this.ProdHoldNavRatio_ChangedHandler != null)
                {
                    this.ProdHoldNavRatio_ChangedHandler(this, value);
                }
            }
        }

        /// <summary>
        /// 原对账单比
        /// </summary>
        private double prod_target_hold_begin_nav_ratio = 0;
        /// <summary>
        /// 原持仓比对账单
        /// </summary>
        public double Prod_Target_hold_begin_nav_ratio
        {
            get { return prod_target_hold_begin_nav_ratio; }

            set
            {
                SetProperty(ref this.prod_target_hold_begin_nav_ratio, value);
                if (this.ProdHoldBeginNavRatio_ChangedHandler != null)
                {
                    this.ProdHoldBeginNavRatio_ChangedHandler(this, value);
                }
            }
        }

        /// <summary>
        /// 原估值比
        /// </summary>
        private double prod_target_hold_begin_evlua_nav_ratio = 0;
        /// <summary>
        /// 原估值比权益
        /// </summary>
        public double Prod_Target_hold_begin_evlua_nav_ratio
        {
            get { return prod_target_hold_begin_evlua_nav_ratio; }

            set
            {
                SetProperty(ref this.prod_target_hold_begin_evlua_nav_ratio, value);
                if (this.ProdHoldBeginEvluaNavRatio_ChangedHandler != null)
                {
                    this.ProdHoldBeginEvluaNavRatio_ChangedHandler(this, value);
                }
            }
        }

        /// <summary>
        /// 仅修改ratio
        /// </summary>
        /// <param name="value"></param>
        public void SetHoldRatio(double value)
        {
            // Writes the field directly and raises PropertyChanged even when the value is
            // unchanged. It skips HoldNavRatior_ChangedHandler, so calling it from inside that
            // handler does not re-enter it.
            target_hold_nav_ratio = value;
            OnPropertyChanged("Target_hold_nav_ratio");
        }

        private double target_hold_begin_evalu_nav_ratio = 0;
        /// <summary>
        /// 估值比
        /// </summary>
        public double Target_hold_begin_evalu_nav_ratio
        {
            get { return target_hold_begin_evalu_nav_ratio; }

            set
            {
                SetProperty(ref this.target_hold_begin_evalu_nav_ratio, value);
                if (this.HoldEvaluNavRatio_ChangedHandler != null)
                {
                    this.HoldEvaluNavRatio_ChangedHandler(this, value);
                }
            }
        }

        /// <summary>
        /// 仅修改ratio
        /// </summary>
        /// <param name="value"></param>
        public void SetBeginHoldRatio(double value)
        {
            // Counterpart of SetHoldRatio for Target_hold_begin_evalu_nav_ratio: it notifies
            // bindings but not HoldEvaluNavRatio_ChangedHandler.
            target_hold_begin_evalu_nav_ratio = value;
            OnPropertyChanged("Target_hold_begin_evalu_nav_ratio");
        }

        private long CalcTargetHoldNavRatioQty(double TargetRatio)
        {
            // Converts a target percentage of the account's NAV from the data center (not this
            // object's NAV or ProductNAV) into a signed quantity: (TargetRatio / 100 × NAV −
            // Holding_amt) / FloatPrice, truncated toward zero. With 10, NAV 1,000,000,
            // Holding_amt 50,000 and FloatPrice 10 this gives (100,000 − 50,000) / 10 = 5,000; a
            // holding above target gives a negative result. An unknown AssetAccoNo yields 0, and
            // FloatPrice must be non-zero for a meaningful count.
            long result = 0;
            AccountModel ama = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccount(AssetAccoNo);
            if (ama != null)
            {
                result = (long)(((double)TargetRatio / 100.0d * ama.NAV - Holding_amt) / FloatPrice);
            }
            return result;
        }

        private double _liabilityAmt = 0.0f;//负债额
        public double LiabilityAmt
        {
            get { return _liabilityAmt; }
            set
            {
                SetProperty(ref this._liabilityAmt, value);
            }
        }



        public int Precision
        {
            // Recomputed from step_price on every read; for example, a step of 0.5 gives 1 and a
            // step of 1 gives 0.
            get { return GetPrecision(step_price); }
        }

        private int GetPrecision(float priceTick)
        {
            // The custom format prints up to ten decimals without trailing zeros, and the result
            // is the count of characters after the point. For 0.5 the string is "0.5", the point
            // sits at index 1, and 3 − 1 − 1 = 1. With no point, IndexOf returns −1 and the method
            // returns 0.
            string priceStr = priceTick.ToString("0.##########");
            int pointIndex = priceStr.IndexOf('.');
            if (pointIndex <= 0)
            {
                return 0;
            }
            return priceStr.Length - pointIndex - 1;
        }

        /// <summary>
        /// Plain auto-properties with no change notification.
        /// </summary>
        public string QtyTypeName { get; set; }
        public string QtyTypeValue { get; set; }
        public string QtyTypeUnit { get; set; }
        public string AllotType { get; set; }

        /// <summary>
        /// 组合NAV
        /// </summary>
        public double ProductNAV { get; set; }

        /// <summary>
        /// 持仓数量
        /// </summary>
        public double PositionQty { get; set; }
        public double Availableamt { get; set; }
        public string OtherStr { get; set; }

        public String BasketName { get; set; }

        /// <summary>
        /// Raises PropertyChanged through SetProperty, unlike the auto-properties just above it;
        /// the backing field is declared below and starts at 0.
        /// </summary>
        public double DiscountCoeffi
        {
            get { return _discountCoeffi; }
            set { SetProperty(ref this._discountCoeffi, value); }
        }

        private double _discountCoeffi = 0.0d;
    }
}

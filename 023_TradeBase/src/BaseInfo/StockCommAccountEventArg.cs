/*
 * Models one account's share of a trading command, with its cancel, remaining and margin
 * quantities and the account's holding-to-net-value ratio. StockCommAccountEventArg just wraps one
 * such row. A row is built from either a CommandData record (via the DC data centres) or a
 * StockCommandInfoModel (via the data centre managers). Both paths clamp the requested cancel
 * quantity, derive the remaining quantities, read a target ratio from the remark JSON, look up the
 * position and then set Nav. Setting Nav recomputes Posi_Nav_Ratio and AimRatioDiff, so the
 * position and AimParam must already be set.
 */
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Helper;
using Telerik.Windows.Controls;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;
using DC = WELVAVEX.Client.DataCenter.DC;
namespace TradeBase.BaseInfo
{
    ///<summary>
    ///帐户委托的改变事件参数
    ///</summary>
    public class StockCommAccountEventArg
    {
        public StockCommandAccountInfo CommAccount;

        public  StockCommAccountEventArg(StockCommandAccountInfo newinfo)
        {
            CommAccount = newinfo;
        }
    }

    ///<summary>
    ///这是交易员端个账户的交易委托信息
    ///</summary>
    public class StockCommandAccountInfo : StockCommandInfo
    {
        public string CalcRemarkInfo; //用于机会单计算的参数说明： 目标 21.1 1  ：（方向 目标数量比例 盈亏系数）,下单的条件字符串


        /// <summary>
        /// The backing fields below are raised through SetProperty, except nav, which Nav assigns
        /// directly.
        /// </summary>
        private long remaining_qty;

        private double _MarginRemaining_qty;
        
        private double nav;

        private double posi_nav_ratio;

        private double _curr_qty;

        ///<summary> 是否目标数量 </summary>
        private bool isAimRatio;

        /// <summary>
        /// Target position as a fraction: the remark's 数量参数 value divided by 100, so "21.1" becomes
        /// 0.211. It stays 0 when the remark is not a target command or the value is blank.
        /// </summary>
        private double AimParam;

        /// <summary>
        /// 目标数量差值
        /// </summary>
	private double aimRatioDiff;

        private StockPositionInfo positioninfo;

        private string _assetAccountName;

        /// <summary>
        /// Selected by default with nothing pending cancel. No position or account lookup happens
        /// here, so Nav stays 0 and the ratio is not computed.
        /// </summary>
        public StockCommandAccountInfo()
        {
            IsSelected = true;
            CalcelQty = 0;
        }

        /// <summary>
        /// 这个是总控端的新建委托消息时用到的
        /// </summary>
        /// <param name="newInfo"></param>
        public StockCommandAccountInfo(CommandData newInfo,long calcelOrdeQty,bool isSelected)
            : base(newInfo)
        {
            IsSelected = isSelected;

            // The requested cancel quantity is capped at the command's RemainQty; for example, 800
            // requested against 600 remaining becomes 600.
            if (calcelOrdeQty > newInfo.RemainQty)
            {
                calcelOrdeQty = newInfo.RemainQty;
            }

            CalcelQty = calcelOrdeQty;
            // Remaining after orders, cancels and this pending cancel, e.g. 1000 − 300 − 100 − 50
            // = 550.
            Remaining_qty = System.Convert.ToInt64(newInfo.CommandQty - newInfo.OrderQty - newInfo.CancelQty - CalcelQty);
            Str_Temp = newInfo.ExecutionQty + @"/" + newInfo.OrderQty + @"/" + newInfo.CommandQty;

            // The margin cancel quantity is capped separately, at the margin remainder adjusted by
            // strategy capture and strategy orders, so it can differ from CalcelQty.
            MarginCalcelQty = calcelOrdeQty;
            if (calcelOrdeQty > (newInfo.MarginCommandQty - newInfo.MarginOrderQty - newInfo.MarginCancelQty - newInfo.StrategyCaptQty + newInfo.StrategyOrderQty))
            {
                MarginCalcelQty = (newInfo.MarginCommandQty - newInfo.MarginOrderQty - newInfo.MarginCancelQty - newInfo.StrategyCaptQty + newInfo.StrategyOrderQty);
            }

            // The margin remainder subtracts the capped margin cancel but, unlike the cap above,
            // not the strategy quantities.
            MarginRemaining_qty = newInfo.MarginCommandQty - newInfo.MarginOrderQty - newInfo.MarginCancelQty - MarginCalcelQty;
           

            // A row is a target command when its remark JSON has 方向 equal to 目标; only then is 数量参数
            // parsed, and a non-numeric value makes double.Parse throw.
            IsAimRatio = JSONHelper.ReadValueFromJSON("方向", Comm_Remark_Info) == "目标";
            string aimparam = JSONHelper.ReadValueFromJSON("数量参数", Comm_Remark_Info);
            AimParam = 0;
            if (!string.IsNullOrWhiteSpace(aimparam) && IsAimRatio)
            {
                AimParam = double.Parse(aimparam) / 100; //目标仓位
            }

      
            // The position is looked up by product, asset account, exchange group and stock code.
            // When none is found, Positioninfo stays null and the ratio comes out as 0.
            StockPosiData foundPosiData = DC.PosiDC.Ins.StockPosi.FastFindFirst(
                    this.Product_No, this.AssetAccoNo, this.Exch_group_No, this.StockCodeNo);
            if (foundPosiData != null)
            {
                this.Positioninfo = new StockPositionInfo(foundPosiData);
                this.AssetAccountName = Positioninfo.Asset_account_name;

                this.CurrQty =  foundPosiData.HoldQty;
            }
            else
            {
                this.Positioninfo = null;
            }
            // Nav is set last because its setter runs Set_Posi_Nav_Ratio, which needs Positioninfo
            // and AimParam in place. A missing account sets Nav to 0, which also forces the ratio
            // to 0.
            AccountData CurrAccount = DC.AccountDC.Ins.FastFindFirst(new AccountKey(this.Product_No, this.AssetAccoNo, this.Exch_group_No));
            if (CurrAccount != null)
            {
                this.Nav = CurrAccount.ExchGroup.Nav.nav_asset;
            }
            else
            {
                Nav = 0;
            }
        }

        /// <summary>
        /// 这是交易员端的新建委托消息时用到的
        /// </summary>
        /// <param name="newInfo"></param>
        public StockCommandAccountInfo(StockCommandInfoModel newInfo, long calcelOrdeQty, bool isSelected)
            : base(newInfo)
        {
            IsSelected = isSelected;

            // Here the cap is the strategy-adjusted remainder Command_qty − Order_qty − Cancel_qty
            // − Strategy_capt_qty + Strategy_order_qty, e.g. 1000 − 300 − 100 − 200 + 50 = 450.
            if (calcelOrdeQty > (newInfo.Command_qty - newInfo.Order_qty - newInfo.Cancel_qty - newInfo.Strategy_capt_qty + newInfo.Strategy_order_qty))
            {
                calcelOrdeQty = System.Convert.ToInt64(newInfo.Command_qty - newInfo.Order_qty - newInfo.Cancel_qty - newInfo.Strategy_capt_qty + newInfo.Strategy_order_qty);
            }
            CalcelQty = calcelOrdeQty;
            // Unlike the cap, Remaining_qty ignores the strategy quantities.
            Remaining_qty = newInfo.Command_qty - newInfo.Order_qty - newInfo.Cancel_qty - CalcelQty;
            Str_Temp = newInfo.Execution_qty + @"/" + newInfo.Order_qty + @"/" + newInfo.Command_qty;

            MarginCalcelQty = calcelOrdeQty;
            if (calcelOrdeQty > (newInfo.MarginCommand_qty - newInfo.MarginOrder_qty - newInfo.MarginCancel_qty - newInfo.Strategy_capt_qty + newInfo.Strategy_order_qty))
            {
                MarginCalcelQty = newInfo.MarginCommand_qty - newInfo.MarginOrder_qty - newInfo.MarginCancel_qty - newInfo.Strategy_capt_qty + newInfo.Strategy_order_qty;
            }

            MarginRemaining_qty = newInfo.MarginCommand_qty - newInfo.MarginOrder_qty - newInfo.MarginCancel_qty - MarginCalcelQty;


            IsAimRatio = JSONHelper.ReadValueFromJSON("方向", Comm_Remark_Info) == "目标";
            string aimparam = JSONHelper.ReadValueFromJSON("数量参数", Comm_Remark_Info);
            AimParam = 0;
            if (!string.IsNullOrWhiteSpace(aimparam) && IsAimRatio)
            {
                AimParam = double.Parse(aimparam) / 100; //目标仓位
            }

        
            // The position comes from the trader data centre's list, and the first match on
            // product, asset account, exchange group and stock code is used.
            StockPositionInfoModel foundPosiData =
                TraderDataCenterManager.Instance.InStockTradingDataCenter.
                GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == this.StockCodeNo &&
                p.Exch_group_No == this.Exch_group_No && p.AssetAccoNo == this.AssetAccoNo &&
                p.Product_No == this.Product_No && p.Exch_group_No == this.Exch_group_No);
            if (foundPosiData != null)
            {
                this.Positioninfo = new StockPositionInfo(foundPosiData);
                this.AssetAccountName = Positioninfo.Asset_account_name;

                
                this.CurrQty = foundPosiData.Current_qty;
            }
            else
            {
                this.Positioninfo = null;
            }


            // Same ordering rule as the other constructor: Nav is set after the position so the
            // ratio can use it.
            AccountModel cccc =
                AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().
                        FirstOrDefault(p => p.Product_No == this.Product_No && p.Exch_group_No == this.Exch_group_No &&
                        p.AssetAccoNo == this.AssetAccoNo);
            if (cccc != null)
            {
                Nav = cccc.NAV;
            }
            else
            {
                Nav = 0;
            }
        }

        /// <summary>
        /// 委托信息更新时调用
        /// </summary>
        /// <param name="newInfo"></param>
        public override void Update(StockCommandInfoModel newInfo)
        {
            // Refreshes the base fields, then recomputes Remaining_qty using the current
            // CalcelQty, before the reset below.
            base.Update(newInfo);
            Remaining_qty = newInfo.Command_qty - newInfo.Order_qty - newInfo.Cancel_qty - CalcelQty;
            Str_Temp = newInfo.Execution_qty + @"/" + newInfo.Order_qty + @"/" + newInfo.Command_qty;

            // When the strategy-adjusted remainder reaches 0, the pending cancel quantity is
            // cleared. The margin cancel follows the same rule using the margin quantities.
            if (newInfo.Command_qty - newInfo.Order_qty - newInfo.Strategy_capt_qty + newInfo.Strategy_order_qty - newInfo.Cancel_qty == 0)
            {
                CalcelQty = 0;
            }
            MarginRemaining_qty = newInfo.MarginCommand_qty - newInfo.MarginOrder_qty - newInfo.MarginCancel_qty - MarginCalcelQty;
            if (newInfo.MarginCommand_qty - newInfo.MarginOrder_qty - newInfo.Strategy_capt_qty + newInfo.Strategy_order_qty - newInfo.MarginCancel_qty == 0)
            {
                MarginCalcelQty = 0;
            }
        }

        /// <summary>
        /// Copies quantities, statuses, times and prices from another row. Remaining_qty and
        /// Str_Temp are derived from newInfo before the fields are copied. MarginCalcelQty is
        /// copied as-is rather than recomputed, and MarginRemaining_qty is not refreshed here.
        /// </summary>
        public void UpdateAccount(StockCommandAccountInfo newInfo)
        {
            Remaining_qty = newInfo.Command_qty - newInfo.Order_qty - newInfo.Cancel_qty - CalcelQty;
            Str_Temp = newInfo.Execution_qty + @"/" + newInfo.Order_qty + @"/" + newInfo.Command_qty;

            if (newInfo.Command_qty - newInfo.Order_qty - newInfo.Strategy_capt_qty + newInfo.Strategy_order_qty - newInfo.Cancel_qty == 0)
            {
                CalcelQty = 0;
            }

            this.Command_qty = newInfo.Command_qty;
            this.Command_amt = newInfo.Command_amt;
            this.Frozen_amt = newInfo.Frozen_amt;
            this.Order_qty = newInfo.Order_qty;
            this.Cancel_qty = newInfo.Cancel_qty;
            this.MarginCommand_qty = newInfo.MarginCommand_qty;
            this.MarginOrder_qty = newInfo.MarginOrder_qty;
            this.MarginCancel_qty = newInfo.MarginCancel_qty;
            this.MarginCalcelQty = newInfo.MarginCalcelQty;

            this.Command_complete_date = newInfo.Command_complete_date;
            this.Command_complete_time = newInfo.Command_complete_time;

            this.Strategy_capt_qty = newInfo.Strategy_capt_qty;
            this.Strategy_order_qty = newInfo.Strategy_order_qty;
            this.Execution_amt = newInfo.Execution_amt;
            this.Execution_qty = newInfo.Execution_qty;

            this.Command_status = newInfo.Command_status;
            this.Execution_status = newInfo.Execution_status;
            this.Comm_appr_status = newInfo.Comm_appr_status;
            this.Command_operator = newInfo.Command_operator;
            this.Command_executor = newInfo.Command_executor;
            this.Command_executor_name = newInfo.Command_executor_name;
            this.Command_begin_date = newInfo.Command_begin_date;
            this.Command_begin_time = newInfo.Command_begin_time;
            this.Command_end_date = newInfo.Command_end_date;
            this.Command_end_time = newInfo.Command_end_time;

            this.Limit_price = newInfo.Limit_price;
            this.Bond_accr_intrst = newInfo.Bond_accr_intrst;

            this.Comm_comple_flag = newInfo.Comm_comple_flag;

            // Fill ratio: 250 executed of 1000 commanded gives 0.25.
            this.DealRatio = (double)this.Execution_qty / this.Command_qty;

            this.Precision = newInfo.Precision;
            this.Step_price = newInfo.Step_price;
            // The average is taken only when something has executed, e.g. 25000 / 250 = 100;
            // otherwise it is set to 0 so there is no division by zero.
            if (this.Execution_qty > 0.0000001)
            {
                this.Avg_Execution_amt = Execution_amt / Execution_qty;
            }
            else
            {
                this.Avg_Execution_amt = 0;
            }

            this.MinUnit = newInfo.MinUnit;
            this.Qty_Unit = newInfo.Qty_Unit;
            // An empty unit defaults to the literal 股.
            if (Qty_Unit == "")
            {
                Qty_Unit = "股";
            }
        }

        public void Update(CommandData newInfo)
        {
        }

      

        /// <summary>
        /// 总策略数量
        /// </summary>
        public long SubStrategyQty
        {
            // Strategy quantity still held: capture minus strategy orders, floored at 0. For
            // example, 500 − 200 = 300, while 100 − 200 gives 0.
            get
            {
                long StrategyQty = System.Convert.ToInt64(Strategy_capt_qty) - System.Convert.ToInt64(Strategy_order_qty);
                if (StrategyQty < 0)
                {
                    StrategyQty = 0;
                }
                return StrategyQty;
            }

        }


        /// <summary>
        /// Unlike Remaining_qty, this subtracts SubStrategyQty rather than CalcelQty: 1000 − 300 −
        /// 100 − 300 = 300.
        /// </summary>
        public long RealRemainingQty // "剩余数量"
        {
            get
            {
                return this.Command_qty - this.Order_qty - this.Cancel_qty - SubStrategyQty;
            }
        }

        /// <summary>
        /// Subtracts both the strategy quantity and the pending cancel, so with CalcelQty 50 the
        /// example above gives 250.
        /// </summary>
        public long CurrRemainingQty // "可撤数量"
        {
            get
            {
                return this.Command_qty - this.Order_qty - this.Cancel_qty - SubStrategyQty - CalcelQty;
            }
        }

        public long Remaining_qty
        {
            get
            {
                return remaining_qty;
            }
            set
            {
                SetProperty(ref remaining_qty, value, "Remaining_qty");
            }
        }

        public double MarginRemaining_qty
        {
            get
            {
                return _MarginRemaining_qty;
            }
            set
            {
                SetProperty(ref _MarginRemaining_qty, value, "MarginRemaining_qty");
            }
        }

        public double Nav //"账户净值"
        {
            get
            {
                return nav;
            }
            // Setting Nav raises no notification of its own; instead it recomputes the position
            // ratio, which does notify.
            set
            {
                nav = value;
                Set_Posi_Nav_Ratio();
            }
        }
        #region 持仓市值/净值

        /// <summary>
        /// 持仓市值/净值
        /// </summary>
        public double  Posi_Nav_Ratio
        {
            get {
                return posi_nav_ratio;
            }
            // Posi_Nav_Ratio and PosiNavRatio share posi_nav_ratio. Setting this one raises change
            // for both names, while setting PosiNavRatio raises only its own.
            set
            {
                SetProperty(ref posi_nav_ratio, value, "Posi_Nav_Ratio");
                OnPropertyChanged("PosiNavRatio");
            }
        }

        /// <summary>
        /// 持仓市值/净值
        /// </summary>
        public double PosiNavRatio
        {
            get
            {
                return posi_nav_ratio;
            }
            set
            {
                SetProperty(ref posi_nav_ratio, value, "PosiNavRatio");
            }
        }


        #endregion


        #region 持仓数量
        public double CurrQty
        {
            get
            {
                return _curr_qty;
            }
            set
            {
                SetProperty(ref _curr_qty, value, "CurrQty");
            }
        }

        #endregion


        #region 是否目标数量

        /// <summary>
        /// 是否目标数量
        /// </summary>
        public bool IsAimRatio
        {
            get
            {
                return isAimRatio;
            }
            set { SetProperty(ref isAimRatio, value, "IsAimRatio"); }
        }

        /// <summary>
        /// 目标数量差值
        /// </summary>
        public double AimRatioDiff
        {
            get
            {
                return aimRatioDiff;
            }
            set
            {
                SetProperty(ref aimRatioDiff, value, "AimRatioDiff");
            }
        }

        #endregion


        public StockPositionInfo Positioninfo
        {
            get { return positioninfo; }
            // Setting the position does not recompute the ratio; only setting Nav does.
            set
            {
                SetProperty(ref positioninfo, value, "Positioninfo");
            }
        }

        public string AssetAccountName
        {
            get { return _assetAccountName; }
            set
            {
                SetProperty(ref _assetAccountName, value, "AssetAccountName");
            }
        }

        /// <summary>
        /// Ratio of the position's CalcHolding_amt to Nav. It is 0 when there is no position or
        /// when Nav is below 1e-7, which includes 0 and negative values. With holdings of 50000 and
        /// Nav of 200000 the ratio is 0.25, and for a target of 0.211 AimRatioDiff becomes |0.211 −
        /// 0.25| = 0.039. AimRatioDiff is written only when AimParam exceeds 1e-6, so other rows
        /// keep their previous value.
        /// </summary>
        public void Set_Posi_Nav_Ratio()
        {
            if (this.Nav < 0.0000001)
            {
                Posi_Nav_Ratio = 0;
                return;
            }

            if (this.Positioninfo != null)
            {
                Posi_Nav_Ratio = this.Positioninfo.CalcHolding_amt / this.Nav;

                if (AimParam > 0.000001)
                {
                    AimRatioDiff = System.Math.Abs(AimParam - this.Posi_Nav_Ratio);
                }
                return;
            }
            else
            {
                Posi_Nav_Ratio = 0;
                return;
            }
        }             

    }
}

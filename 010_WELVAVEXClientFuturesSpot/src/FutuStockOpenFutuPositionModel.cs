/*
 * Builds one index-futures position row from a PositionInfoModel and keeps it current with quotes.
 * The constructor copies identity fields, looks up the exchange name and contract unit, then calls
 * UpdateByNewPosi. UpdateByNewPosi derives held, yesterday, today and closable quantities, margin
 * and closed profit from the position's capture and release counts, then calls UpdateByQuo.
 * UpdateByQuo reads the latest quotation for the contract and recomputes the last price, its
 * change from the previous settlement, the held market value and the floating profit. It can also
 * be called on its own to refresh prices without a new position record.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;
using System;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指持仓信息
    /// </summary>
    public class FutuStockOpenFutuPositionModel : BindableBase
    {
        public int InitDate { get; set; }
        public int Product_No { get; set; }
        public string Product_Name { get; set; }
        public int FutuAssetAccountNo { get; set; }

        public string FutuAssetAccountName { get; set; }

        public int ExchGroupNo { get; set; }

        public string ExchGroupName { get; set; }

        public int ContrctCodeNo { get; set; }

        public string ContrctName { get; set; }

        public string ContrctCode { get; set; }

        public string IndexSub { get; set; }

        public int ExchNo { get; set; }

        public string ExchName { get; set; }

        public int LongshortType { get; set; }

        public double ProNAV { get; set; }
        private double _HoldQty;
        public double HoldQty
        {
            get
            {
                return _HoldQty;
            }
            set
            {
                this.SetProperty(ref _HoldQty, value);
            }
        }
        private double _TodayHoldQty;
        /// <summary>
        /// 今仓量
        /// </summary>
        public double TodayHoldQty
        {
            get
            {
                return _TodayHoldQty;
            }
            set
            {
                this.SetProperty(ref _TodayHoldQty, value);
            }
        }

        private double _PreHoldQty;
        /// <summary>
        /// 昨仓量
        /// </summary>
        public double PreHoldQty
        {
            get
            {
                return _PreHoldQty;
            }
            set
            {
                this.SetProperty(ref _PreHoldQty, value);
            }
        }

        private double _AvailableQty;
        /// <summary>
        /// 可平量
        /// </summary>
        public double AvailableQty
        {
            get
            {
                return _AvailableQty;
            }
            set
            {
                this.SetProperty(ref _AvailableQty, value);
            }
        }

        private double _futuPosiMarketValue;

        public double FutuPosiMarketValue
        {
            get
            {
                return _futuPosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _futuPosiMarketValue, value);
            }
        }

        private double _FloatPandl;
        public double FloatPandl
        {
            get
            {
                return _FloatPandl;
            }
            set
            {
                this.SetProperty(ref _FloatPandl, value);
            }
        }
        private double _ClosePosiMarketValue;
        public double ClosePosiMarketValue
        {
            get
            {
                return _ClosePosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _ClosePosiMarketValue, value);
            }
        }
        private double _CurrMargin;
        public double CurrMargin
        {
            get
            {
                return _CurrMargin;
            }
            set
            {
                this.SetProperty(ref _CurrMargin, value);
            }
        }
        private int _ContractUnit;
        public int ContractUnit
        {
            get
            {
                return _ContractUnit;
            }
            set
            {
                this.SetProperty(ref _ContractUnit, value);
            }
        }
        private double _HoldPosiMarketValue;
        public double HoldPosiMarketValue
        {
            get
            {
                return _HoldPosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _HoldPosiMarketValue, value);
            }
        }
        private double _HedgeFlag;
        public double HedgeFlag
        {
            get
            {
                return _HedgeFlag;
            }
            set
            {
                this.SetProperty(ref _HedgeFlag, value);
            }
        }

        /// <summary>
        /// Open_amount and the four quantity fields below are plain copies kept so UpdateByQuo can
        /// compute FloatPandl; they raise no notification.
        /// </summary>
        public double Open_amount { get; set; }

        public double Current_qty { get; set; }    //本张合约的历史持仓数量

        public double Pre_execution_capture_qty { get; set; }    //本张合约行权持仓量

        public double Execution_release_qty { get; set; }    //释放的数量

        public double Cur_execution_capture_qty { get; set; }    //当日释放的行权持仓量

        private double _Last_Price;
        public double Last_Price
        {
            get
            {
                return _Last_Price;
            }
            set
            {
                this.SetProperty(ref _Last_Price, value);
            }
        }

        /// <summary>
        /// A double holding the last price minus the previous settlement, not a colour value.
        /// </summary>
        private double _Last_Price_Color;
        public double Last_Price_Color
        {
            get
            {
                return _Last_Price_Color;
            }
            set
            {
                this.SetProperty(ref _Last_Price_Color, value);
            }
        }

        public FutuStockOpenFutuPositionModel()
        {
        }

        public FutuStockOpenFutuPositionModel(PositionInfoModel newPosition, double nav = 0)
        {
            // The init date comes from the current operator's info, not from the position record.
            InitDate = OperatorManager.Instance.GetOperatorInfo().InitDate;
            ExchName = DictSubEntryConverter.GetDictByFiled("exch_no", newPosition.Exchange_no.ToString());
            ExchNo = newPosition.Exchange_no;
            Product_Name = newPosition.Product_Name;
            Product_No = newPosition.Product_No;

            FutuAssetAccountName = newPosition.Asset_account_name;
            FutuAssetAccountNo = newPosition.AssetAccoNo;
            ContrctCode = newPosition.Contract_code;
            ContrctCodeNo = newPosition.Contract_code_no;
            // The contract name is left empty; only the code and code number are filled.
            ContrctName = "";
            LongshortType = newPosition.Longshort_type;
            HedgeFlag = newPosition.HedgeFlag;
            ContractCodeInfo cInfo = DataToNoMap.Instance.GetContractCodeInfo(newPosition.Contract_code_no);
            // Falls back to a unit of 1 when the contract is not in the code map, so market values
            // then equal price times quantity.
            ContractUnit = cInfo != null ? cInfo.Contract_unit : 1;
            ExchGroupNo = newPosition.Exch_group_No;
            ExchGroupName = newPosition.Exch_group_name;

            // Seeds Last_Price from the position so the row has a price even when UpdateByQuo
            // finds no quotation.
            Last_Price = newPosition.Last_price;
            // Called without nav, so the constructor's own nav argument is not used and ProNAV
            // stays 0 here.
            UpdateByNewPosi(newPosition);
            // Takes the first two characters of the contract code, so "AB12" gives "AB". A code
            // shorter than two characters throws ArgumentOutOfRangeException.
            IndexSub = newPosition.Contract_code.Substring(0, 2);
        }

        public void UpdateByNewPosi(PositionInfoModel newPosition, double nav = 0)
        {
            // Example: Current_qty 10, release 3, pre execution capture 1 and current execution
            // capture 2 give a held quantity of 10 + 3 - 1 - 2 = 10.
            HoldQty = newPosition.Current_qty + newPosition.Execution_release_qty - newPosition.Pre_execution_capture_qty - newPosition.Cur_execution_capture_qty;
            // Example: current 10, minus pre order capture 2, minus pre execution capture 1, gives
            // 7 held from yesterday.
            PreHoldQty = newPosition.Current_qty - newPosition.Pre_order_capture_qty - newPosition.Pre_execution_capture_qty;
            // Example: release 3, minus current order capture 1, minus current execution capture
            // 2, gives 0 held from today.
            TodayHoldQty = newPosition.Execution_release_qty - newPosition.Cur_order_capture_qty - newPosition.Cur_execution_capture_qty;
            // Uses the HoldQty just set, so this line must come after it. Example: 10 - 2 - 1 = 7
            // closable.
            AvailableQty = HoldQty - newPosition.Pre_order_capture_qty - newPosition.Cur_order_capture_qty;
            // Margin is the sum of the previous and current receivable margins.
            CurrMargin = newPosition.Pre_receivable_margin + newPosition.Cur_receivable_margin; // 当前保证金
            // Despite its name, ClosePosiMarketValue holds closed profit: Close_pandl plus
            // OldClosePandl.
            ClosePosiMarketValue = newPosition.Close_pandl + newPosition.OldClosePandl;

            Open_amount = newPosition.Open_amount;   // 开仓成交额
            Current_qty = newPosition.Current_qty;
            Pre_execution_capture_qty = newPosition.Pre_execution_capture_qty;
            Execution_release_qty = newPosition.Execution_release_qty;
            Cur_execution_capture_qty = newPosition.Cur_execution_capture_qty;

            // A nav of 0 means "no new value", so ProNAV keeps what it had.
            if (nav != 0)
            {
                ProNAV = nav;
            }
            // Prices are refreshed last so they use the quantities set above.
            UpdateByQuo();
        }

        public void UpdateByQuo()
        {
            // The quotation is looked up by contract code number, exchange number and code, using
            // the values set in the constructor.
            QuotationData quo = QuotationDataCenter.Instance.GetLastQuotation(ContrctCodeNo, ExchNo, ContrctCode);
            // With no quotation or no futures data, every price-driven field keeps its previous
            // value.
            if (quo != null && quo.futuData != null)
            {
                double tLast_Price = quo.futuData.LastPrice;
                double tPreSettlementPrice = quo.futuData.PreSettlementPrice;
                // A last price below 1e-05 counts as missing and is replaced by the previous
                // settlement, which makes Last_Price_Color 0.
                if (tLast_Price < 1e-05)
                {
                    tLast_Price = tPreSettlementPrice;   // 行情过来的LastPrice可以会是0
                }
                Last_Price = tLast_Price;
                Last_Price_Color = tLast_Price - tPreSettlementPrice;
                // Example: price 4000, held 10 and unit 300 give 12,000,000.
                HoldPosiMarketValue = tLast_Price * HoldQty * ContractUnit;
                // Math.Pow(-1, LongshortType) is +1 for an even type and -1 for an odd one. The
                // bracket uses the quote's settlement price, not tLast_Price. Example: type 0,
                // Open_amount 0, quantity 10 - 0, settlement 3990 and unit 300 give 11,970,000 -
                // 12,000,000 = -30,000.
                FloatPandl = Math.Pow(-1, LongshortType) * (Open_amount + (Current_qty - Pre_execution_capture_qty) * quo.futuData.PreSettlementPrice * ContractUnit - HoldPosiMarketValue);
            }
        }
    }


}

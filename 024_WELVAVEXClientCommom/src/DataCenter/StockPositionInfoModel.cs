/*
 * Holds a trading-center position row as auto-properties, with one computation: Set_Hold_nav_ratio
 * derives Hold_nav_ratio from the market value and a net asset value passed in. StockPositionInfo
 * copies rows of this type by matching member names, so renaming a member here changes what that
 * copy picks up.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockPositionInfoModel
    {
        public string Asset_account_name { get; set; }
        public int AssetAccoNo { get; set; }
        public int Asset_type { get; set; }
        public double Begin_qty { get; set; }
        public double Command_available_qty { get; set; }
        public dynamic Command_unfrozen_qty { get; set; }
        public double Cost_price { get; set; }
        public dynamic CurrencyType { get; set; }
        public decimal Current_cost_amt { get; set; }
        public double Current_qty { get; set; }
        public double CurrentQty { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public dynamic Execution_release_qty { get; set; }
        public dynamic Execution_unfrozen_qty { get; set; }
        public double Exep_Put_Impawn { get; set; }
        public decimal Float_pandl { get; set; }
        public decimal Frozen_qty { get; set; }
        public decimal Hold_nav_ratio { get; set; }
        public double Holding_amt { get; set; }
        public double Holding_amt_RMB { get; set; }
        public dynamic Intrst_cost_amt { get; set; }
        public int Invest_type { get; set; }
        public dynamic KCBMin_Qty { get; set; }
        public dynamic Min_Qty { get; set; }
        public double Order_available_qty { get; set; }
        public double Order_unfrozen_qty { get; set; }
        public int OrderAvailableQty { get; set; }
        public decimal Pandl_ratio { get; set; }
        public decimal Pre_close_price { get; set; }
        public dynamic Pre_cost_amt { get; set; }
        public dynamic Pre_Intrst_cost_amt { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public string Stock_code { get; set; }
        public string Stock_name { get; set; }
        public int Stock_type { get; set; }
        public int StockAccountNo { get; set; }
        public int StockCodeNo { get; set; }
        public decimal Unfrozen_qty { get; set; }
        /// <summary>The position's share of the net assets: its market value in yuan over nAV (0 when nAV is 0).</summary>
        public void Set_Hold_nav_ratio(double arg0)
        {
            // Passes rate 0, so the stored Holding_amt_RMB is used as the value; the int result is
            // dropped.
            Set_Hold_nav_ratio(arg0, 0);
        }

        /// <summary>
        /// The position's share of the net assets: its market value over nAV (0 when nAV is 0),
        /// the value turned into yuan at rate, or taken in yuan as kept when rate is 0.
        /// </summary>
        public int Set_Hold_nav_ratio(double nAV, double rate)
        {
            // Example: Holding_amt 1000 with rate 0.9 gives 900; rate 0 takes Holding_amt_RMB as
            // it stands, even if it was never set (0.0).
            double value = rate == 0 ? Holding_amt_RMB : Holding_amt * rate;
            // The double quotient is cast to decimal; with nAV 20000 and value 900 the ratio is
            // 0.045, a fraction, not a percent. A nAV of 0 gives 0 instead of dividing; a negative
            // nAV is not checked and gives a negative ratio.
            Hold_nav_ratio = nAV == 0 ? 0 : (decimal)(value / nAV);
            // Always 0 whatever the inputs.
            return 0;
        }
    }
}

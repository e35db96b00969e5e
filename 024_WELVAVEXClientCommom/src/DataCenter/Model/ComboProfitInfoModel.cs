/*
 * A combo's buy and sell amounts for today, tagged with the product, asset account, exchange group
 * and combo code the row belongs to.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ComboProfitInfoModel
    {
        public int asset_acco_no { get; set; }
        public string combo_code { get; set; }
        public int exch_group_no { get; set; }
        public int pd_no { get; set; }
        public double today_buy_amt { get; set; }
        public double today_sell_amt { get; set; }
    }
}

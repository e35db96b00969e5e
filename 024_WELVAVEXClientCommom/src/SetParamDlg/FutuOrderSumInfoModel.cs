/*
 * Holds one futures order summary row: integer keys for product, account, exchange group,
 * operator, batch, direction and hedge type, the names shown beside them, and the ordered, struck,
 * withdrawn and wasted volumes with the struck amount.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class FutuOrderSumInfoModel
    {
        public int asset_acco_no { get; set; }
        public string Asset_account_name { get; set; }
        public string contrc_code { get; set; }
        public int contrc_dir { get; set; }
        public string Exch_group_name { get; set; }
        public int exch_group_no { get; set; }
        public int hedge_type { get; set; }
        public int opor_no { get; set; }
        public int order_batch_no { get; set; }
        public int order_dir { get; set; }
        public string order_oper_way { get; set; }
        /// <summary>
        /// Quantities and the amount are double, while every numbering key is int.
        /// </summary>
        public double order_qty { get; set; }
        public string order_sum_status { get; set; }
        public int pd_no { get; set; }
        public string Product_Name { get; set; }
        public double strike_amt { get; set; }
        public double strike_qty { get; set; }
        public double waste_qty { get; set; }
        public double wtdraw_qty { get; set; }
    }
}

/*
 * An order row with product, group, account, contract, direction and batch fields. Here
 * order_batch_no is a string, while ReqFunctdsecuL_4_15DTO sends it as an int.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FunctdfutuL_4_102Model
    {
        public int asset_acco_no { get; set; }
        public int contrc_code_no { get; set; }
        public int contrc_dir { get; set; }
        public int exch_group_no { get; set; }
        public string order_batch_no { get; set; }
        public int order_dir { get; set; }
        public int pd_no { get; set; }
        public dynamic row_id { get; set; }
        public dynamic strike_amt { get; set; }
    }
}

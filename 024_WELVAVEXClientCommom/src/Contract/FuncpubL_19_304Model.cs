/*
 * Declares eight settable properties: two matching sets of three ints, one with the futu_ prefix
 * and one with secu_, plus a string hedg_name and an unsigned 64-bit row_id.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncpubL_19_304Model
    {
        public int futu_asset_acco_no { get; set; }
        public int futu_exch_group_no { get; set; }
        public int futu_order_pd_no { get; set; }
        public string hedg_name { get; set; }
        public ulong row_id { get; set; }
        public int secu_asset_acco_no { get; set; }
        public int secu_exch_group_no { get; set; }
        public int secu_order_pd_no { get; set; }
    }
}

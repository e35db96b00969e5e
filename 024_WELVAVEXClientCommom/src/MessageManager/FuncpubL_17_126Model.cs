/*
 * A reply row for pubL.17.126 (function id from the class name): a basket's id, name, copies,
 * remaining copies, cash replacement amount and base-difference figures.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class FuncpubL_17_126Model
    {
        public double basket_base_diff { get; set; }
        public double basket_copies { get; set; }
        public ulong basket_id { get; set; }
        public string basket_name { get; set; }
        public double cash_replace_amt { get; set; }
        public double hedging_pankou { get; set; }
        public double name_base_diff { get; set; }
        public int record_batch_no { get; set; }
        public double remain_copies { get; set; }
        public double track_base_diff { get; set; }
    }
}

/*
 * Bundles one batch number, an operator id and a list of order batch numbers, with no logic of its
 * own.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class SelectedDirectRepaymentVoucherOrderSumArgs
    {
        public int Batch_no { get; set; }
        public int OperatorID { get; set; }
        public global::System.Collections.Generic.List<int> OrderBatchNos { get; set; }
    }
}

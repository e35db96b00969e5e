/*
 * Carries a batch number, an operator id and an IsReset flag, which default to 0, 0 and false.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class SelectedDirectReturnCommandExeOrderSumArgs
    {
        public int Batch_no { get; set; }
        public bool IsReset { get; set; }
        public int OperatorID { get; set; }
    }
}

/*
 * Carries a batch number and an operator ID, both dynamic and checked only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.LogHelper
{
    public partial class SelectedOrderCommandExeSumArgs
    {
        public dynamic Batch_no { get; set; }
        public dynamic OperatorID { get; set; }
    }
}

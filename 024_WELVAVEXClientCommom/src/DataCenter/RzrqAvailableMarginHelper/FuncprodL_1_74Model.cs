/*
 * A plain data row of two integer numbers, asset_acco_no and pass_no, with no logic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class FuncprodL_1_74Model
    {
        public int asset_acco_no { get; set; }
        public int pass_no { get; set; }
    }
}

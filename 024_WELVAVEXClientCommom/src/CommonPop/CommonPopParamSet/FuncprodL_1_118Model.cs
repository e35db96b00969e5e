/*
 * Carries a corrsp_id of any type and an order_frozen_amt held as a double.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.CommonPop.CommonPopParamSet
{
    public partial class FuncprodL_1_118Model
    {
        public dynamic corrsp_id { get; set; }
        public double order_frozen_amt { get; set; }
    }
}

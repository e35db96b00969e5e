/*
 * Carries a single field, last_price, held as a double.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class FuncpubL_1_74Model
    {
        public double last_price { get; set; }
    }
}

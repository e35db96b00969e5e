/*
 * A reply row for function 18_303, carrying a margin ratio as a double.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class FuncpubL_18_303Model
    {
        public double margin_ratio { get; set; }
    }
}

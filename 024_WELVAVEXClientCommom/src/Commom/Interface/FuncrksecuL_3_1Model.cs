/*
 * Pairs index_no, an int, with index_name, which is declared dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FuncrksecuL_3_1Model
    {
        public dynamic index_name { get; set; }
        public int index_no { get; set; }
    }
}

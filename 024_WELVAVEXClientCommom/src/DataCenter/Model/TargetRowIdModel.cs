/*
 * Holds one target row choice, TartegRowId, with its account, exchange group, product, combo code
 * and open date; positions list these in TargetRowIds.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class TargetRowIdModel
    {
        public int AssetAccoNo { get; set; }
        public string ComboCode { get; set; }
        public int ExchGroupNo { get; set; }
        public int OpenDate { get; set; }
        public int ProductNo { get; set; }
        public string TartegRowId { get; set; }
    }
}

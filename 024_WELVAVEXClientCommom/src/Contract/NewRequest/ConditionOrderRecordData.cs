using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// One condition order: its number and the account it is for.
    /// </summary>
    public partial class ConditionOrderRecordData
    {
        public string ProductName { get; set; }
        public int ProductNo { get; set; }
        public int AssetAccoNo { get; set; }
        public int ExchGroupNo { get; set; }
        public int OrderNo { get; set; }
    }
}

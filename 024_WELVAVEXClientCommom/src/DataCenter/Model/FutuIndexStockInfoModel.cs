using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>A constituent stock of an index (the index futures' index), as the futures center keeps it.</summary>
    public partial class FutuIndexStockInfoModel
    {
        public int index_no { get; set; }
        public string index_name { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}

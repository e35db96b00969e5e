// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FutuIndexStockInfoModel
    {
        public dynamic stock_code_no { get; set; }
    }
}

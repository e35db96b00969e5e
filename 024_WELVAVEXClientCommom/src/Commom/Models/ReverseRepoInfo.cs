// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Models
{
    public partial class ReverseRepoInfo
    {
        public dynamic ExchNo { get; set; }
        public double LastPrice { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
    }
}

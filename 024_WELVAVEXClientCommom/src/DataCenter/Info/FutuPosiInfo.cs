// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class FutuPosiInfo
    {
        public dynamic AssetAccoNo { get; set; }
        public long CanCloseQty { get; set; }
        public dynamic Code { get; set; }
        public dynamic CodeNo { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic HedgeType { get; set; }
        public dynamic LastPrice { get; set; }
        public dynamic LngshtType { get; set; }
        public dynamic ProductNo { get; set; }
    }
}

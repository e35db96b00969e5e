using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// A futures pre-order of PreFutuOrderDC (its server row, PendOrderLoads). Status codes as the
    /// pre-order screens read them: 1 not triggered, 2 executed, 3 cancelled, 4 triggered,
    /// 5 expired, 7 failed, 8 not running, 11 accepted, 12 executed as a condition order.
    /// </summary>
    public partial class PreFutuOrderData
    {
        /// <summary>The server's number of the pre-order (a grid row finds its record by it).</summary>
        public ulong PreOrderId { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic AssetAccountName { get; set; }
        public int BatchNo { get; set; }
        public dynamic Code { get; set; }
        public dynamic ContrcDir { get; set; }
        public dynamic ExchGroupName { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic OrderDir { get; set; }
        public dynamic OrderPrice { get; set; }
        public dynamic OrderQty { get; set; }
        public dynamic PreBeginDate { get; set; }
        public dynamic PreBeginTime { get; set; }
        public dynamic PreEndDate { get; set; }
        public dynamic PreEndTime { get; set; }
        public string PreOrderMultiParam { get; set; }
        public string PreOrderStatus { get; set; }
        public dynamic ProductName { get; set; }
        public dynamic ProductNo { get; set; }
    }
}

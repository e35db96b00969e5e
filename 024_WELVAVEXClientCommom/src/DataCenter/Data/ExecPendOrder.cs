using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>
    /// The execution state of the pending (conditional) orders, one NewPendOrderInfo per external
    /// number, as the switch execution screen sums them per command and the pend-order grid merges
    /// them into its rows. Start/Stop/CancelPendOrder/AgainSendPendOrder are the grid's (011)
    /// declarations, without behaviour here.
    /// </summary>
    public partial class ExecPendOrder
    {
        private readonly Dictionary<ulong, NewPendOrderInfo> infos = new Dictionary<ulong, NewPendOrderInfo>();

        public static ExecPendOrder Ins { get; set; } = new ExecPendOrder();

        /// <summary>The execution state of every pending order kept.</summary>
        public List<NewPendOrderInfo> GetAllPendOrderInfos()
        {
            lock (infos)
            {
                return infos.Values.ToList();
            }
        }

        /// <summary>The execution state of the pending order with this external number, or null.</summary>
        public NewPendOrderInfo GetPendOrderInfo(ulong externalNo)
        {
            lock (infos)
            {
                NewPendOrderInfo info;
                return infos.TryGetValue(externalNo, out info) ? info : null;
            }
        }

        public void Start(string[] operWayList) { }
        public void Stop(string[] operWayList) { }
        public void CancelPendOrder(ulong externalNo) { }
        public void CancelPendOrder(string[] operWayList) { }
        public void AgainSendPendOrder(ulong externalNo) { }
        public void AgainSendPendOrder(string[] operWayList) { }
    }
}

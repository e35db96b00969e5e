using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The average execution prices of the commands, kept under "batch no-command id" (a batch's
    /// row has command id 0, a single command's row batch no 0), as the command screens look
    /// them up. The screens that show them call Run when they open and StopRun when they close;
    /// the first Run reloads the rows (Refresh).
    /// </summary>
    public partial class CommandAvgPriceDC : KeyedDC<string, CommandAvgPriceData>
    {
        private int running;

        public CommandAvgPriceDC()
            : base(d => d.CommandBatchNo + "-" + d.CommandId)
        {
        }

        public static CommandAvgPriceDC Ins { get; set; } = new CommandAvgPriceDC();

        public void Run()
        {
            if (System.Threading.Interlocked.Increment(ref running) == 1)
            {
                Refresh();
            }
        }

        public void StopRun()
        {
            if (System.Threading.Interlocked.Decrement(ref running) < 0)
            {
                System.Threading.Interlocked.Exchange(ref running, 0);
            }
        }
    }
}

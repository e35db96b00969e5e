using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Keeps the traders the signed-in operator may see (AvailableTraders, filled by whoever loads
    /// them); GetAvailableTrader hands out a copy, so callers may enumerate it while it changes.
    /// </summary>
    public partial class DcManager
    {
        private static readonly DcManager instance = new DcManager();

        public static DcManager GetInstance() { return instance; }

        public List<AvailableTraderData> AvailableTraders { get; } = new List<AvailableTraderData>();

        public List<AvailableTraderData> GetAvailableTrader()
        {
            lock (AvailableTraders)
            {
                return new List<AvailableTraderData>(AvailableTraders);
            }
        }
    }

    /// <summary>A trader as the trader lists show it: its id, name and external id.</summary>
    public class AvailableTraderData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ExId { get; set; }
    }
}

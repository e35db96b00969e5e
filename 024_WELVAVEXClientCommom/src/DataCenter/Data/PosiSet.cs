using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>The kept stock positions of an account or of a code (AccountData.GetPosis, CodeData.GetPosis).</summary>
    public class PosiSet
    {
        private readonly List<StockPosiData> posis;

        public PosiSet(List<StockPosiData> posis)
        {
            this.posis = posis;
        }

        public List<StockPosiData> StockPosiList()
        {
            return posis;
        }
    }
}

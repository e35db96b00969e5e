using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// The condition orders (timed repayments) known to the client, one record per product, asset
    /// account and exchange group; the margin screens look an existing one up to update it.
    /// </summary>
    public partial class ConditionOrderRecordDC
    {
        public static ConditionOrderRecordDC Ins { get; } = new ConditionOrderRecordDC();

        public List<ConditionOrderRecordData> Records { get; } = new List<ConditionOrderRecordData>();

        public ConditionOrderRecordData Find(Func<ConditionOrderRecordData, bool> match)
        {
            lock (Records)
            {
                return Records.FirstOrDefault(match);
            }
        }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    public partial class ConditionOrderRecordData
    {
        public string ProductName { get; set; }
    }
}

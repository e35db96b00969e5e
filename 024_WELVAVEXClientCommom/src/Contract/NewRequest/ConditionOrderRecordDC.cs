// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    public partial class ConditionOrderRecordDC
    {
        public static dynamic Ins { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EntityEnum
{
    public partial class DealOperEntity
    {
        public static int FundMerge { get; set; }
    }
}

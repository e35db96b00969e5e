// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public partial class EnumTranDirect
    {
        public static int CollReturn { get; set; }
    }
}

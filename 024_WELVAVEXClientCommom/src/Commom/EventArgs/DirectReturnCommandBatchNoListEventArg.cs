// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class DirectReturnCommandBatchNoListEventArg
    {
        public global::System.Collections.Generic.List<int> BatchNoList { get; set; }
    }
}

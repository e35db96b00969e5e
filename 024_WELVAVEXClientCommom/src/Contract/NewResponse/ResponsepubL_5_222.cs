// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class ResponsepubL_5_222
    {
        public dynamic DataList { get; set; }
    }
}

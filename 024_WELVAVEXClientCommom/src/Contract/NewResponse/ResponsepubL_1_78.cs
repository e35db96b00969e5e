// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class ResponsepubL_1_78
    {
        public dynamic DataList { get; set; }
        public bool IsSuccess { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class RequestpubL_19_72
    {
        public RequestpubL_19_72(object commonDTO) { }
        public dynamic group_no { get; set; }
    }
}

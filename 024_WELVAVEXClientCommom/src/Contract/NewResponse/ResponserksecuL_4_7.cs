// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class ResponserksecuL_4_7
    {
        public dynamic DataList { get; set; }
    }
}

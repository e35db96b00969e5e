// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class ResponsetdsecuL_4_156
    {
        public bool IsSuccess { get; set; }
    }
}

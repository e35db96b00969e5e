// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class BaseResponse
    {
        public dynamic ErrorInfo { get; set; }
        public bool IsSuccess { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    public partial class BaseResponse
    {
        public dynamic ErrorCode { get; set; }
        public object ErrorInfo { get; set; }
        public bool IsSuccess { get; set; }
    }
}

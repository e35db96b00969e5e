/*
 * Outcome holder: IsSuccess starts false, and ErrorCode and ErrorInfo are null until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class ExecuteResult
    {
        public string ErrorCode { get; set; }
        public string ErrorInfo { get; set; }
        public bool IsSuccess { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// The outcome of a request that the screens send through CommServiceHelper: whether it
    /// succeeded, else the server's error number and text.
    /// </summary>
    public partial class BaseResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorInfo { get; set; }
        public bool IsSuccess { get; set; }

        /// <summary>The object the request carried in its OrigAttachObj, handed back with the reply.</summary>
        public object OrigAttachObj { get; set; }
    }
}

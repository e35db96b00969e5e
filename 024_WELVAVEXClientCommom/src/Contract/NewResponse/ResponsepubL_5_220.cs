using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponsepubL_5_220 : global::WELVAVEX.Client.Contract.BaseResponse
    {
    }
}

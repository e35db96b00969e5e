using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse).
    /// </summary>
    public partial class ResponsetdsecuL_3_86 : global::WELVAVEX.Client.Contract.BaseResponse
    {
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponsetdsecuL_11_11 : global::WELVAVEX.Client.Contract.BaseResponse
    {
    }
}

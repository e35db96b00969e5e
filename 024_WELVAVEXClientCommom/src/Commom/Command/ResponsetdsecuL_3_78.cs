using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponsetdsecuL_3_78 : global::WELVAVEX.Client.Contract.BaseResponse
    {
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponserksecuL_4_7 : global::WELVAVEX.Client.Contract.BaseResponse
    {
        public dynamic DataList { get; set; }
    }
}

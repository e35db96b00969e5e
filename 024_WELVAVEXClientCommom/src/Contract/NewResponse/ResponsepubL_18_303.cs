using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// The reply to pubL_18_303 (a futures contract's margin ratio for an asset account), as
    /// CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponsepubL_18_303 : global::WELVAVEX.Client.Contract.BaseResponse
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Model.FuncpubL_18_303Model> DataList { get; set; }
    }
}

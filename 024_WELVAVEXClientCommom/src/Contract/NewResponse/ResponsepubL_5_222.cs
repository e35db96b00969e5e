using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponsepubL_5_222 : global::WELVAVEX.Client.Contract.BaseResponse
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_5_222Model> DataList { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponsepubL_19_610 : global::WELVAVEX.Client.Contract.BaseResponse
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_610Model> DataList { get; set; }
    }
}

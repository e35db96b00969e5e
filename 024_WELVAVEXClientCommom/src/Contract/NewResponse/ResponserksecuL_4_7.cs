using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponserksecuL_4_7 : global::WELVAVEX.Client.Contract.BaseResponse
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncrksecuL_4_7Model> DataList { get; set; }
    }
}

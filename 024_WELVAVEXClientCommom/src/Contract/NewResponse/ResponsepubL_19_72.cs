// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class ResponsepubL_19_72
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.FuncpubL_19_72Model> DataList { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    public partial class ResponsetdsecuL_11_107
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.CommunicationCenter.FunctdsecuL_11_107Model> DataList { get; set; }
        public string ErrorInfo { get; set; }
        public bool IsSuccess { get; set; }
    }
}

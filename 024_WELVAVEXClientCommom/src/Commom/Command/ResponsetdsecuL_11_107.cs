using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    /// <summary>
    /// A reply as CommServiceHelper hands it to the sender: the outcome (BaseResponse) and the rows.
    /// </summary>
    public partial class ResponsetdsecuL_11_107 : global::WELVAVEX.Client.Contract.BaseResponse
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.CommunicationCenter.FunctdsecuL_11_107Model> DataList { get; set; }
    }
}

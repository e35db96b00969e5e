using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequestpubL_19_608 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsepubL_19_608>
    {
        public RequestpubL_19_608(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string group_name { get; set; }
        public int invest_group_no { get; set; }
        public int is_public { get; set; }
    }
}

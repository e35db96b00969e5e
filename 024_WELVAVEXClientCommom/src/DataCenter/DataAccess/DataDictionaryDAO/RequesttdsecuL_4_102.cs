using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DataAccess.DataDictionaryDAO
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_4_102 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsetdsecuL_4_102>
    {
        public RequesttdsecuL_4_102(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int begin_date { get; set; }
        public int end_date { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncrptL_4_106DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncrptL_4_106DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int qry_begin_date { get; set; }
        public int qry_end_date { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
    }
}

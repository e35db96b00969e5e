using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_407DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_19_407DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong row_id { get; set; }
    }
}

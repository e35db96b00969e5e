using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// A pending order's new state (ExecPendOrder: cancelled, or its order sent or refused), kept by
    /// the server under its external number. The function id is chosen here: no code names one.
    /// The reply is the changed pending order (FunctdsecuL_4_111Model).
    /// </summary>
    public class ReqFunctdsecuL_4_17DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_4_17DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong external_no { get; set; }
        public string pend_order_status { get; set; }
        public string order_status { get; set; }
        public ulong order_id { get; set; }
        public double wtdraw_qty { get; set; }
    }
}

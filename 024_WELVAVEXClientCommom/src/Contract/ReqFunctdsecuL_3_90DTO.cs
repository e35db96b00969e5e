using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// The command backfill ("指令补录", OrderConvertCommandViewModel, LDOrderConvertCommandHintViewModel):
    /// a traded order or finished strategy recorded as a command of the same account, code,
    /// direction, quantity and price. Function id tdsecuL.3.90 chosen here (no code states one);
    /// the reply carries the new command number in comm_id.
    /// </summary>
    public partial class ReqFunctdsecuL_3_90DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_3_90DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int order_date { get; set; }
        public ulong order_id { get; set; }
        public ulong strategy_id { get; set; }
        public int batch_no { get; set; }
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public string stock_code { get; set; }
        public int comm_dir { get; set; }
        public double comm_qty { get; set; }
        public double comm_limit_price { get; set; }
        public double comm_amt { get; set; }
    }
}

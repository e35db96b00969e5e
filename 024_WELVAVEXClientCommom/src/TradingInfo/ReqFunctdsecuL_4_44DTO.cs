/*
 * Unlike ReqFunctdsecuL_3_89DTO, most of this request's per-order fields are string members ending
 * in _str: codes, exchange numbers, directions, price types, prices, quantities, command numbers
 * and combo position ids. The caller formats each of these as text. Account, exchange group, combo
 * code, copies, batch number and operation way stay single members.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_4_44DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_4_44DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic asset_acco_no { get; set; }
        public dynamic combo_code { get; set; }
        public double combo_copies { get; set; }
        public string combo_posi_id_str { get; set; }
        public string comm_id_str { get; set; }
        public dynamic exch_group_no { get; set; }
        public string exch_no_str { get; set; }
        public dynamic order_batch_no { get; set; }
        public string order_dir_str { get; set; }
        public string order_oper_way { get; set; }
        public string order_price_str { get; set; }
        public string order_qty_str { get; set; }
        public string price_type_str { get; set; }
        public string stock_code_str { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class StockModifyCommandInfo
    {
        public StockModifyCommandInfo(global::WELVAVEX.Client.TradingInfo.StockCommandInfo stockOrder, global::System.Action<global::WELVAVEX.Client.TradingInfo.StockModifyCommandInfo> changeOthersPrice) { }
        public dynamic Batch_no { get; set; }
        public dynamic Comm_Remark_Info { get; set; }
        public int Command_begin_date { get; set; }
        public int Command_begin_time { get; set; }
        public dynamic Command_date { get; set; }
        public dynamic Command_dir { get; set; }
        public dynamic Command_end_date { get; set; }
        public dynamic Command_end_time { get; set; }
        public dynamic Command_id { get; set; }
        public dynamic Command_time { get; set; }
        public int Exchange_no { get; set; }
        public bool IsChangeOthers { get; set; }
        public int MinUnit { get; set; }
        public dynamic NewBeginDate { get; set; }
        public dynamic NewBeginTime { get; set; }
        public double NewCommandVolume { get; set; }
        public dynamic NewEndDate { get; set; }
        public dynamic NewEndTime { get; set; }
        public double NewLimitPrice { get; set; }
        public dynamic OperatorID { get; set; }
        public string OrderMsg { get; set; }
        public dynamic ReturnFlag { get; set; }
        public dynamic StockCode { get; set; }
        public int ValueChangeUnit { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class PositionInfo
    {
        public PositionInfo(object pm) { }
        public dynamic AssetAccoNo { get; set; }
        public double CanCloseVolume { get; set; }
        public long CommandCanCloseVolume { get; set; }
        public long CommandTodayCanCloseVolume { get; set; }
        public long CommandYesterdayCanCloseVolume { get; set; }
        public dynamic Contract_code_no { get; set; }
        public dynamic Curr_Open_amount { get; set; }
        public double Current_qty { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic Exchange_no { get; set; }
        public dynamic HedgeFlag { get; set; }
        public dynamic Holding_amt { get; set; }
        public string InstrumentId { get; set; }
        public dynamic Last_price { get; set; }
        public double Margin { get; set; }
        public dynamic OpenAmount { get; set; }
        public dynamic OpenAvgPrice { get; set; }
        public int PosiDirection { get; set; }
        public dynamic PositionProfitByDate { get; set; }
        public double Pre_execution_capture_qty { get; set; }
        public dynamic Pre_settle_price { get; set; }
        public long TodayCanCloseVolume { get; set; }
        public double TotalVolume { get; set; }
        public dynamic VolumeMultiple { get; set; }
        public long YesterdayCanCloseVolume { get; set; }
        public void Update(object findItem) { }
    }
}

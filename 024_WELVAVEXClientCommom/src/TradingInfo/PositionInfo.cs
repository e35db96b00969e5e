using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A futures position as the position grids and order screens show it, made from and
    /// refreshed by the data center's position record: the members of the same name, the
    /// contract code as InstrumentId, the long/short type as PosiDirection, the current quantity
    /// as TotalVolume, the opening amount as OpenAmount, and what may still be ordered (closed)
    /// against it as CanCloseVolume, what may still be commanded as CommandCanCloseVolume.
    /// </summary>
    public partial class PositionInfo
    {
        public PositionInfo()
        {
        }

        public PositionInfo(object pm)
        {
            Update(pm);
        }

        public dynamic AssetAccoNo { get; set; }
        public long CanCloseVolume { get; set; }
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

        public void Update(object findItem)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(findItem, this);
            global::WELVAVEX.Client.DataCenter.PositionInfoModel record = findItem as global::WELVAVEX.Client.DataCenter.PositionInfoModel;
            if (record == null)
            {
                return;
            }
            InstrumentId = record.Contract_code;
            PosiDirection = record.Longshort_type;
            TotalVolume = record.Current_qty;
            OpenAmount = record.Open_amount;
            CanCloseVolume = (long)record.Order_available_qty;
            CommandCanCloseVolume = (long)record.Command_available_qty;
        }
    }
}

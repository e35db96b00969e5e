using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A command as the command grids show it. Made from, or refreshed by, a command record (the
    /// data center's StockCommandInfoModel or FutuCommandInfoModel, or another command row): every
    /// member of the record under the same name.
    /// </summary>
    public partial class StockCommandInfo
    {
        public StockCommandInfo() { }

        public StockCommandInfo(object item)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(item, this);
        }

        public dynamic AccoConcatInfo { get; set; }
        public dynamic AssetAccoName { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public int Avg_Execution_amt { get; set; }
        public long Batch_no { get; set; }
        public dynamic Bond_accr_intrst { get; set; }
        public long CalcelQty { get; set; }
        public dynamic Cancel_qty { get; set; }
        public string ComboCode { get; set; }
        public dynamic Comm_appr_status { get; set; }
        public dynamic Comm_comple_flag { get; set; }
        public string Comm_Remark_Info { get; set; }
        public double Command_amt { get; set; }
        public int Command_begin_date { get; set; }
        public int Command_begin_time { get; set; }
        public dynamic Command_complete_date { get; set; }
        public dynamic Command_complete_time { get; set; }
        public int Command_dir { get; set; }
        public int Command_end_date { get; set; }
        public int Command_end_time { get; set; }
        public int Command_executor { get; set; }
        public dynamic Command_executor_name { get; set; }
        public ulong Command_id { get; set; }
        public string Command_oper_way { get; set; }
        public int Command_operator { get; set; }
        public long Command_qty { get; set; }
        public string Command_status { get; set; }
        public dynamic CommandidList { get; set; }
        public string CommandMsg { get; set; }
        public dynamic CommandQty { get; set; }
        public dynamic DealRatio { get; set; }
        public string Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public string Exchange_name { get; set; }
        public int Exchange_no { get; set; }
        public dynamic ExchGroupName { get; set; }
        public dynamic Execution_amt { get; set; }
        public double Execution_price { get; set; }
        public double Execution_qty { get; set; }
        public string Execution_status { get; set; }
        public dynamic ExecutionQty { get; set; }
        public int Exter_comm_flag { get; set; }
        public dynamic Frozen_amt { get; set; }
        public bool HideCommand { get; set; }
        public dynamic IncompleteQty { get; set; }
        public bool IsChangeOthers { get; set; }
        public double Limit_price { get; set; }
        public double LimitActualPrice { get; set; }
        public double MarginCalcelQty { get; set; }
        public dynamic MarginCancel_qty { get; set; }
        public dynamic MarginCommand_qty { get; set; }
        public dynamic MarginOrder_qty { get; set; }
        public dynamic MinUnit { get; set; }
        public dynamic ModifyCommand_qty { get; set; }
        public dynamic ModifyLimit_price { get; set; }
        public int NeedSend { get; set; }
        public int NewBeginDate { get; set; }
        public int NewBeginTime { get; set; }
        public dynamic NewEndDate { get; set; }
        public int NewEndTime { get; set; }
        public dynamic NewLimitPrice { get; set; }
        public dynamic OperatorID { get; set; }
        public double Order_qty { get; set; }
        public dynamic Precision { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public dynamic ProductName { get; set; }
        public string Qty_Unit { get; set; }
        public dynamic Remark_Info { get; set; }
        public dynamic sendId { get; set; }
        public dynamic Step_price { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public string StockName { get; set; }
        public dynamic StockType { get; set; }
        public dynamic Str_Temp { get; set; }
        public double Strategy_capt_qty { get; set; }
        public double Strategy_order_qty { get; set; }
        public event global::System.Action<global::WELVAVEX.Client.TradingInfo.StockCommandInfo, bool> OnIsSelectedChanged;
        public void DoCommand(global::System.Action<bool, object> afterCommand) { }
        public void DoModifyRemark(global::System.Action<bool, object> action) { }
        public void DoRead() { }
        public void GetIsHideCommandByRemakInfo() { }
        public void UpdateCommandAnaly(double askAvgPrice1, double askAvgPrice2, double askAvgPrice3, ulong askExecQty, ulong askExecQty1, ulong askExecQty2, ulong askExecQty3, ulong askExecQty4, ulong askExecQty5, ulong askExecQty6) { }
        public void SetIsSelect(bool arg0) { }

        public virtual void Update(global::WELVAVEX.Client.DataCenter.StockCommandInfoModel newInfo)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(newInfo, this);
        }

        public void Update(global::WELVAVEX.Client.DataCenter.FutuCommandInfoModel newInfo)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(newInfo, this);
        }
    }
}

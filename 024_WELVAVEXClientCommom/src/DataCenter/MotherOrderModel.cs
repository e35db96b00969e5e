/*
 * Holds one strategy row for the strategy grids and offers three ways to fill it. Copy takes every
 * public read-write property declared on this class from another row by reflection.
 * Create(StrategyData) maps a strategy record field by field, taking product, asset account and
 * exchange group names from AccountDC and code details from the record's CodeData.
 * Create(FunctdsecuL_11_107Model) copies the same-named members of a query row. Several values are
 * held twice under different names and types, such as strategy_id and StrategyId.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class MotherOrderModel
    {
        public dynamic Acco_concat_info { get; set; }
        public dynamic asset_acco_no { get; set; }
        public dynamic comm_opor { get; set; }
        public dynamic exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic Exchange_name { get; set; }
        public int long_curr_qty { get; set; }
        public int OperatorID { get; set; }
        public int opor_no { get; set; }
        public dynamic order_batch_no { get; set; }
        public string OrderMsg { get; set; }
        public int orig_strategy_id { get; set; }
        public int over_night_qty { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic remark_info { get; set; }
        public bool ReturnFlag { get; set; }
        public dynamic SendId { get; set; }
        public int short_curr_qty { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic stock_code_no { get; set; }
        public dynamic strategy_amt { get; set; }
        public dynamic strategy_date { get; set; }
        public int strategy_dir { get; set; }
        public string strategy_exec_broker { get; set; }
        public dynamic strategy_fail_qty { get; set; }
        public ulong strategy_id { get; set; }
        public string strategy_oper_way { get; set; }
        public int strategy_qty { get; set; }
        public string strategy_status { get; set; }
        public int strategy_valid_type { get; set; }
        public dynamic strategy_wtdraw_qty { get; set; }
        public int StrategyBatchNo { get; set; }
        public string StrategyId { get; set; }
        public dynamic StrategySumStatus { get; set; }
        public dynamic T0_strategy_dir { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
        public dynamic TargetStrategyParam { get; set; }
        public dynamic stock_name { get; set; }
        public dynamic pd_name { get; set; }
        public dynamic asset_acco_name { get; set; }
        public dynamic exch_group_name { get; set; }
        public long strike_qty { get; set; }

        /// <summary>
        /// Takes another row's values (every member of this row type; the selection stays as it
        /// is): a copy of a kept row, or a pushed change written onto the row a grid shows.
        /// </summary>
        public void Copy(global::WELVAVEX.Client.DataCenter.MotherOrderModel item)
        {
            // A null source leaves the row unchanged.
            if (item == null)
            {
                return;
            }
            // DeclaredOnly limits the loop to properties declared on MotherOrderModel itself, so
            // members that a derived class adds are not copied, even when both rows are of that
            // class.
            foreach (var p in typeof(MotherOrderModel).GetProperties(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.DeclaredOnly))
            {
                // Skips indexers and properties lacking a getter or a setter, which the
                // parameterless GetValue and SetValue calls below could not serve.
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    // Each value is assigned as is, so a reference-type value ends up shared by
                    // both rows rather than cloned.
                    p.SetValue(this, p.GetValue(item, null), null);
                }
            }
        }

        /// <summary>
        /// Fills a strategy grid's row from a strategy record (StrategyDC): its id, operator,
        /// product, asset account and exchange group with their names, code and name, direction,
        /// quantities ordered, traded and withdrawn, status, batches, operation way, broker and
        /// target strategy.
        /// </summary>
        public override void Create(global::WELVAVEX.Client.DataCenter.Data.StrategyData d)
        {
            // A null record leaves every field as it was.
            if (d == null)
            {
                return;
            }
            // The numeric id goes to strategy_id and its text to StrategyId; e.g. 1234 becomes
            // "1234".
            strategy_id = d.StrategyId;
            StrategyId = d.StrategyId.ToString();
            // The operator number fills three fields: opor_no, comm_opor and OperatorID.
            opor_no = d.OperatorNo;
            comm_opor = d.OperatorNo;
            OperatorID = d.OperatorNo;
            orig_strategy_id = d.OrigStrategyId;
            pd_no = d.ProductNo;
            asset_acco_no = d.AssetAccoNo;
            exch_group_no = d.ExchGroupNo;
            // Names are looked up at fill time, so a later change in AccountDC shows only after
            // Create runs again.
            pd_name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetProductName(d.ProductNo);
            asset_acco_name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetAssetName(d.AssetAccoNo);
            exch_group_name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetExchGroupName(d.ExchGroupNo);
            // A null ExchNo becomes 0 before the conversion to int.
            exch_no = Convert.ToInt32((object)d.ExchNo ?? 0);
            stock_code = d.StockCode;
            // Code number, name and exchange name are set only from a CodeData that has CodeInfo;
            // otherwise they keep their earlier values.
            var code = d.Code as global::WELVAVEX.Client.DataCenter.Data.CodeData;
            if (code != null && code.CodeInfo != null)
            {
                stock_code_no = code.CodeInfo.CodeNo;
                stock_name = code.CodeInfo.Name;
                Exchange_name = code.CodeInfo.ExchangeName;
            }
            // StrategyDir is used unless it is 0, in which case Dir is used; e.g. StrategyDir 0
            // and Dir 2 give 2.
            strategy_dir = d.StrategyDir != 0 ? d.StrategyDir : d.Dir;
            strategy_qty = (int)d.StrategyQty;
            strike_qty = d.ExecutionQty;
            strategy_wtdraw_qty = d.StrategyWtdrawQty;
            strategy_fail_qty = d.StrategyFaildQty;
            strategy_status = d.StrategyStatus;
            strategy_date = d.StrategyDate;
            StrategyBatchNo = d.StrategyBatchNo;
            // OrderBatchNo is used unless it is 0, in which case BatchNo is used; e.g. 0 and 15
            // give 15.
            order_batch_no = d.OrderBatchNo != 0 ? d.OrderBatchNo : d.BatchNo;
            strategy_oper_way = d.StrategyOperWay;
            strategy_exec_broker = d.StrategyExecBroker;
            target_strategy_type = d.TargetStrategyType;
            // The parameter is stored as its ToString text in both target_strategy_param and
            // TargetStrategyParam; a null stays null.
            target_strategy_param = d.TargetStrategyParam == null ? null : d.TargetStrategyParam.ToString();
            TargetStrategyParam = target_strategy_param;
        }

        /// <summary>Fills a new row from a strategy query row (every member under the same name).</summary>
        public void Create(global::WELVAVEX.Client.DataCenter.CommunicationCenter.FunctdsecuL_11_107Model row)
        {
            // Unlike the other Create, nothing is looked up here: names such as pd_name and
            // stock_name are filled only if the query row has members of those names.
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(row, this);
        }

        public void SetPosiNav() { }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ModifyStrategyModel
    {
        /// <summary>
        /// A strategy grid's operation row made from a loaded strategy (StrategyData): its id,
        /// status, accounts, code, quantities, batch, broker and target strategy; arg1 is true for
        /// a cancel-and-refill, false for a refill or a reversal.
        /// </summary>
        public ModifyStrategyModel(object item, object arg1)
        {
            var d = item as StrategyData;
            if (d == null)
            {
                return;
            }
            Strategy = d;
            StrategyId = d.StrategyId;
            strategy_status = d.StrategyStatus;
            pd_no = d.ProductNo;
            asset_acco_no = d.AssetAccoNo;
            exch_group_no = d.ExchGroupNo;
            exch_no = d.ExchNo;
            stock_code = d.StockCode;
            StrategyQty = d.StrategyQty;
            strike_qty = d.ExecutionQty;
            StrategyBatchNo = d.StrategyBatchNo;
            strategy_exec_broker = d.StrategyExecBroker;
            target_strategy_type = d.TargetStrategyType;
            Dir = d.StrategyDir != 0 ? d.StrategyDir : d.Dir;
            IsCancelAndSupplement = arg1 is bool && (bool)arg1;
        }

        /// <summary>The direction the strategy goes in (1 buy, 2 sell); a reversal turns it.</summary>
        public int Dir { get; set; }

        /// <summary>A reversal's quantity (StrategyOppositeViewModel).</summary>
        public double NewOrderVolume { get; set; }

        /// <summary>The loaded strategy this row was made from.</summary>
        public StrategyData Strategy { get; set; }

        public bool IsCancelAndSupplement { get; set; }
        public string strategy_status { get; set; }
        /// <summary>A strategy grid's refill row made from a strategy record of an earlier day (tdsecuL.11.107).</summary>
        public ModifyStrategyModel(global::WELVAVEX.Client.DataCenter.CommunicationCenter.FunctdsecuL_11_107Model item)
        {
            StrategyId = item.strategy_id;
            pd_no = item.pd_no;
            asset_acco_no = item.asset_acco_no;
            exch_group_no = item.exch_group_no;
            exch_no = item.exch_no;
            stock_code = item.stock_code;
            StrategyQty = item.strategy_qty;
            strike_qty = item.strike_qty;
            StrategyBatchNo = item.strategy_batch_no;
        }
        public dynamic Acco_concat_info { get; set; }
        public dynamic asset_acco_no { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public bool IsEnableChangeRate { get; set; }
        public bool IsPriceTypeEnable { get; set; }
        public bool IsShowBANDE { get; set; }
        public bool IsTimeTypeEnable { get; set; }
        public string OrderMsg { get; set; }
        public dynamic pd_no { get; set; }
        public int price_type { get; set; }
        public global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo PriceType { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> PriceTypes { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo>();
        public dynamic stock_code { get; set; }
        public dynamic strategy_exec_broker { get; set; }
        public dynamic StrategyBatchNo { get; set; }
        public ulong StrategyId { get; set; }
        public dynamic StrategyQty { get; set; }
        public dynamic StrategyType { get; set; }
        public dynamic strike_qty { get; set; }
        public string target_strategy_type { get; set; }
        public global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo TimeTypeInfo { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> TimeTypeInfos { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo>();
    }
}

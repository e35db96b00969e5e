using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public partial class StrategyOppositeViewModel : global::WELVAVEX.Client.TradingInfo.BaseOrderHintViewModel
    {
        private readonly bool byStrike;
        private global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> newOrders = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>();

        /// <summary>
        /// The strategy grids' confirmation of a reversal: each row becomes a new strategy in the
        /// other direction, of the strategy's quantity, or of its traded quantity when arg1 (the
        /// strike reversal) is set; rows with nothing to reverse drop out. OK/Cancel closes with
        /// the answer; GetNewOrderInfo gives the new strategies' rows.
        /// </summary>
        public StrategyOppositeViewModel(int ishk) : this(ishk, false) { }
        public StrategyOppositeViewModel(int ishk, bool arg1)
        {
            byStrike = arg1;
        }
        /// <summary>The dialog's title, as the caller sets it.</summary>
        public string Header
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }
        /// <summary>The new strategies' rows the dialog lists.</summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> NewOrders
        {
            get { return newOrders; }
        }

        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> GetNewOrderInfo()
        {
            return newOrders;
        }

        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> operateList)
        {
            newOrders = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>();
            foreach (var row in operateList)
            {
                row.NewOrderVolume = Convert.ToDouble((object)(byStrike ? row.strike_qty : row.StrategyQty) ?? 0);
                if (row.NewOrderVolume <= 0)
                {
                    continue;
                }
                row.Dir = row.Dir == 1 ? 2 : 1;
                newOrders.Add(row);
            }
        }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public partial class StrategyModifyViewModel : global::WELVAVEX.Client.TradingInfo.BaseOrderHintViewModel
    {
        /// <summary>
        /// The strategy grids' confirmation of a refill or cancel-and-refill: it shows the rows,
        /// all chosen; OK/Cancel closes with the answer; GetNewOrderInfo gives the chosen rows with
        /// the values set on them, which the screen turns into strategies.
        /// </summary>
        public StrategyModifyViewModel(int ishk, bool arg1) { }
        /// <summary>The dialog's title, as the caller sets it.</summary>
        public string Header
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> Infos { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>();
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> SelectedItems { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>();
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> GetNewOrderInfo()
        {
            return new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>(SelectedItems);
        }

        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> operateList, bool arg1, bool arg2, bool arg3)
        {
            ShowOrderInfoRsps(operateList, arg1, arg2);
        }

        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> sendStrategyOptInfos, bool arg1, bool isHis)
        {
            Infos = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>(sendStrategyOptInfos);
            SelectedItems = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>(sendStrategyOptInfos);
        }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A pre-order (条件单) as the pre-order screens build it and the confirm dialog sends it, with
    /// the pre-order price types (pre_price_type) its dialog offers.
    /// </summary>
    public partial class PreOrderInfo
    {
        private static readonly string[] Levels = { "一", "二", "三", "四", "五" };

        public PreOrderInfo(bool isSHKC, bool isCredit)
            : this(isSHKC, isCredit, false, null, false)
        {
        }

        /// <summary>
        /// OrderPriceTypeInfos: the price types a pre-order's price is taken from, numbered as the
        /// switch screens turn an order's price type into one (SwitchOrderBaseViewModel.GetPriceType):
        /// last 1, average 2, previous close 3, the limits 4 and 5, buy levels 11–15, sell levels
        /// 21–25. A Hong Kong connect order (isOTC) takes only the first level and no limits, a
        /// bond (isBond) no limits. The first is selected.
        /// </summary>
        public PreOrderInfo(bool isOTC, bool isBond, bool arg2, object arg3, bool arg4)
        {
            OrderPriceTypeInfos.Add(new global::WELVAVEX.Client.DataCenter.DC.PreParamModel("最新价", 1));
            OrderPriceTypeInfos.Add(new global::WELVAVEX.Client.DataCenter.DC.PreParamModel("均价", 2));
            OrderPriceTypeInfos.Add(new global::WELVAVEX.Client.DataCenter.DC.PreParamModel("昨收价", 3));
            if (!isOTC && !isBond)
            {
                OrderPriceTypeInfos.Add(new global::WELVAVEX.Client.DataCenter.DC.PreParamModel("涨停价", 4));
                OrderPriceTypeInfos.Add(new global::WELVAVEX.Client.DataCenter.DC.PreParamModel("跌停价", 5));
            }
            int levels = isOTC ? 1 : Levels.Length;
            for (int i = 0; i < levels; i++)
            {
                OrderPriceTypeInfos.Add(new global::WELVAVEX.Client.DataCenter.DC.PreParamModel("买" + Levels[i] + "价", 11 + i));
            }
            for (int i = 0; i < levels; i++)
            {
                OrderPriceTypeInfos.Add(new global::WELVAVEX.Client.DataCenter.DC.PreParamModel("卖" + Levels[i] + "价", 21 + i));
            }
            SelectedOrderPriceType = OrderPriceTypeInfos[0];
        }

        public PreOrderInfo() { }
        public dynamic asset_acco_no { get; set; }
        public dynamic AssetAccoName { get; set; }
        public dynamic combo_code { get; set; }
        public int comm_batch_no { get; set; }
        public ulong comm_id { get; set; }
        public dynamic comm_opor { get; set; }
        public string contrc_code { get; set; }
        public int contrc_dir { get; set; }
        public dynamic contrc_name { get; set; }
        public dynamic Exch_Group_Name { get; set; }
        public dynamic exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic Exchange_name { get; set; }
        public object hedge_type { get; set; }
        public int is_strategy_pre { get; set; }
        public double OffsetMinUnit { get; set; }
        public string order_oper_way { get; set; }
        public int OrderDirection { get; set; }
        public string OrderMsg { get; set; }
        public double OrderPrice { get; set; }
        public double OrderPriceMinUnit { get; set; }
        public double OrderPriceOffset { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.DC.PreParamModel> OrderPriceTypeInfos { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.DC.PreParamModel>();
        public long OrderVolume { get; set; }
        public dynamic OStrategyPriceType { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic PosiQty { get; set; }
        public ulong pre_batch_no { get; set; }
        public int price_type { get; set; }
        public dynamic Product_Name { get; set; }
        public global::WELVAVEX.Client.DataCenter.DC.PreParamModel SelectedOrderPriceType { get; set; }
        public int SendId { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
        public int strategy_batch_no { get; set; }
        public dynamic strategy_exec_broker { get; set; }
        public dynamic strategy_exec_kind { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
        public dynamic UnitQty { get; set; }
        public dynamic VolumeDecimal { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class FilterData
    {
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData _1ST { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData _2ND { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData AccoGroupNo { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Account { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData AccountCode { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData AccountFilterType { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData AccountUser { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData All { get; set; }
        public static dynamic ALL { get; set; }
        public static dynamic AllData { get; set; }
        public static dynamic AllHKRateData { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData AllTypes { get; set; }
        public static dynamic AssetNo { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData ByDay { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData ByPD { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData BySelectPluginView { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Caption { get; set; }
        public static dynamic ClearSystem { get; set; }
        public static dynamic ClientCenter_SelectStockChanged { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData ClientID { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData CommBrokerCod { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData CurrentDeskRecords { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData CurrentOperator { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData CurrentUserData { get; set; }
        public static dynamic DataChanged { get; set; }
        public static dynamic Dircet { get; set; }
        public global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Empty { get; set; }
        public static dynamic EmptyFilter { get; set; }
        public static dynamic Event { get; set; }
        public static dynamic ExchangeNo { get; set; }
        public static dynamic ExchGroup { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FilterByProductNoNotEqualZero { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FilterByUser { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FilterCompact { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FilterData_User { get; set; }
        public static dynamic FilterDataCurr { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FilterExecData { get; set; }
        public static dynamic FilterNone { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FilterOrderData { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FilterStockCompact { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData FLAG_FILTER { get; set; }
        public static dynamic Futu { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData GRIDSAVEDATA_CURRACCOUNT { get; set; }
        public static dynamic HKRatio { get; set; }
        public static dynamic InitAll { get; set; }
        public static dynamic NoFilter { get; set; }
        public static dynamic None { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData NONE { get; set; }
        public static dynamic Not_Second_Board { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData ON_COMMAND { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData One { get; set; }
        public static dynamic OnlyLatest { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Operator { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData OperWayList { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Order { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData ORDER_APART_ADAPTER { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData orderID { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData OrderPlugInFilter { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Owner { get; set; }
        public static dynamic PluginID { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Private { get; set; }
        public static dynamic Program { get; set; }
        public static dynamic PUBLIC_PRIVATE { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData RepeatChangeData { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData RequestAll { get; set; }
        public static dynamic Res { get; set; }
        public static dynamic RiskOrderFilter { get; set; }
        public static dynamic RunningData { get; set; }
        public static dynamic Secu { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData SelectedProduct { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Stock { get; set; }
        public static dynamic StockPosi { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData STRATEGY_INDEPENDENT { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData TradeUnit { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData Two { get; set; }
        public static dynamic UserID { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData 分市场过滤 { get; set; }
        public static global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData 分账户分市场过滤 { get; set; }
        public static dynamic 组合 { get; set; }
    }
}

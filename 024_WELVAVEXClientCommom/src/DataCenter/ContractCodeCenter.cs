// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ContractCodeCenter
    {
        public static dynamic ContractCodeInfos { get; set; }
        public static dynamic StockCodeInfos { get; set; }
        public static event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.BondCodeInfo>> OnBondCodeInfoRecevied;
        public static event global::System.Action<bool, string> OnRecevied;
        public static dynamic GetAllNewStockInfo() { return default; }
        public static double GetLimitMaxPrice(global::WELVAVEX.Client.DataCenter.StockRealTime realTimeData) { return default; }
        public static double GetLimitMinPrice(global::WELVAVEX.Client.DataCenter.StockRealTime realTimeData) { return default; }
        public static double GetQuotationPrice(bool arg0, int buyPriceType, int sellPriceType, object marketData) { return default; }
        public static double GetQutationPriceByPriceType(int pricetype, global::LDsdkDefineEx.StockLevelRealTimeData stockData, int exch_no) { return default; }
        public static double GetStockStep(int priceDecimal) { return default; }
        public static void Init() { }
        public static void InitAfterLogin() { }
        public static bool IsSTARMarketCode(object exchangeNo, object stockCode) { return default; }
        public static bool IsSTARTSZGEMMarketCode(object exchangeNo, object stockCode) { return default; }
        public static void QueryBondCodeInfo() { }
    }
}

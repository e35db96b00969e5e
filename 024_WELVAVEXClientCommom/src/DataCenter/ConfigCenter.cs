// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ConfigCenter
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_306Model> AlgorithmTypeInfo { get; set; }
        public static dynamic BREAK_CHAR { get; set; }
        public bool CanOrderOrther { get; set; }
        public dynamic Co_comm_appr_oper { get; set; }
        public dynamic ConfigModels { get; set; }
        public static string CONVERTTOHIDE_CHAR { get; set; }
        public dynamic GridFieldModels { get; set; }
        public dynamic GridViewReflashTS { get; set; }
        public static global::WELVAVEX.Client.DataCenter.ConfigCenter Instance { get; set; }
        public bool IsPriceTypeVisiable { get; set; }
        public bool IsShowOrther { get; set; }
        public bool IsShowOtherCommand { get; set; }
        public bool IsShowPriceType { get; set; }
        public bool IsShowSplitLevelsOrder { get; set; }
        public bool IsShowSplitOrder { get; set; }
        public ulong MAX_INDEX_VALUE { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_309Model> OrganStrategyAuthInfo { get; set; }
        public static string RESULT_FIRST { get; set; }
        public static string RESULT_SECOND { get; set; }
        public static global::WELVAVEX.Client.DataCenter.ConfigType StockGroupOutConfigSetting { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.Commom.Data.FuncpubL_3_323Model> StrategyAllowTypeInfos { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model> StrategyCodeInfo { get; set; }
        public bool UseNewDc { get; set; }
        public event global::System.Action<bool, string> OnRecevied;
        public string GetAccountBuyDiviConfigStr() { return default; }
        public string GetAccountConfigStr() { return default; }
        public dynamic GetAccountDefaultOper(string arg0) { return default; }
        public string GetAccountDiviConfigStr() { return default; }
        public ulong GetAccountIndex(object acct, int arg1, string accountKey) { return default; }
        public string GetAccountSellDiviConfigStr() { return default; }
        public string GetAccountTargetBuyDiviConfigStr() { return default; }
        public string GetAccountTargetDiviConfigStr() { return default; }
        public string GetAccountTargetSellDiviConfigStr() { return default; }
        public bool GetConfigBool(global::WELVAVEX.Client.DataCenter.ConfigType docCommandApprSum, object arg1, bool arg2) { return default; }
        public bool GetConfigBool(global::WELVAVEX.Client.DataCenter.ConfigType multiCommandInputParams, string arg1) { return default; }
        public decimal GetConfigDecimal(global::WELVAVEX.Client.DataCenter.ConfigType strategyParam, string arg1, decimal arg2) { return default; }
        public double? GetConfigDouble(object funcSwitch, object arg1, double arg2) { return default; }
        public double GetConfigDouble(object accoMgrPage, string arg1) { return default; }
        public global::WELVAVEX.Client.Commom.Enums.DelegationQtyEnum GetConfigEnum<T>(global::WELVAVEX.Client.DataCenter.ConfigType strategyParam, string arg1, object 固定数量) { return default; }
        public T GetConfigEnum<T>(object plugin, string arg1) { return default; }
        public int GetConfigInt(object configType, string arg1, int arg2) { return default; }
        public int GetConfigInt(global::WELVAVEX.Client.DataCenter.ConfigType switchInStock, string arg1) { return default; }
        public string GetConfigStr(global::WELVAVEX.Client.DataCenter.ConfigType configType, object arg1) { return default; }
        public int GetLastTradingDay(ref bool isYesterday) { return default; }
        public global::System.Collections.Generic.IEnumerable<global::System.DateTime> GetNoTradeDateInfos(int arg0) { return default; }
        public static dynamic GetOrderFee(object assetAccoNo, object exchangeNo, object stockCode, int arg3, double qty, double arg5, int arg6) { return default; }
        public void Init() { }
        public bool isTradeDate(int arg0) { return default; }
        public static dynamic NewBatchGetOrderFee(string arg0, string arg1, string arg2, string arg3, string arg4, string stockCode, int exchangeNo) { return default; }
        public static dynamic NewGetOrderFee(object asset_account_No, object exchange_no, object stockCode, object direction, double arg4, object limitPrice, object price_type) { return default; }
        public void ReflashConfig(global::WELVAVEX.Client.DataCenter.ConfigType 运行参数) { }
        public void SaveConfig(object docCommandApprSum) { }
        public void SaveGridField(string fieldname, object name) { }
        public void SetAccountIndex() { }
        public void SetConfigBool(global::WELVAVEX.Client.DataCenter.ConfigType docCommandApprSum, string arg1, bool isApproved) { }
        public void SetConfigDecimal(object strategyParam, string arg1, decimal proportional) { }
        public void SetConfigDouble(global::WELVAVEX.Client.DataCenter.ConfigType repurchase, string arg1, double arg2) { }
        public void SetConfigInt(object configType, string arg1, int qty_type) { }
        public void SetConfigStr(global::WELVAVEX.Client.DataCenter.ConfigType configType, string arg1, string paramValue) { }
    }
}

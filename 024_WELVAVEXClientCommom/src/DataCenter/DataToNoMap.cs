// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class DataToNoMap
    {
        public static global::WELVAVEX.Client.DataCenter.DataToNoMap Instance { get; set; }
        public bool CanSeeOperatorByOperatorNo(int opno) { return default; }
        public global::WELVAVEX.Client.SetParamDlg.AssetInfoModel GetAssetAccountByNo(object asset_acco_no) { return default; }
        public global::WELVAVEX.Client.DataCenter.ContractCodeInfo GetContractCodeInfo(object contract_code_no) { return default; }
        public dynamic GetContractCodeInfo(object arg0, string contractCode) { return default; }
        public global::WELVAVEX.Client.DataCenter.ExchGroupInfoDatasModel GetExchGroupByNo(object exch_group_No) { return default; }
        public string GetOperatorNameByOperatorNo(object opno) { return default; }
        public global::WELVAVEX.Client.Contract.ProductInfoDataModel GetProductInfoByNo(object pd_no) { return default; }
        public global::WELVAVEX.Client.Commom.ProductWorkFlowModel GetProductWorkFlowByNo(object productNo) { return default; }
        public global::WELVAVEX.Client.Commom.ProductWorkFlowModel GetProductWorkFlowByStr(string pownm) { return default; }
        public dynamic GetStockAccountByNo(dynamic stock_acco_no) { return default; }
        public global::WELVAVEX.Client.DataCenter.StockCodeInfo GetStockCodeByCode(string stockCode) { return default; }
        public global::WELVAVEX.Client.DataCenter.StockCodeInfo GetStockCodeByNo(object stockCodeNo) { return default; }
        public global::WELVAVEX.Client.DataCenter.StockCodeInfo GetStockCodeByStr(int arg0, string arg1) { return default; }
        public global::WELVAVEX.Client.DataCenter.ExchGroupInfoDatasModel GetTotalExchGroupByNo(object exch_group_no) { return default; }
        public global::WELVAVEX.Client.Contract.ProductInfoDataModel GetTotalProductInfoByNo(object pd_no) { return default; }
        public global::WELVAVEX.Client.DataCenter.StockCodeInfo GetTradeStockCodeByCode(string stockcode) { return default; }
    }
}

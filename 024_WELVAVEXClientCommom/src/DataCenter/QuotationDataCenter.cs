// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class QuotationDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.QuotationDataCenter Instance { get; set; }
        public global::WELVAVEX.Client.Commom.Extensions.QuotationData GetLastQuotation(object stockCodeNo, object exchange_no, object stockCode) { return default; }
        public global::WELVAVEX.Client.Commom.Extensions.QuotationData GetQuotationData(object stockCodeNo, string stockCode, object exchange_no) { return default; }
        public void Init() { }
        public void RemoveSubQuotation(object arg0) { }
        public void ResetSubQuotation(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.SubQuotationCode> recvUpdateSubCodes, object arg1) { }
        public void ResetSubQuotation(object contrc_code_no, int exchange_no, object contract_code, object arg3) { }
        public void SubQuotation(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.SubQuotationCode> listsubs, object arg1) { }
        public void SubQuotation(int contrc_code_no, int exchange_no, string contract_code, object arg3) { }
        public global::WELVAVEX.Client.Commom.Extensions.QuotationData SyncRequestStockQuotation(int exchange_no, object stockCode) { return default; }
        public void SyncRequestStockQuotation(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.SubQuotationCode> tmpquotaList) { }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockOrderSumInfo
    {
        public StockOrderSumInfo()
        {
        }

        /// <summary>A row made from its order summary record (Create). The callers' second argument is not told by them.</summary>
        public StockOrderSumInfo(global::WELVAVEX.Client.DataCenter.Data.SumOrderData data, bool arg1 = false)
        {
            Create(data);
        }

        public double LastPrice { get; set; }
        public int StockCodeNo { get; set; }
        public dynamic Acco_concat_info { get; set; }
        public int Batch_no { get; set; }
        public int Cancel_qty { get; set; }
        public int Exchange_no { get; set; }
        public dynamic Execution_qty { get; set; }
        public string Oper_Kind { get; set; }
        public int Operator_no { get; set; }
        public int Oporator_no { get; set; }
        public dynamic Order_date { get; set; }
        public int Order_dir { get; set; }
        public double Order_price { get; set; }
        public dynamic Order_qty { get; set; }
        public string Order_sum_status { get; set; }
        public string StockCode { get; set; }
        public dynamic StockName { get; set; }
        public int Waste_qty { get; set; }
        public dynamic NewGetCopyHKOrderInfo(ref string msg) { return default; }
        public dynamic NewGetCopyOrderInfo(ref string msg) { return default; }
    }
}

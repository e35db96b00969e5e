// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class T0PositionInfo
    {
        public string Asset_account_name { get; set; }
        public int AssetAccoNo { get; set; }
        public double Close_cost_price { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public double Holding_qty { get; set; }
        public bool IsWarn { get; set; }
        public double Last_price { get; set; }
        public dynamic Open_time { get; set; }
        public int OpenDate { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public string row_id { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public void CalcPositionPandl() { }
        public void Update(global::WELVAVEX.Client.DataCenter.T0PositionInfo newPosition) { }
    }
}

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
        /// <summary>The position's profit at the last price: (last price − closing cost price) × quantity.</summary>
        public double Position_pandl { get; set; }

        public void CalcPositionPandl()
        {
            Position_pandl = (Last_price - Close_cost_price) * Holding_qty;
        }
        /// <summary>
        /// Takes a pushed record of the same row (row_id): its account, code, quantity, cost and
        /// opening time. The last price stays, as the screen sets it from the quotes.
        /// </summary>
        public void Update(global::WELVAVEX.Client.DataCenter.T0PositionInfo newPosition)
        {
            Product_No = newPosition.Product_No;
            Product_Name = newPosition.Product_Name;
            Exch_group_No = newPosition.Exch_group_No;
            Exch_group_name = newPosition.Exch_group_name;
            AssetAccoNo = newPosition.AssetAccoNo;
            Asset_account_name = newPosition.Asset_account_name;
            Exchange_no = newPosition.Exchange_no;
            StockCodeNo = newPosition.StockCodeNo;
            StockCode = newPosition.StockCode;
            StockName = newPosition.StockName;
            Holding_qty = newPosition.Holding_qty;
            Close_cost_price = newPosition.Close_cost_price;
            OpenDate = newPosition.OpenDate;
            Open_time = newPosition.Open_time;
        }
    }
}

/*
 * Holds what a check was run on and what it gave back: the product, account, exchange, code,
 * direction, quantity, prices and amount, its status as bRiskStatus and RiskStatus, a detail
 * message, and FuncrksecuL_4_7Model rows in RiskList. It has no logic, so each member holds only
 * what its caller wrote.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class RiskCalcModel
    {
        public dynamic After_Hold_nav_ratio { get; set; }
        public int AssetAccoNo { get; set; }
        public dynamic AssetProp_No { get; set; }
        /// <summary>
        /// bRiskStatus and RiskStatus are separate members, and setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool bRiskStatus { get; set; }

        /// <summary>The order or command the check was made for.</summary>
        public object Context { get; set; }
        public double Comm_Actual_Limit_Price { get; set; }
        public dynamic Comm_Executor { get; set; }
        public int ContrcDir { get; set; }
        public string CurrencyType { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public int HedgeType { get; set; }
        public double LimitActualPrice { get; set; }
        public int LngshtType { get; set; }
        public int OperatorID { get; set; }
        public double OrderAmt { get; set; }
        public double OrderQty { get; set; }
        public int PriceType { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public string RiskDetailMsg { get; set; }
        /// <summary>
        /// RiskList starts as an empty list on every instance, so a caller can add to it or count
        /// it without a null check. The setter can still replace it with null.
        /// </summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncrksecuL_4_7Model> RiskList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncrksecuL_4_7Model>();
        public string RiskStatus { get; set; }
        public string StockAccount { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public int StockType { get; set; }
        public string Str_Temp { get; set; }
        public int Trig_Stage_Type { get; set; }
        /// <summary>
        /// Direction and LimitPrice sit beside ContrcDir, LimitActualPrice and
        /// Comm_Actual_Limit_Price with no link between them.
        /// </summary>
        public int Direction { get; set; }
        public double LimitPrice { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ComposeTraderInfoModel
    {
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
        public dynamic All_fare { get; set; }
        public dynamic AssetInfo { get; set; }
        public dynamic CodeInfo { get; set; }
        public string combo_code { get; set; }
        public dynamic combo_name { get; set; }
        public int Direction { get; set; }
        public dynamic Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic Exch_Nav { get; set; }
        public dynamic Execution_amt { get; set; }
        public dynamic Execution_price { get; set; }
        public dynamic Execution_qty { get; set; }
        public double exchgroup_nav { get; set; }
        public dynamic GroupInfo { get; set; }
        public global::System.Windows.Visibility navShowNone { get; set; }
        public global::System.Windows.Visibility navShowNormal { get; set; }
        public dynamic Order_no { get; set; }
        public dynamic Order_qty { get; set; }
        public dynamic PD_Nav { get; set; }
        public dynamic PD_TotalNav { get; set; }
        public double pd_nav { get; set; }
        public dynamic PdInfo { get; set; }
        public dynamic Product_Flname { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public int Record_valid_flag { get; set; }
        public dynamic RMB_Execution_amt { get; set; }
        public dynamic Strike_fare { get; set; }
        public void SetAmtRatio() { }
        public void Update(object item, object getDictByFiled) { }
        public void Update(object item) { }
    }
}

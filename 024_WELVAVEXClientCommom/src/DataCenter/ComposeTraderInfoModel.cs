using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>A combination's trade row (the combination trade query): the record's values and the navs its ratios divide by.</summary>
    public partial class ComposeTraderInfoModel
    {
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
        public dynamic All_fare { get; set; }
        public global::WELVAVEX.Client.SetParamDlg.AssetInfoModel AssetInfo { get; set; }
        public global::WELVAVEX.Client.DataCenter.StockCodeInfo CodeInfo { get; set; }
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
        public global::WELVAVEX.Client.DataCenter.ExchGroupInfoDatasModel GroupInfo { get; set; }
        public global::System.Windows.Visibility navShowNone { get; set; }
        public global::System.Windows.Visibility navShowNormal { get; set; }
        public dynamic Order_no { get; set; }
        public dynamic Order_qty { get; set; }
        public dynamic PD_Nav { get; set; }
        public dynamic PD_TotalNav { get; set; }
        public double pd_nav { get; set; }
        public global::WELVAVEX.Client.Contract.ProductInfoDataModel PdInfo { get; set; }
        public dynamic Product_Flname { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public int Record_valid_flag { get; set; }
        public dynamic RMB_Execution_amt { get; set; }
        public dynamic Strike_fare { get; set; }
        /// <summary>
        /// The navs that the summary rows divide the traded amount by: the product's NAV (PD_Nav,
        /// also its total, PD_TotalNav) and the exchange group's (Exch_Nav), from the kept account.
        /// </summary>
        public void SetAmtRatio()
        {
            var product = Account == null ? null : Account.Product as global::WELVAVEX.Client.DataCenter.Data.ProductData;
            var group = Account == null ? null : Account.ExchGroup as global::WELVAVEX.Client.DataCenter.Data.ExchGroupData;
            pd_nav = product == null ? 0 : product.NavAsset;
            exchgroup_nav = group == null ? 0 : group.NavAsset;
            PD_Nav = pd_nav;
            PD_TotalNav = pd_nav;
            Exch_Nav = exchgroup_nav;
        }

        /// <summary>As Update(item); the names of the numbers are the dictionary's (the screen hands its look-up in).</summary>
        public void Update(object item, object getDictByFiled)
        {
            Update(item);
        }

        /// <summary>
        /// A trade record of a combination (tdsecuL.5.122): its numbers and amounts under the
        /// names the grids read, the names from the looked-up product, group and code.
        /// </summary>
        public void Update(object item)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(item, this);
            Product_No = Member(item, "pd_no") ?? Product_No;
            Exch_group_No = Member(item, "exch_group_no") ?? Exch_group_No;
            Record_valid_flag = Convert.ToInt32(Member(item, "record_valid_flag") ?? Record_valid_flag);
            Direction = Convert.ToInt32(Member(item, "order_dir") ?? Direction);
            Order_no = Member(item, "order_no") ?? Order_no;
            Order_qty = Member(item, "order_qty") ?? Order_qty;
            Execution_qty = Member(item, "strike_qty") ?? Execution_qty ?? 0.0;
            Execution_price = Member(item, "strike_price") ?? Execution_price ?? 0.0;
            Execution_amt = Member(item, "strike_amt") ?? Execution_amt ?? 0.0;
            RMB_Execution_amt = Execution_amt;
            Strike_fare = Member(item, "strike_fee") ?? Strike_fare ?? 0.0;
            All_fare = Member(item, "all_fee") ?? All_fare ?? 0.0;
            if (PdInfo != null)
            {
                Product_Name = PdInfo.pd_name;
                Product_Flname = PdInfo.pd_flname;
            }
            if (GroupInfo != null)
            {
                Exch_group_name = GroupInfo.exch_group_name;
            }
        }

        private static dynamic Member(object item, string name)
        {
            var property = item == null ? null : item.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(item, null);
        }
    }
}

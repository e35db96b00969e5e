/*
 * A summary row over a group of ComposeTraderInfoModel rows. Copy takes the fields the group
 * shares from one row. ListItem_AddRange keeps the rows as the detail list. The other properties
 * hold totals and display texts that are set from outside. The two methods do not depend on each
 * other and may be called in either order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ComposeTraderInfoSumModel
    {
        public dynamic All_fare { get; set; }
        public dynamic AMTExchNAVRatio { get; set; }
        public dynamic AMTExchNAVRatoStr { get; set; }
        public dynamic AMTNAVRato { get; set; }
        public string Asset_account_name { get; set; }
        public dynamic Completion { get; set; }
        /// <summary>
        /// Stays null until the first ListItem_AddRange call, so readers must allow for null when
        /// no rows were ever added.
        /// </summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.ComposeTraderInfoModel> ComposeTraderInfoList { get; set; }
        public int Direction { get; set; }
        public string DirectionStr { get; set; }
        /// <summary>
        /// These two Visibility flags pick the coloured or the plain direction column. Nothing in
        /// this class sets them.
        /// </summary>
        public global::System.Windows.Visibility DirectionWithColorVisibility { get; set; }
        public global::System.Windows.Visibility DirectionWithoutColorVisibility { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_Nav { get; set; }
        public string Exchange_name { get; set; }
        public dynamic exchgroup_nav { get; set; }
        public string exchgroup_navStr { get; set; }
        public dynamic Execution_amt { get; set; }
        public dynamic Execution_price { get; set; }
        public int Execution_qty { get; set; }
        public int Operator_no { get; set; }
        public dynamic Order_qty { get; set; }
        public dynamic pd_nav { get; set; }
        public int PD_Nav { get; set; }
        public dynamic pd_navStr { get; set; }
        public int PD_TotalNav { get; set; }
        public string Product_Flname { get; set; }
        public string Product_Name { get; set; }
        public dynamic RMB_Execution_amt { get; set; }
        public dynamic Strike_fare { get; set; }
        public dynamic StrikeTotalNavRatio { get; set; }
        public string Strike_No { get; set; }
        /// <summary>
        /// Takes what a group's rows share from its first row: direction, product and exchange
        /// group names and net values; the sums are the screen's.
        /// </summary>
        public void Copy(object arg0)
        {
            // An argument of another type, or null, leaves every field unchanged instead of
            // throwing.
            var row = arg0 as global::WELVAVEX.Client.DataCenter.ComposeTraderInfoModel;
            if (row == null)
            {
                return;
            }
            // Only Direction is copied. DirectionStr is not derived from it here, so it keeps
            // whatever value it had before.
            Direction = row.Direction;
            Product_Name = Convert.ToString(row.Product_Name);
            Product_Flname = Convert.ToString(row.Product_Flname);
            Exch_group_name = Convert.ToString(row.Exch_group_name);
            // The net values are taken as the row holds them. pd_navStr and exchgroup_navStr are
            // not refreshed, so they can disagree with these until someone sets them.
            pd_nav = row.pd_nav;
            exchgroup_nav = row.exchgroup_nav;
        }

        /// <summary>Keeps the group's rows (ComposeTraderInfoModel) as the sum's detail list.</summary>
        public void ListItem_AddRange(object argItemDate)
        {
            // The list is created on first use and each later call appends to it, so passing the
            // same rows twice lists them twice.
            if (ComposeTraderInfoList == null)
            {
                ComposeTraderInfoList = new List<global::WELVAVEX.Client.DataCenter.ComposeTraderInfoModel>();
            }
            // If the argument is not a sequence of ComposeTraderInfoModel, including null, nothing
            // is added. The list has already been created, so it ends up empty rather than null.
            var rows = argItemDate as IEnumerable<global::WELVAVEX.Client.DataCenter.ComposeTraderInfoModel>;
            if (rows != null)
            {
                ComposeTraderInfoList.AddRange(rows);
            }
        }
    }
}

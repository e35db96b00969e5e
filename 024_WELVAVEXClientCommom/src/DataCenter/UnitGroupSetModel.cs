/*
 * An account group with an observable list of its member rows; the second constructor copies the
 * group's fields from a FuncpubL_19_68Model.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class UnitGroupSetModel
    {
        public UnitGroupSetModel()
        {
        }

        /// <summary>An account group as the server lists it (pubL.19.68); its members come separately.</summary>
        public UnitGroupSetModel(global::WELVAVEX.Client.Contract.FuncpubL_19_68Model group, object arg1)
        {
            // group must not be null, because its members are read without a check.
            group_no = group.group_no;
            group_name = group.group_name;
            // The name is written twice, to the dynamic group_name and to the string GroupName.
            GroupName = group.group_name;
            pd_account_group_type = group.pd_account_group_type;
            opor_no = group.opor_no;
            OperatorID = group.OperatorID;
            remark_info = group.remark_info;
        }

        /// <summary>
        /// The list is created per instance, so groups never share a member list; because it is
        /// observable, bound views see additions and removals.
        /// </summary>
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.UnitGroupDetailModel> DetailInfoDatas { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.UnitGroupDetailModel>();
        public string Productname { get; set; }
        public dynamic group_name { get; set; }
        public int group_no { get; set; }
        public string GroupName { get; set; }
        public dynamic Index { get; set; }
        public int OperatorID { get; set; }
        public int opor_no { get; set; }
        public int pd_account_group_type { get; set; }
        public string remark_info { get; set; }
    }
}

/*
 * Describes an account group: its name, id, operator, product name, display text and a list of
 * UnitGroupDetailModel rows; index is dynamic, so its type is known only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class AccountGroupInfoModel
    {
        public string AccountGroupName { get; set; }
        public int GroupID { get; set; }
        public dynamic index { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.UnitGroupDetailModel> DetailInfoDatas { get; set; }
        public string DisplayString { get; set; }
        public int OperatorID { get; set; }
        public string Productname { get; set; }
    }
}

/*
 * Describes an account group: its GroupID, name, product name, an index and the
 * UnitGroupDetailModel rows of its details, all as plain settable properties.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class LDAccountGroupInfoModel
    {
        public string AccountGroupName { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.UnitGroupDetailModel> DetailInfoDatas { get; set; }
        public int GroupID { get; set; }
        public int index { get; set; }
        public string Productname { get; set; }
    }
}

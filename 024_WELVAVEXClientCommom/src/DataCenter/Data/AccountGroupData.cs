/*
 * Holds one account group's settable fields with no logic. The detail-row list has no initializer,
 * so it stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class AccountGroupData
    {
        public int AccountGroupType { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.AccountGroupDetailData> DetailInfoDatas { get; set; }
        public dynamic GroupName { get; set; }
        public int GroupNo { get; set; }
        public bool IsValid { get; set; }
        public int OporNo { get; set; }
        public string RemarkInfo { get; set; }
    }
}

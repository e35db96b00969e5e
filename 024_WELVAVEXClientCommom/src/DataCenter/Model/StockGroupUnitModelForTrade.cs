/*
 * Holds a group definition for the group buy screen: its code, name, part count, owner and remark
 * fields, and its detail rows as StockGroupDetailModelForTrade. OnSelectedDetailChange is an event
 * that passes one of those detail rows to its subscribers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StockGroupUnitModelForTrade
    {
        public dynamic CombName { get; set; }
        public string ComboCode { get; set; }
        public int ComboPart { get; set; }
        public dynamic CoNo { get; set; }
        public dynamic IsDelete { get; set; }
        public dynamic IsPublic { get; set; }
        public dynamic OporNo { get; set; }
        public dynamic RemarkInfo { get; set; }
        public dynamic RowId { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.StockGroupDetailModelForTrade> StockGroupDetailInfos { get; set; }
        public dynamic UpdateTimes { get; set; }
        public event global::System.Action<global::WELVAVEX.Client.DataCenter.Model.StockGroupDetailModelForTrade> OnSelectedDetailChange;
    }
}

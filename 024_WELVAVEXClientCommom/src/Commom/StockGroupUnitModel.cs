/*
 * Describes one stock group entry: its name and code, the IsPublic number, and the IsAll and
 * IsDelete flags. It also holds CoNo, OporNo, the remark, the row id and the update times, which
 * are typed dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class StockGroupUnitModel
    {
        public string CombName { get; set; }
        public string ComboCode { get; set; }
        public dynamic CoNo { get; set; }
        public bool IsAll { get; set; }
        public bool IsDelete { get; set; }
        public int IsPublic { get; set; }
        public dynamic OporNo { get; set; }
        public dynamic RemarkInfo { get; set; }
        public dynamic RowId { get; set; }
        public dynamic UpdateTimes { get; set; }
    }
}

/*
 * An investment group built either empty or from a query row, holding two detail lists and a
 * callback that takes the group itself.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class InvestGroupInfo
    {
        /// <summary>
        /// Leaves the scalars at their defaults, while both detail lists still start empty.
        /// </summary>
        public InvestGroupInfo()
        {
        }

        /// <summary>An investment group as the group query (pubL.19.610) returns it.</summary>
        public InvestGroupInfo(global::WELVAVEX.Client.Contract.FuncpubL_19_610Model row)
        {
            InvestGroupNo = row.invest_group_no;
            InvestGroupName = row.invest_group_name;
            GroupType = row.pd_account_group_type;
            // ToString keeps only the text form of is_public, so comparisons against IsPublic must
            // use that text.
            IsPublic = row.is_public.ToString();
            OporNo = row.opor_no;
        }

        /// <summary>
        /// Both detail lists start empty, so a new instance can be iterated without a null check
        /// unless a caller assigns null.
        /// </summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo> DetailInfoDatas { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo>();
        public int GroupType { get; set; }
        public string InvestGroupName { get; set; }
        public int InvestGroupNo { get; set; }
        public string IsPublic { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo> NotSelDetailInfoDatas { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo>();
        public dynamic OperType { get; set; }
        public int OporNo { get; set; }
        public dynamic SelectGroupType { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until set; calling it unset throws, unless it is
        /// called with ?.Invoke.
        /// </summary>
        public global::System.Action<global::WELVAVEX.Client.DataCenter.Info.InvestGroupInfo> SetGroupTypeAction { get; set; }
    }
}

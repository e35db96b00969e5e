using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The investment groups, kept under their number; QueryData reloads them (Refresh).</summary>
    public partial class InvestGroupDC : KeyedDC<int, InvestGroupData>
    {
        public InvestGroupDC()
            : base(g => g.InvestGroupNo)
        {
        }

        public static InvestGroupDC Ins { get; set; } = new InvestGroupDC();

        /// <summary>Reads the groups anew (the argument is the group number asked for; 0 all).</summary>
        public void QueryData(int investGroupNo)
        {
            Refresh();
        }
    }

    /// <summary>
    /// One investment group: its number, name and kind (an AccountGroupType number), whether it is
    /// in force, and its account groups (account group number to weight).
    /// </summary>
    public class InvestGroupData
    {
        public int InvestGroupNo { get; set; }
        public string GroupName { get; set; }
        public int AccountGroupType { get; set; }
        public bool IsValid { get; set; }
        public Dictionary<int, double> DetailInfoDatas { get; set; } = new Dictionary<int, double>();
    }
}

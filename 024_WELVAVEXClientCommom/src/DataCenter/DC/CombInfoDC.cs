using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The investment combinations (combos), kept under their combo code; the order screens
    /// list the public ones and the operator's own.
    /// </summary>
    public partial class CombInfoDC : KeyedDC<string, CombInfoData>
    {
        public static CombInfoDC Ins { get; set; } = new CombInfoDC();

        public CombInfoDC()
            : base(c => c.ComboCode ?? "")
        {
        }

        public List<CombInfoData> FindAll(Predicate<CombInfoData> match)
        {
            return base.FindAll(c => match(c));
        }

        public List<CombInfoData> GetCombInfoData()
        {
            return new List<CombInfoData>(AllData());
        }
    }
}

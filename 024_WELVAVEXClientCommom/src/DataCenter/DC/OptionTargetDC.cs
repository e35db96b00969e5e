using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The option targets, kept under their contract number (FastFindFirst(contrcCodeNo)).</summary>
    public class OptionTargetDC : KeyedDC<int, OptionTargetData>
    {
        public OptionTargetDC()
            : base(t => t.ContrcCodeNo)
        {
        }

        public static OptionTargetDC Ins { get; set; } = new OptionTargetDC();
    }

    /// <summary>The option kinds, kept under their exchange and contract code.</summary>
    public class OptionTypeDC : KeyedDC<string, OptionTypeData>
    {
        public OptionTypeDC()
            : base(t => t.ExchNo + "|" + t.ContrcCode)
        {
        }

        public static OptionTypeDC Ins { get; set; } = new OptionTypeDC();
    }
}

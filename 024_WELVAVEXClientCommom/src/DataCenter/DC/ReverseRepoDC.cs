using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Exceptions;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The reverse repo codes (with their days of use of the cash), kept under their stock code number.</summary>
    public partial class ReverseRepoDC : KeyedDC<int, ReverseRepoData>
    {
        public ReverseRepoDC()
            : base(o => o.StockCodeNo)
        {
        }

        public static ReverseRepoDC Ins { get; } = new ReverseRepoDC();
    }
}

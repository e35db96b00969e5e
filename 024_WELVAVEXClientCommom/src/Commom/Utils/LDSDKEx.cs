using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Utils
{
    public partial class LDSDKEx
    {
        /// <summary>
        /// Security types the standard-basket position list leaves out: 27 the ETF option (the
        /// futures-spot position screen leaves out stock type 27 as the ETF option). No code states
        /// the futures' number: 100, apart from the stated ones.
        /// </summary>
        public enum EnumStockType
        {
            OPtions = 27,
            Future = 100,
        }

        public enum EnumInvestType
        {
            University = 1,
        }
    }
}

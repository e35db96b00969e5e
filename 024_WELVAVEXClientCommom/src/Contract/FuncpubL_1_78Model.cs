using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the pubL_1_78 reply, as its readers use it.
    /// </summary>
    public partial class FuncpubL_1_78Model
    {
        public double down_limit_price { get; set; }
        public double up_limit_price { get; set; }
    }
}

using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the pubL_5_222 reply, as its readers use it.
    /// </summary>
    public partial class FuncpubL_5_222Model
    {
        public string config_value { get; set; }
    }
}

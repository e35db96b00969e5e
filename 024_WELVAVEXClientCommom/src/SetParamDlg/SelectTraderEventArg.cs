using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>A trader chosen on another screen, by its id as text.</summary>
    public partial class SelectTraderEventArg
    {
        public string TraderId { get; set; }
    }
}

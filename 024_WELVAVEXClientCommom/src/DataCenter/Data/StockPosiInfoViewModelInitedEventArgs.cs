// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class StockPosiInfoViewModelInitedEventArgs
    {
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
    }
}

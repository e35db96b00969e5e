// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Models
{
    public partial class MatchSelectionChangedEventArgs
    {
        public dynamic ClientType { get; set; }
    }
}

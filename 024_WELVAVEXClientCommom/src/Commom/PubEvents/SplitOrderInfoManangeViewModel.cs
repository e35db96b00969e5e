// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.PubEvents
{
    public partial class SplitOrderInfoManangeViewModel
    {
        public SplitOrderInfoManangeViewModel(bool arg0) { }
    }
}

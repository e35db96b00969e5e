// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.CommonView.AccountsGrid
{
    public partial class APanKouStock
    {
        public static event global::System.Action<double> PriceSelected;
        public static event global::System.Action<bool, int, int> VolumeSelected;
    }
}

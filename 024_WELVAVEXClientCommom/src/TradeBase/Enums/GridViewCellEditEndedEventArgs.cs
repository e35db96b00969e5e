// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradeBase.Enums
{
    public partial class GridViewCellEditEndedEventArgs
    {
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    public enum TELVOTORTradeDirection
    {
        // The reverse repo order direction: the bond repurchase screen adds rows of order_dir 3 where this screen tests OnRepurhasingTrade.
        OnRepurhasingTrade = 3,
    }
}

/*
 * Extends a held group with an order part count and its own List of positions. That list hides the
 * base collection of the same name, and the base class's sums read it first when it is set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StockGroupInComeModelForTrade : global::WELVAVEX.Client.DataCenter.Model.StockGroupInComeModel
    {
        public int OrderPart { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.StockGroupPositionModelForTrade> StockGroupPositionInfos { get; set; }
        public event global::System.Action<global::WELVAVEX.Client.DataCenter.Model.StockGroupPositionModelForTrade> OnSelectedPosiChange;
    }
}

/*
 * Holds a group position record for one stock: account, group, product, open date, quantity and a
 * show flag. StockGroupPositionModelForTrade.UpdateByNewInfo takes its PosiQty and OpenPosiDate.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StockGroupPositionModel
    {
        public dynamic AssetAccoNo { get; set; }
        public dynamic ComboCode { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public bool IsShow { get; set; }
        public dynamic OpenPosiDate { get; set; }
        public int PosiQty { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic RowId { get; set; }
        public int StockCodeNo { get; set; }
    }
}

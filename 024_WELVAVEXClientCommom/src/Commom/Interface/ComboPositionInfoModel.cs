// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ComboPositionInfoModel
    {
        public int asset_acco_no { get; set; }
        public int available_qty { get; set; }
        public dynamic co_no { get; set; }
        public string combo_code { get; set; }
        public int curr_qty { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int hold_qty { get; set; }
        public int pd_no { get; set; }
        public dynamic row_id { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic stock_code_no { get; set; }
        public void Update(global::WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel newPosition) { }
    }
}

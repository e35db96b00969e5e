using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>A combo's stock position (the combo position screens' row).</summary>
    public partial class ComboPositionInfoModel : BindableBase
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

        /// <summary>Takes a pushed change of the same row (its quantities) and has the grid show it.</summary>
        public void Update(global::WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel newPosition)
        {
            available_qty = newPosition.available_qty;
            curr_qty = newPosition.curr_qty;
            hold_qty = newPosition.hold_qty;
            OnPropertyChanged(string.Empty);
        }
    }
}

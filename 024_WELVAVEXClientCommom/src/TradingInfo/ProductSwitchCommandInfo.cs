using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A product switch command as its grids show it: a grid row of ProductSwitchCommandData,
    /// or a copy of another command row (every member under the same name); a record's command
    /// numbers (CommIdStr) are the row's Command_id_str.
    /// </summary>
    public partial class ProductSwitchCommandInfo : global::WELVAVEX.Client.DataCenter.BaseSelectBindModel<global::WELVAVEX.Client.DataCenter.Data.ProductSwitchCommandData>
    {
        public ProductSwitchCommandInfo()
        {
        }

        public ProductSwitchCommandInfo(object currentInfo)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(currentInfo, this);
            if (currentInfo is global::WELVAVEX.Client.DataCenter.Data.ProductSwitchCommandData data)
            {
                Command_id_str = data.CommIdStr;
            }
        }

        public dynamic Batch_no { get; set; }
        public dynamic Command_id_str { get; set; }
        public dynamic Command_operator { get; set; }
        public dynamic Command_qty { get; set; }
        public string CommandMsg { get; set; }
        public dynamic Execution_qty { get; set; }
        public int Switch_Comm_Status { get; set; }
    }
}

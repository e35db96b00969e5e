using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A fill as the trade grids show it: made from, and refreshed by, the data center's fill
    /// record (every member of the record under the same name).
    /// </summary>
    public partial class TraderInfo
    {
        public TraderInfo() { }
        public TraderInfo(global::WELVAVEX.Client.DataCenter.TraderInfoModel sumRecord)
        {
            Update(sumRecord);
        }

        public TraderInfo(global::WELVAVEX.Client.DataCenter.Threading.StrikeData strike)
        {
            Update(strike);
        }

        public int Direction { get; set; }
        public string Strike_No { get; set; }
        public string AccoConcatInfo { get; set; }
        public string AssetAccoGroupName { get; set; }
        public int AssetAccoGroupNo { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic Command_id { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic Exchange_no { get; set; }
        public dynamic Execution_date { get; set; }
        public dynamic OperKind { get; set; }
        public dynamic Order_batch_no { get; set; }
        public dynamic Order_no { get; set; }
        public dynamic Product_No { get; set; }
        public int Record_valid_flag { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
        public dynamic Strike_ID { get; set; }

        public void Update(global::WELVAVEX.Client.DataCenter.TraderInfoModel sumRecord)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(sumRecord, this);
        }

        public void Update(global::WELVAVEX.Client.DataCenter.Threading.StrikeData strike)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(strike, this);
        }

        /// <summary>A total row takes the figures of its recomputed sum record.</summary>
        public void UpdateSum(global::WELVAVEX.Client.DataCenter.TraderInfoModel sumRecord)
        {
            Update(sumRecord);
        }
    }
}

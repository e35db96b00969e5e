// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Util
{
    public partial class FutuCommandInfo
    {
        public FutuCommandInfo(global::WELVAVEX.Client.DataCenter.FutuCommandInfoModel newInfo) { }
        public dynamic asset_acco_no { get; set; }
        public string comm_appr_status { get; set; }
        public dynamic comm_cancel_qty { get; set; }
        public dynamic comm_dir { get; set; }
        public dynamic comm_id { get; set; }
        public dynamic comm_qty { get; set; }
        public string comm_status { get; set; }
        public dynamic contrc_dir { get; set; }
        public dynamic Exch_group_name { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic hedge_type { get; set; }
        public dynamic OperatorID { get; set; }
        public dynamic order_qty { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic Precision { get; set; }
        public dynamic Product_Name { get; set; }
        public void SetProperty(ref object strTemp, object arg1) { }
        public virtual void Update(global::WELVAVEX.Client.DataCenter.FutuCommandInfoModel newInfo) { }
    }
}

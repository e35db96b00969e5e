// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class OnRepurhasingModelInfo
    {
        public OnRepurhasingModelInfo() { }
        public OnRepurhasingModelInfo(object item, int arg1) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic bond_repo_id { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic OnReType { get; set; }
        public int order_dir { get; set; }
        public dynamic pd_no { get; set; }
        public string repo_status { get; set; }
        public void Copy(global::WELVAVEX.Client.Commom.Helper.OnRepurhasingModelInfo item) { }
        public void Update(global::WELVAVEX.Client.Commom.Helper.OnRepurhasingModelInfo item) { }
    }
}

using System;
using System.Collections.Generic;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// A repo deal still running, made from a query row with its kind (OnReType); the repurchase
    /// screens match rows by repo id and kind.
    /// </summary>
    public partial class OnRepurhasingModelInfo
    {
        public OnRepurhasingModelInfo() { }
        public OnRepurhasingModelInfo(object item, int arg1)
        {
            ReplyRowCopy.Copy(item, this);
            OnReType = arg1;
        }
        public dynamic asset_acco_no { get; set; }
        public dynamic bond_repo_id { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic OnReType { get; set; }
        public int order_dir { get; set; }
        public dynamic pd_no { get; set; }
        public string repo_status { get; set; }
        public void Copy(global::WELVAVEX.Client.Commom.Helper.OnRepurhasingModelInfo item)
        {
            ReplyRowCopy.Copy(item, this);
        }
        public void Update(global::WELVAVEX.Client.Commom.Helper.OnRepurhasingModelInfo item)
        {
            ReplyRowCopy.Copy(item, this);
        }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class FutuCommandSumInfo
    {
        public FutuCommandSumInfo(global::WELVAVEX.Client.MessageManager.FutuCommandSumInfoModel obj) { }
        public int asset_acco_no { get; set; }
        public dynamic comm_batch_no { get; set; }
        public int comm_dir { get; set; }
        public double comm_limit_price { get; set; }
        public int comm_opor { get; set; }
        public long comm_qty { get; set; }
        public string contrc_code { get; set; }
        public int contrc_dir { get; set; }
        public string ContrcName { get; set; }
        public int ContrcUnit { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public bool IsSelect { get; set; }
        public ulong row_id { get; set; }
        public dynamic strike_amt { get; set; }
        public event global::System.EventHandler<global::WELVAVEX.Client.SetParamDlg.CheckedCommandEventArg> IsSelected_ChangedHandler;
        public void AddEventHandler(global::System.EventHandler<global::WELVAVEX.Client.SetParamDlg.CheckedCommandEventArg> arg0) { }
        public void SetIsSelect(bool arg0) { }
        public void Update(global::WELVAVEX.Client.MessageManager.FutuCommandSumInfoModel obj) { }
    }
}

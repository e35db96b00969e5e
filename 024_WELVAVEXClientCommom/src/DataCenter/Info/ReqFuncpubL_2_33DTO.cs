namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The capital sync of an asset account (CapitSyncConfirmDlgViewModel). No code names its
    /// function id: pubL.2.33 is chosen here, beside the account and capital load pubL.2.5.
    /// </summary>
    public partial class ReqFuncpubL_2_33DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_2_33DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
    }
}

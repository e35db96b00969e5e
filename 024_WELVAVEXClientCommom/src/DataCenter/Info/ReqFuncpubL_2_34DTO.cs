namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The position sync of an asset account (PosiSyncConfirmDlgViewModel). No code names its
    /// function id: pubL.2.34 is chosen here, beside the capital sync pubL.2.33.
    /// </summary>
    public partial class ReqFuncpubL_2_34DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_2_34DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
    }
}

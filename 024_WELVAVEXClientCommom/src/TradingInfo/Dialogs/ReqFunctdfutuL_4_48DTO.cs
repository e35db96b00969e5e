namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The cancel of a futures pre-order by its id (DlgPreFutuOrderHintViewModel), the pre-orders
    /// that tdfutuL.4.47 sends and tdfutuL.4.147 lists. No code names its function id: tdfutuL.4.48
    /// is chosen here, beside the create.
    /// </summary>
    public partial class ReqFunctdfutuL_4_48DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdfutuL_4_48DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong pre_order_id { get; set; }
    }
}

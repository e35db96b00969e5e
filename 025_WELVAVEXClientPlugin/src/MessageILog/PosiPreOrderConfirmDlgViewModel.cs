namespace WELVAVEX.ClientPlugin.MessageILog
{
    /// <summary>
    /// The positions grid's one-click pre-order confirmation: the securities pre-order
    /// confirmation (LoaderPreOrderInfos; OK builds PreOrderList and answers true).
    /// </summary>
    public partial class PosiPreOrderConfirmDlgViewModel : global::WELVAVEX.Client.MessageManager.PreOrderConfirmDlgViewModel
    {
    }
}

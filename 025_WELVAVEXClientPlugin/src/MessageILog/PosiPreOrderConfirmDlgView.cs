namespace WELVAVEX.ClientPlugin.MessageILog
{
    /// <summary>
    /// The positions grid's one-click pre-order confirmation: the securities pre-order
    /// confirmation window.
    /// </summary>
    public partial class PosiPreOrderConfirmDlgView : global::WELVAVEX.Client.MessageManager.PreOrderConfirmDlgView
    {
    }
}

/*
 * Event arguments type that adds no members to BaseEventArgs.
 */
using WELVAVEX.Client.Commom.EventArgs;

namespace TradeBase.DocumentCommand.EventArg
{
    public class AdditionalModelEventArgs : BaseEventArgs
    {
    }
}

using System;

namespace WELVAVEX.Client.Commom.Command
{
    /// <summary>
    /// A switch command row's status (ProductSwitchCommandData.SwitchCommStatus) where the screens
    /// leave it out: 4, 5 and 6 are never distributed or counted.
    /// </summary>
    public static class SwitchCommStatus
    {
        public const long Postpone = 4;
        public const long Cancel = 5;
        public const long CancelFail = 6;
    }
}

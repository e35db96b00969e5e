using System;

namespace WELVAVEX.Client.Contract.Message
{
    /// <summary>
    /// A switch calculation request's change type (the int SwitchCalcEventArg.ChangeType): the
    /// account set changed, so the switch view is built anew (Switch), or the quantities were
    /// adjusted by hand, so it is updated (Change).
    /// </summary>
    public static class SwitchChangeType
    {
        public const int Switch = 1;
        public const int Change = 2;
    }
}

/*
 * Declares the message types; SpotCancelOrderMsg, the only member, is numbered 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Util
{
    public enum MessageType
    {
        SpotCancelOrderMsg,
    }
}

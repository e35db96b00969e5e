// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum CommandStatus
    {
        AwaitingCancel,
        cancelDone,
        noSubmit,
        partCancel,
        strikeDone,
        submitSuccess,
        submitted,
    }
}

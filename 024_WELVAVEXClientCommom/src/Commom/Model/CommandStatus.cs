using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum CommandStatus
    {
        // Command status codes (comm_status) as the command grids and the command summary's
        // GetCommandStatus number them: 1 not submitted, 2 partly submitted, 3 submitted,
        // 4 awaiting cancel, 5 partly cancelled, 6 cancelled; execution status 3 is done.
        noSubmit = 1,
        submitted = 2,
        submitSuccess = 3,
        strikeDone = 3,
        AwaitingCancel = 4,
        partCancel = 5,
        cancelDone = 6,
    }
}

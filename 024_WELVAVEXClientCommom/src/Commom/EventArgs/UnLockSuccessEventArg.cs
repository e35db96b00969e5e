using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class UnLockSuccessEventArg
    {
    }
}

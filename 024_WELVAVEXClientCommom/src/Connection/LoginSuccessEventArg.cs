using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Connection
{
    public partial class LoginSuccessEventArg
    {
    }
}

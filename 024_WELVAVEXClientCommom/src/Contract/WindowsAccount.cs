using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class WindowsAccount
    {
    }
}

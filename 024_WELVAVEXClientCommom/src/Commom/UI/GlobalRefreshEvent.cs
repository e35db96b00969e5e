using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public partial class GlobalRefreshEvent
    {
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class AccountGroupDetailData
    {
    }
}

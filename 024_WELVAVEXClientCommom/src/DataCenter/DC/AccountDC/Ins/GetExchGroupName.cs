// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDC.Ins
{
    public partial class GetExchGroupName
    {
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BusiHelper
{
    public partial class ContractExtensionDlgView
    {
    }
}

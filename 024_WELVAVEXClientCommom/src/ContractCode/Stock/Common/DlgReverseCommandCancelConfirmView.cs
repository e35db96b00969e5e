// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode.Stock.Common
{
    public partial class DlgReverseCommandCancelConfirmView
    {
    }
}

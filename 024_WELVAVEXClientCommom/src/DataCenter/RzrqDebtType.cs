// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum RzrqDebtType
    {
        FinaBuyDebt,
        LoanSellDebt,
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// A margin debt record's debt_type: 1 financing (a margin buy's cash debt), 2 securities lending.
    /// </summary>
    public enum RzrqDebtType
    {
        FinaBuyDebt = 1,
        LoanSellDebt = 2,
    }
}

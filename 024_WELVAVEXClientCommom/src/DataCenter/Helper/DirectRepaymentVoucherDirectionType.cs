/*
 * FinaDesignatedReturn is 0 and LoanDesignatedReturn is 1 by declaration order, so reordering them
 * changes their numbers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public enum DirectRepaymentVoucherDirectionType
    {
        FinaDesignatedReturn,
        LoanDesignatedReturn,
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDproto
{
    /// <summary>
    /// The margin order directions (order_dir) as the margin screens send them: 5 financing buy,
    /// 6 securities-lending sell, 7 selling securities to repay financing, 8 buying securities to
    /// return a loan, 25 the latter on the special account.
    /// </summary>
    public enum RZRQDirection
    {
        融资买入 = 5,
        融券卖出 = 6,
        卖券还款 = 7,
        买券还券 = 8,
        买券还券专项 = 25,
    }
}

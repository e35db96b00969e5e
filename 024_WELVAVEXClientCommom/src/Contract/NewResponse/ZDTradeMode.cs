using System;

namespace WELVAVEX.Client.Contract.NewResponse
{
    /// <summary>The margin screens' repayment directions (DirectionConst): 7 sell to repay, 8 buy to return.</summary>
    public enum ZDTradeMode
    {
        SELLANDRETURN = 7,
        BUYANDRETURN = 8,
    }
}

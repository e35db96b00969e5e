// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum DelegationQtyEnum
    {
        amount,
        AmountRange,
        auto,
        By_Amount,
        By_Quantity,
        Default,
        First,
        QtyRange,
        SubOrderQtyAmount,
        SubOrderQtyQuantity,
        UniformAmount,
        UniformShares,
        以数量为标准,
        以金额为标准,
        固定数量,
        多账户组合保留一位小数,
    }
}

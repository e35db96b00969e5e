using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum DelegationQtyEnum
    {
        // The strategy settings' delegation quantity (DelegationQtySelect, read into DelegationQtyType):
        // 0 none (nothing saved), 1 fixed quantity (the strategy parameters' way 1, FixedQuantity);
        // the quantity and amount splits write the same parameters in the strategy string and the
        // confirm list (SubOrderQry…, SubOrderAmount…), so auto is SubOrderQtyQuantity and amount
        // SubOrderQtyAmount.
        Default = 0,
        固定数量 = 1,
        // No code states a number for these: numbered from 100, apart from the parameters' ways 1-3.
        auto = 100,
        SubOrderQtyQuantity = 100,
        amount = 101,
        SubOrderQtyAmount = 101,
        // The order screens' own choices (each screen's default and its two ways), distinct.
        AmountRange = 102,
        By_Amount,
        By_Quantity,
        First,
        QtyRange,
        UniformAmount,
        UniformShares,
        以数量为标准,
        以金额为标准,
        多账户组合保留一位小数,
    }
}

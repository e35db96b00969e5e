/*
 * Lists the grouping choices for trade sums. The members take implicit values from 0 in declared
 * order, so inserting or reordering one renumbers every member after it. None and 无 are separate
 * members with different values.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum TradeSumGroupTypeEnum
    {
        AccountAccountStockCodeNo,
        AccountStockCodeDir,
        AccountStockCodeDirectionAndType,
        AccountStockCodeNo,
        CommandBatchNo,
        IntrOrderNo,
        NoGroup,
        None,
        Order_No,
        OrderNo,
        ProductNoCodeNoDir,
        SpecialFlag,
        StockCode,
        StockCodeNo,
        StockDetail,
        TraderAccountStockCode,
        内部订单号,
        无,
        证券代码,
        账户_证券代码,
    }
}

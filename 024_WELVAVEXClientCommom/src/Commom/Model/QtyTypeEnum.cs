// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum QtyTypeEnum
    {
        QtyType_Amt,
        QtyType_Mny,
        交易组净值比例_3,
        交易组昨日估值净值比例_9,
        交易组昨日净值比例_8,
        产品净值比例_11,
        产品昨日估值净值比例_10,
        保证金产品净值比例_25,
        可用比例_5,
        合约价值产品净值比例_26,
        持仓比例_4,
        绝对保证金_14,
        绝对数量_1,
        绝对金额_2,
    }
}

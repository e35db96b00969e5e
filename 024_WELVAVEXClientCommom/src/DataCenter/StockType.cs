// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum StockType
    {
        ETF,
        GEM,
        LOF,
        ST_A,
        Stock,
        STOCK,
        StockThreeOrBelowTwo,
        信用资产,
        改革创设代办股份转让_报价回购_质押式报价回购,
        股票,
        证券类型返售回购,
        证券类型银行间债券借贷,
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum StockType
    {
        // Security types (stock_type): 1 A-share stock (Stocktype.AStock; the screens test stock_type 1 as stocks).
        Stock = 1,
        STOCK = 1,
        股票 = 1,
        // No code states a number for these: numbered from 100, apart from the stated ones.
        ETF = 100,
        GEM,
        LOF,
        ST_A,
        StockThreeOrBelowTwo,
        信用资产,
        改革创设代办股份转让_报价回购_质押式报价回购,
        证券类型返售回购,
        证券类型银行间债券借贷,
    }
}

namespace TradeBase
{
    /// <summary>
    /// 委托方向，在一键买卖界面的买卖方向
    /// </summary>
    public static class Direction
    {
        /// <summary>
        /// 买入
        /// </summary>
        public const int BUY = 1;

        /// <summary>
        /// 卖出
        /// </summary>
        public const int SELL = 2;

        /// <summary>
        /// 目标仓位
        /// </summary>
        public const int TARGET = 3;

        /// <summary>
        /// 融资
        /// </summary>
        public const int RZRQBUY = 5;

        /// <summary>
        /// 融券
        /// </summary>
        public const int RZRQSELL = 6;

        /// <summary>
        /// 融资卖出
        /// </summary>
        public const int RZRQSELL_ZX = 24;

        /// <summary>
        /// 沪港通卖出
        /// </summary>
        public const int HKHQSELL = 7;

        /// <summary>
        /// 沪港通买入
        /// </summary>
        public const int HKHQBUY = 8;

        /// <summary>
        /// 沪港通买入------做T中的买入
        /// </summary>
        public const int HKHQBUY_ZX = 25;

        /// <summary>
        /// 港股融券卖出(平仓)
        /// </summary>
        public const int HKLGSELL = 31;

        // The names the order generator (TradeBaseModel.OrderGeneration) gives the directions: 买/卖 are BUY/SELL,
        // 买券还券/卖券还款 are HKHQBUY/HKHQSELL (as CalcParam.DirName names them), 担保品买入 (a credit
        // account's buy of collateral) is a plain buy, 盈亏比例 (the profit/loss-ratio mode) is 4.
        public const int 买 = BUY;
        public const int 卖 = SELL;
        public const int 盈亏比例 = 4;
        public const int 担保品买入 = BUY;
        public const int 买券还券 = HKHQBUY;
        public const int 卖券还款 = HKHQSELL;

    }

    /// <summary>
    /// 委托
    /// </summary>
    public static class OrderDir
    {
        /// <summary>
        /// 买
        /// </summary>
        public const int BUY = 1;
        
        /// <summary>
        /// 卖
        /// </summary>
        public const int SELL = 2;
        
        /// <summary>
        /// 质押回购正回购
        /// </summary>
        public const int AntiRepo = 3;
        
        /// <summary>
        /// 质押回购逆回购
        /// </summary>
        public const int SellRepo = 4;

        /// <summary>
        /// 融资买入
        /// </summary>
        public const int MarginBuy = 5;

        /// <summary>
        /// 融券卖出
        /// </summary>
        public const int MarginSell = 6;
        
        /// <summary>
        /// 债券购回
        /// </summary>
        public const int BuyReturn = 8;

        /// <summary>
        /// 债券返售
        /// </summary>
        public const int SellReturn = 7;

        /// <summary>
        /// 卖券信用组合还款
        /// </summary>
        public const int OrderDir11 = 11;
        /// <summary>
        /// 卖券还款
        /// </summary>
        public const int OrderDir21 = 21;
        /// <summary>
        /// 买券还回
        /// </summary>
        public const int OrderDir22 = 22;
        /// <summary>
        /// 现金还款
        /// </summary>
        public const int OrderDir31 = 31;
       
    }
}

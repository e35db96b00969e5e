using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    /// <summary>
    /// Lists of order operation ways (Oper_Kind, order_oper_way) that each order screen shows, as
    /// its grids filter by them (OperWayList, Contains) and its pend-order grid executes them
    /// (ExecPendOrder.Start). Each list holds the ways that the screen's own code sends with: its
    /// orders, its strategies (1xxx), its pre-orders (2xxx) and its strategy pre-orders (3xxx). A
    /// Normal list holds the screen's order way alone, as the high-nav order grid's own list
    /// ({ "120" }): the orders that no strategy placed.
    /// </summary>
    public static class OrderOperKindConstType
    {
        /// <summary>
        /// The switch screen's buy-only window (SwitchOrderBaseViewModel, ClientType.SwitchBuy),
        /// whose grids take the basket-buy lists.
        /// </summary>
        public static readonly string[] BasketBuyOrderView = { "75", "1075", "2075", "3075" };

        /// <summary>The switch screen's sell-only window (ClientType.SwitchSell).</summary>
        public static readonly string[] BasketSellOrderView = { "76", "1076", "2076", "3076" };

        /// <summary>The bond trading screen (BondTradViewModel): orders "17", pre-orders "2017".</summary>
        public static readonly string[] BondOrderView = { "17", "2017" };

        /// <summary>The centralized order screen's orders alone (CentralizedOrderInputViewModel).</summary>
        public static readonly string[] CentralizedNormalOrderView = { "121" };

        /// <summary>The centralized order screen (CentralizedOrderInputViewModel).</summary>
        public static readonly string[] CentralizedOrderView = { "121", "1121", "2121", "3121" };

        /// <summary>
        /// The stock command execution screen (StockCommandExeViewModel, and its command summary's
        /// single execution, LDStockExeCommandSumInfoViewModel): orders "15", strategies "1015".
        /// </summary>
        public static readonly string[] CommandOrderView = { "15", "1015" };

        /// <summary>The document command screen's orders alone ("88").</summary>
        public static readonly string[] DocOrderNormalView = { "88" };

        /// <summary>
        /// The document command screen (DocumentCommandInfoViewModel, TradeBaseModel): orders "88"
        /// and strategies "1016".
        /// </summary>
        public static readonly string[] DocOrderView = { "88", "1016" };

        /// <summary>The document command screen's strategies ("1016").</summary>
        public static readonly string[] DocStrategyView = { "1016" };

        /// <summary>The high-nav order screen (HighNavOrderInputViewModel).</summary>
        public static readonly string[] HighNavOrderView = { "120", "1120", "2120", "3120" };

        /// <summary>The Hong Kong multi-account order screen's orders alone.</summary>
        public static readonly string[] MultHKNormalOrderView = { "71" };

        /// <summary>
        /// The Hong Kong multi-account order screen (MulitOrderHKViewModel; its position pre-orders
        /// "2071" too).
        /// </summary>
        public static readonly string[] MultHKOrderView = { "71", "1071", "2071", "3071" };

        /// <summary>The multi-account order screen's orders alone.</summary>
        public static readonly string[] MultNormalOrderView = { "13" };

        /// <summary>
        /// The multi-account order screen (MulitOrderViewModel; its position pre-orders "2013" too).
        /// </summary>
        public static readonly string[] MultOrderView = { "13", "1013", "2013", "3013" };

        /// <summary>The margin multi-account order screen's orders alone.</summary>
        public static readonly string[] MultRZRQNormalOrderView = { "81" };

        /// <summary>The margin multi-account order screen (MultiRzrqOrderViewModel).</summary>
        public static readonly string[] MultRZRQOrderView = { "81", "1081", "2081", "3081" };

        /// <summary>
        /// The margin command execution screen (MarginCommandExeViewModel, and its command
        /// summary's single execution, MarginExeCommandSumInfoViewModel): orders "82", strategies
        /// "1082".
        /// </summary>
        public static readonly string[] RZRQCommandOrderView = { "82", "1082" };

        /// <summary>The single order screen (SingleOrderViewModel): orders "11", pre-orders "2011".</summary>
        public static readonly string[] SingleView = { "11", "2011" };

        /// <summary>
        /// The strategy order screen (SingleStrategyOrderViewModel, whose parameters are the stock
        /// algorithm grids' settings): strategies "1011", strategy pre-orders "3011".
        /// </summary>
        public static readonly string[] StrategyView = { "1011", "3011" };

        /// <summary>
        /// The switch command execution screen (SwitchOrderBaseViewModel, ClientType.SwitchExCancel:
        /// its strategy menu 11013020 is the one its strategy grids export).
        /// </summary>
        public static readonly string[] SwithCommandOrderView = { "25", "1025", "2025", "3025" };

        /// <summary>
        /// The switch order screen (SwitchOrderBaseViewModel's other mode, strategy menu 11022020,
        /// as its strategy grids export).
        /// </summary>
        public static readonly string[] SwithOrderView = { "64", "1064", "2064", "3064" };

        /// <summary>The T0 order screen (T0BasicDlgViewModel): orders "14".</summary>
        public static readonly string[] T0OrderView = { "14" };
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    /// <summary>
    /// Lists of order operation ways (Oper_Kind) that each order screen shows, as the screens
    /// filter by them (OperWayList, Contains). The ways of each screen are not known here: the
    /// lists are empty until they are filled in.
    /// </summary>
    public static class OrderOperKindConstType
    {
        public static readonly string[] BasketBuyOrderView = new string[0];
        public static readonly string[] BasketSellOrderView = new string[0];
        public static readonly string[] BondOrderView = new string[0];
        public static readonly string[] CentralizedNormalOrderView = new string[0];
        public static readonly string[] CentralizedOrderView = new string[0];
        public static readonly string[] CommandOrderView = new string[0];
        public static readonly string[] DocOrderNormalView = new string[0];
        public static readonly string[] DocOrderView = new string[0];
        public static readonly string[] DocStrategyView = new string[0];
        public static readonly string[] HighNavOrderView = new string[0];
        public static readonly string[] MultHKNormalOrderView = new string[0];
        public static readonly string[] MultHKOrderView = new string[0];
        public static readonly string[] MultNormalOrderView = new string[0];
        public static readonly string[] MultOrderView = new string[0];
        public static readonly string[] MultRZRQNormalOrderView = new string[0];
        public static readonly string[] MultRZRQOrderView = new string[0];
        public static readonly string[] RZRQCommandOrderView = new string[0];
        public static readonly string[] SingleView = new string[0];
        public static readonly string[] StrategyView = new string[0];
        public static readonly string[] SwithCommandOrderView = new string[0];
        public static readonly string[] SwithOrderView = new string[0];
        public static readonly string[] T0OrderView = new string[0];
    }
}

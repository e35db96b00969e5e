/*
 * Holds the inputs of a switch or allocation run as plain settable fields and properties: display
 * names, account and position counts and totals, direction codes, the basket, a volume,
 * per-account sums, and the chosen CreatePolicy. The static GetCreatePolicy picks that policy from
 * a numeric quantity-type code and whether the list being built is a position list or a basket
 * list. Apart from AvliableRatio, which reads configuration when an instance is created, the class
 * does no work itself.
 */
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;

namespace TradeBase
{
    public class SwitchParam
    {
        public string QtyTypeName { get; set; }
        public string QtyTypeUnit { get; set; }
        public string AllotType { get; set; }
        public string BasketName { get; set; }
        public double TotalAccountWeight;//账户总权重
        public int AccountCount;//账户数量
        public int PosiCount;//持仓数量
        public double TotalAccountNav;//账户总资产
        public bool IsRzRq;//是否融资融券持仓已经篮子成分
        public bool IsCommand; //操作方式
        public int PositiveDir;//正油市
        public int NegativeDir;//反油市
        public int Dir; //买卖方向
        /// <summary>
        /// Computed per instance as 1 / (1 + estimated_rate / 1000), with estimated_rate read from
        /// ABROTSYS settings. With no setting the rate is 0 and the ratio is 1; with estimated_rate
        /// 5 it is 1 / 1.005, about 0.995. The setting is read only at construction, so later
        /// config changes don't reach an existing instance.
        /// </summary>
        public double AvliableRatio = (1d / (1d + (ConfigCenter.Instance.GetConfigDouble(ConfigType.ABROTSYS, "estimated_rate", 0) / 1000))); //资用比率 计算换算系数
        public int AllotTye; //资产分配
        /// <summary>
        /// Left at the enum's default value until assigned; GetCreatePolicy is the way shown here
        /// to compute it.
        /// </summary>
        public CreatePolicy CreatePolicy;
        public BasketModel BasketInfo;//篮子
        public double Volume;//数量
        /// <summary>
        /// Both dictionaries are null until assigned; the first is keyed by int, the second by
        /// string.
        /// </summary>
        public Dictionary<int, double> DicAccountSumValue;//账户下持仓合计
        public Dictionary<string, int> DicAccountPosiCount;//账号下持仓个数

        /// <summary>
        /// Maps a quantity-type code plus list type to a policy. Most codes have a position form
        /// and a basket form, while some exist for only one list type. Any other list type, or a
        /// code not listed, yields CreatePolicy.Null. Example: qtyType 3 with ListType.Posi gives
        /// NavRatio, with ListType.Basket gives BasketNavRatio, and with any other list type gives
        /// Null.
        /// </summary>
        public static CreatePolicy GetCreatePolicy(int qtyType, ListType ListType)
        {
            switch (qtyType)
            {
                // Code 1 returns BasketAmount whatever the list type, even for a position list.
                case 1:
                    return CreatePolicy.BasketAmount;
                case 4:
                    // The parameter shares its name with its type; inside the method the name
                    // means the parameter, and member access such as ListType.Posi still resolves
                    // through the enum type.
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.PositionRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketPosiRatio;
                    }
                    return CreatePolicy.Null;
                case 2:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.SingleAccountAmt;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketAmt;
                    }
                    return CreatePolicy.Null;
                // Code 6, like 21 and 1025, is only defined for position lists; a basket list gets
                // Null.
                case 6:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.SingleAccountReservationAmtRatio;
                    }
                    return CreatePolicy.Null;
                // Codes 9, 10, 11 and 18, like 3, each have a position policy and a basket policy;
                // adding 1000 to any of these five gives the Target variant of the same pair, e.g.
                // 11 maps to ProdNavRatio and 1011 to TargetProdNavRatio.
                case 3:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.NavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketNavRatio;
                    }
                    return CreatePolicy.Null;
                case 9:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.BeginEvaluNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketBeginEvaluNavRatio;
                    }
                    return CreatePolicy.Null;
                case 11:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.ProdNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketProdNavRatio;
                    }
                    return CreatePolicy.Null;
                case 18:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.ProdBeginNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketProdBeginNavRatio;
                    }
                    return CreatePolicy.Null;
                case 10:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.ProdBeginEvaluNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketProdBeginEvaluNavRatio;
                    }
                    return CreatePolicy.Null;
                // Code 20 gives TotalAmt or BasketTotalAmt; code 21, whose TotalQty counts
                // quantity rather than amount, has no basket form.
                case 20:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TotalAmt;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketTotalAmt;
                    }
                    return CreatePolicy.Null;
                case 21:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TotalQty;
                    }
                    return CreatePolicy.Null;
                // Codes 23 and 24, and 1020 through 1024, are only defined for basket lists; a
                // position list gets Null.
                case 23:
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleNavRatio;
                    }
                    return CreatePolicy.Null;
                case 24:
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleBeginEvaluNavRatio;
                    }
                    return CreatePolicy.Null;
                case 25:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.BeginRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketBeginRatio;
                    }
                    return CreatePolicy.Null;
                case 26:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.SingleBeginRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleBeginRatio;
                    }
                    return CreatePolicy.Null;
                case 27:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.ProductAssetChange;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleProductAssetChange;
                    }
                    return CreatePolicy.Null;
                // Example: GetCreatePolicy(1003, ListType.Basket) returns BasketTargetNavRatio,
                // while GetCreatePolicy(1003, ListType.Posi) returns TargetNavRatio.
                case 1003:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TargetNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketTargetNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1009:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TargetBeginEvaluNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketTargetBeginEvaluNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1011:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TargetProdNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketTargetProdNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1018:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TargetProdBeginNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketTargetProdBeginNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1010:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TargetProdBeginEvaluNavRatio;
                    }
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketTargetProdBeginEvaluNavRatio;
                    }
                    return CreatePolicy.Null;
                // Unlike the pairs above, 1025 is not the Target form of code 25's policy: it
                // yields TargetCostRatio, for position lists only.
                case 1025:
                    if (ListType == ListType.Posi)
                    {
                        return CreatePolicy.TargetCostRatio;
                    }
                    return CreatePolicy.Null;
                // Like code 1, 1019 returns its policy without checking the list type.
                case 1019:
                    return CreatePolicy.TargetBasketAmount;
                case 1024:
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleTargetNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1020:
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleTargetBeginEvaluNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1021:
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleTargetProdNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1022:
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleTargetProdBeginNavRatio;
                    }
                    return CreatePolicy.Null;
                case 1023:
                    if (ListType == ListType.Basket)
                    {
                        return CreatePolicy.BasketSingleTargetProdBeginEvaluNavRatio;
                    }
                    return CreatePolicy.Null;
                // Codes absent here, including 0, 5, 7 and 8, fall through to Null, as does any
                // list type that a case doesn't name.
                default:
                    return CreatePolicy.Null;
            }

        }

    }
}

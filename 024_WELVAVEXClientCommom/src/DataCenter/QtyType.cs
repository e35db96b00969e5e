/*
 * Gives each quantity type, and one allotment type, a fixed int that the screens switch on and
 * send instead of writing the literal. Being const, each value is compiled into the code that uses
 * it, so a changed number reaches a caller only when that caller is rebuilt. The names are kept as
 * spelled, including the Chinese ones, and callers must use them exactly.
 */
using System;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The quantity types (how an order's quantity is given) as the int numbers the screens
    /// switch on and send. The numbers that the screens name in comments are kept; the others
    /// are distinct numbers of this program (from 1000 up) so that no two quantity types share one.
    /// </summary>
    public static class QtyType
    {
        /// <summary>
        /// The numbers from 1000 up are handed out in the order the names are listed here. They
        /// start with this one at 1000 and end at 1066 with the last Chinese-named constant.
        /// </summary>
        public const int AbolutAmtMode = 1000;
        public const int Absolute_Amount = 1001;
        public const int Absolute_Qty = 1002;
        public const int AbsoluteMargin = 1003;
        public const int AbsoluteMoney = 1004;
        public const int AbsoluteQty = 1005;
        public const int AbsoluteQtyMode = 1006;
        /// <summary>
        /// Below 1000 the class uses 3, 8, 9, 10, 11, 15, 16, 17, 19, 21, 22 and 27. A new constant
        /// that takes one of these, or one from 1000 to 1066 other than 1024, would share a number.
        /// </summary>
        public const int ACCONTNAV_RATIO = 15;
        public const int ACCOUNT_OCCUPY_RATIO = 27;
        public const int ADJUST_ASSET_PERCENT = 1007;
        public const int AimMarketQtyMode = 1008;
        public const int AllNum = 1009;
        public const int AssetQtyMode = 1010;
        public const int AvalQtyMode = 1011;
        public const int BeforeGroupNavPercent = 1012;
        public const int BeforeProductNavPercent = 1013;
        public const int BeginAmtPercent = 1014;
        public const int BeginAssetPercent = 1015;
        public const int BeginAvalQtyMode = 1016;
        public const int BeginPercent = 1017;
        public const int BeginPosiMode = 1018;
        public const int BeginQtyPercent = 1019;
        public const int CombNetAssetRatio = 1020;
        public const int CombPreEvaluNetAssetRatio = 1021;
        public const int CombPreNetAssetRatio = 1022;
        public const int CostRateNum = 1023;
        // The allotment type 指定顺序 (not a quantity type), 10 as the allotment lists number it.
        public const int DesignatedSequence = 10;
        /// <summary>
        /// CostRateNum has 1023 and this one has 1025: no constant here is given 1024.
        /// </summary>
        public const int DivergenceAmountQtyMode = 1025;
        public const int DivergenceQtyMode = 1026;
        public const int EachNum = 1027;
        public const int HoldQtyMode = 1028;
        public const int LS = 11;
        public const int Margin = 1029;
        public const int MarginNetAssetRatio = 1030;
        public const int MarketValueNetAssetRatio = 1031;
        public const int MoneyNum = 1032;
        /// <summary>
        /// MS and DesignatedSequence are both 10, so a switch cannot carry case labels for both
        /// constants, and a value of 10 alone can't tell them apart.
        /// </summary>
        public const int MS = 10;
        public const int Nav_Ratio = 1033;
        public const int NavQtyMode = 1034;
        public const int NetAsset = 1035;
        public const int NetAssetRatio = 1036;
        public const int NoLimitNetAssetRatio = 1037;
        public const int NPairQty = 1038;
        public const int Num = 1039;
        public const int OrderPriceAuto = 1040;
        public const int PAirQty = 1041;
        public const int PdNetAssetRatio = 1042;
        public const int PdPreEvaluNetAssetRatio = 1043;
        public const int PLACE_RATIO = 16;
        public const int Place_withdrawal_ratio = 19;
        public const int Pord_Ratio = 1044;
        public const int PosiRateNum = 1045;
        public const int Position_Ratio = 1046;
        public const int PreserveAmtMode = 1047;
        public const int PreserveBeginPosiMode = 1048;
        public const int PreservePosiMode = 1049;
        public const int ProdAdjustAssetQtyMode = 1050;
        public const int ProdAssetQtyMode = 1051;
        public const int ProdHoldingMktMode = 1052;
        public const int ProdNavHKQtyMode = 1053;
        public const int ProdTotalAssetQtyMode = 1054;
        public const int ProductBeginAssetPercent = 1055;
        public const int ProductNavQtyMode = 1056;
        public const int ProductYdNavEstQtyMode = 1057;
        public const int RATIO_INDEX = 8;
        public const int RemainRatio = 1058;
        public const int RISK_RATIO = 3;
        public const int SMALL_RATIO = 9;
        public const int Total = 1059;
        public const int TotalAssetQtyMode = 1060;
        public const int TradeGrpYdNavEstQtyMode = 1061;
        public const int TradeGrpYdNavQtyMode = 1062;
        public const int Volume = 1063;
        public const int X_RATIO = 21;
        public const int X_RATIO_EX = 22;
        public const int X_RATIO_IP = 17;
        /// <summary>
        /// Chinese names are ordinary C# identifiers, and each of these three has its own number
        /// like the others.
        /// </summary>
        public const int 产品调整 = 1064;
        public const int 输入数量按产品净资产向基准产品对齐 = 1065;
        public const int 输入金额按产品净资产向基准产品对齐 = 1066;
    }
}

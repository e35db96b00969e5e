using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Message
{
    /// <summary>
    /// The codes by which a multi-account order is split over its accounts, numbered as the
    /// margin screens list them (their quantity and allocation types) and store their directions.
    /// </summary>
    public partial class DistributeCode
    {
        /// <summary>
        /// How an account whose share comes out false is treated (enable_false_type; 0 the default).
        /// </summary>
        public enum AccountFalseType
        {
            Zero = 0,
            Ratio = 1,
        }

        /// <summary>
        /// How a total is allocated over the accounts.
        /// </summary>
        public enum AllotType
        {
            Avg = 1,
            Weight = 2,
            NAV = 3,
            CurrentRatio = 4,
            BeginRatio = 5,
        }

        /// <summary>
        /// How the order's quantity is given.
        /// </summary>
        public enum QtyType
        {
            Qty = 1,
            Amount = 2,
            NAVRatio = 3,
            PosRatio = 4,
            AvailRatio = 5,
            AvailAssetRatio = 6,
            StartHoldRatio = 7,
            BeginYesNAVRatio = 8,
            StartEvaluNAVRatio = 9,
            BeginEvalNAVRatio = 10,
            TradeGroupProdRatio = 11,
            DebtRatio = 12,
            Margin = 14,
            AssetProdRatio = 17,
            TradeGroupProdAllAssetRatio = 19,
            BeginAvailRatio = 23,
            AvailMarginRatio = 28,
            ProdRatio = 29,
            ProdCashRatio = 30,
        }

        /// <summary>
        /// What is done with a sell share below one lot (sell_zero_deal; 0, the default, rounds down).
        /// </summary>
        public enum SellZeroMethod
        {
            BenWei = 1,
            OutOfStock = 2,
        }

        /// <summary>
        /// The order's direction on the margin screens.
        /// </summary>
        public enum TraderDir
        {
            T_Buy = 1,
            T_Sell = 2,
            T_MarginBuy_June = 5,
            T_MarginSell_June = 6,
            T_Repay = 7,
            T_Subscribe = 9,
        }
    }
}

using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Commom.Exceptions
{
    /// <summary>
    /// The securities trading fees of the asset accounts, by code (loaded after sign-in,
    /// CenterLoads, pubL.2.32): a fee is the traded amount times the rate, at least the minimum
    /// fee. The reverse repo screen asks it how many units fit in an amount with their fee.
    /// </summary>
    public partial class TradingFeeDC : KeyedDC<string, TradingFeeData>
    {
        /// <summary>A bond unit's amount in the reverse repo screen (its price, 100).</summary>
        private const double BondUnitAmount = 100;

        public TradingFeeDC()
            : base(f => KeyOf(f.AssetAccoNo, f.ExchNo, f.StockCode))
        {
        }

        public static TradingFeeDC Ins { get; set; } = new TradingFeeDC();

        /// <summary>
        /// The most units (a multiple of stepQty) whose amount at 100 a unit, with its fee, fits in
        /// netAssets; without a kept fee of the code the fee is 0.
        /// </summary>
        public long CalcSecuBondMaxQty(int assetAccoNo, int exchNo, string stockCode, double netAssets, long stepQty)
        {
            if (stepQty <= 0 || netAssets <= 0)
            {
                return 0;
            }
            TradingFeeData fee = FastFindFirst(KeyOf(assetAccoNo, exchNo, stockCode));
            double ratio = fee == null ? 0 : fee.FeeRatio;
            long steps = (long)Math.Floor(netAssets / (stepQty * BondUnitAmount * (1 + ratio)));
            while (steps > 0 && Cost(steps * stepQty, fee) > netAssets)
            {
                steps--;
            }
            return steps * stepQty;
        }

        /// <summary>
        /// What a buy of qty at price takes: its amount with the kept fee of the code (none kept: no fee).
        /// </summary>
        public double AmountWithFee(int assetAccoNo, int exchNo, string stockCode, double qty, double price)
        {
            TradingFeeData fee = FastFindFirst(KeyOf(assetAccoNo, exchNo, stockCode));
            double amount = qty * price;
            return fee == null ? amount : amount + Math.Max(amount * fee.FeeRatio, fee.MinFee);
        }

        private static double Cost(long qty, TradingFeeData fee)
        {
            double amount = qty * BondUnitAmount;
            return fee == null ? amount : amount + Math.Max(amount * fee.FeeRatio, fee.MinFee);
        }

        private static string KeyOf(int assetAccoNo, int exchNo, string stockCode)
        {
            return assetAccoNo + "|" + exchNo + "|" + stockCode;
        }
    }

    /// <summary>The fee of a code traded through an asset account: rate of the amount, minimum fee.</summary>
    public class TradingFeeData
    {
        public int AssetAccoNo { get; set; }
        public int ExchNo { get; set; }
        public string StockCode { get; set; }
        public double FeeRatio { get; set; }
        public double MinFee { get; set; }
    }
}

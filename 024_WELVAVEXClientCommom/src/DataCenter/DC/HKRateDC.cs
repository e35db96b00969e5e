using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The rate that turns a Hong Kong connect price or amount into the account's currency, from
    /// the reference rates HKExchangeRateDataCenter loads after sign-in: exchange 3 (沪港通) takes the
    /// Shanghai rates, exchange 4 (深港通) the Shenzhen ones; every other exchange trades in the
    /// account's currency (rate 1). The kind is the callers': 1 buy, 2 sell, 3 the middle (target)
    /// rate; a direction number counts as buy or sell by its side (DirectionConst), any other as middle.
    /// The rates are the same for every account and the day's only, so account, product and date
    /// don't change them.
    /// </summary>
    public partial class HKRateDC
    {
        public static HKRateDC Ins { get; set; } = new HKRateDC();

        public double GetRate(AccountKey account, int exchangeNo, int dir)
        {
            return GetRate(exchangeNo, dir);
        }

        public double GetRate(AccountKey account, int exchangeNo, int dir, string currencyType)
        {
            return GetRate(exchangeNo, dir);
        }

        public double GetRate(int commandDate, AccountKey account, int exchangeNo, int dir)
        {
            return GetRate(exchangeNo, dir);
        }

        public double GetRate(int exchangeNo, string currencyType, int productNo)
        {
            return GetRate(exchangeNo, 3);
        }

        public double GetRate(int exchangeNo, string currencyType, int productNo, int dir)
        {
            return GetRate(exchangeNo, dir);
        }

        public double GetRate(HKRateType kind, int date, AccountKey account, int exchangeNo, int productNo, string currencyType, bool arg6 = false)
        {
            return GetRate(exchangeNo, (int)kind);
        }

        public double GetAvgRate(int exchangeNo)
        {
            return GetRate(exchangeNo, 3);
        }

        public double GetBuyingRate(int exchangeNo)
        {
            return GetRate(exchangeNo, 1);
        }

        public double GetSellingRate(int exchangeNo)
        {
            return GetRate(exchangeNo, 2);
        }

        private static double GetRate(int exchangeNo, int dir)
        {
            if (exchangeNo != 3 && exchangeNo != 4)
            {
                return 1;
            }
            var rates = HKExchangeRateDataCenter.Instance.HKExchangeRate;
            double buy = exchangeNo == 3 ? rates.sh_hk_buy_ref_rate : rates.sz_hk_buy_ref_rate;
            double sell = exchangeNo == 3 ? rates.sh_hk_sell_ref_rate : rates.sz_hk_sell_ref_rate;
            if (DirectionConst.PositiveDir.Contains(dir))
            {
                return buy;
            }
            if (DirectionConst.NegativeDir.Contains(dir))
            {
                return sell;
            }
            return (buy + sell) / 2;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The capital of each account (product, asset account, exchange group) of the securities (Secu)
    /// and futures (Futu) desks; a product's figures are the sums over its accounts.
    /// </summary>
    public partial class CapitalDC : KeyedDC<AccountKey, CapitalData>
    {
        public CapitalDC()
            : base(c => new AccountKey((int)c.Account.Product.No, (int)c.Account.AssetAccount.No, (int)c.Account.ExchGroup.No))
        {
        }

        public static CapitalDC Futu { get; set; } = new CapitalDC();

        public static CapitalDC Secu { get; set; } = new CapitalDC();

        public CapitalData FastFindFirst(int productNo, int assetAccoNo, int exchGroupNo)
        {
            return FastFindFirst(new AccountKey(productNo, assetAccoNo, exchGroupNo));
        }

        /// <summary>The capital records of a product's accounts.</summary>
        public List<CapitalData> GetCapital(int productNo)
        {
            return FindAll(c => c.Account != null && (int)c.Account.Product.No == productNo);
        }

        public CapitalData GetCapital(int productNo, int assetAccoNo, int exchGroupNo)
        {
            return FastFindFirst(productNo, assetAccoNo, exchGroupNo);
        }

        /// <summary>The product's available funds (for commands, or for orders), summed over its accounts.</summary>
        public double GetAvailable(int productNo, bool isCommand)
        {
            return GetCapital(productNo).Sum(c => Available(c, isCommand));
        }

        public double GetAvailable(int productNo, int assetAccoNo, int exchGroupNo, bool isCommand)
        {
            CapitalData capital = GetCapital(productNo, assetAccoNo, exchGroupNo);
            return capital == null ? 0 : Available(capital, isCommand);
        }

        /// <summary>The product's available funds at the start of the day, summed over its accounts.</summary>
        public double GetBeginAvailable(int productNo, bool isCommand)
        {
            return GetCapital(productNo).Sum(c => BeginAvailable(c, isCommand));
        }

        public double GetBeginAvailable(int productNo, int assetAccoNo, int exchGroupNo, bool isCommand)
        {
            CapitalData capital = GetCapital(productNo, assetAccoNo, exchGroupNo);
            return capital == null ? 0 : BeginAvailable(capital, isCommand);
        }

        private static double Available(CapitalData capital, bool isCommand)
        {
            return isCommand ? capital.AvailableCommand : Convert.ToDouble((object)capital.Available ?? 0d);
        }

        private static double BeginAvailable(CapitalData capital, bool isCommand)
        {
            return isCommand ? capital.BeginAvailableCommand : capital.BeginAvailable;
        }
    }
}

/*
 * Treats basket constituents as equal when their StockModel's StockCodeNo matches, so sets,
 * dictionaries or Distinct keep one entry per stock.
 */
using System.Collections.Generic;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    /// <summary>Two basket constituents are the same when they hold the same stock (StockCodeNo).</summary>
    public partial class ComposStockModelComparer : IEqualityComparer<ComposStockModel>
    {
        public bool Equals(ComposStockModel x, ComposStockModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            // A null constituent, or one without a StockModel, equals only itself.
            if (x?.StockModel == null || y?.StockModel == null)
            {
                return false;
            }
            return x.StockModel.StockCodeNo == y.StockModel.StockCodeNo;
        }

        public int GetHashCode(ComposStockModel obj)
        {
            // The code number itself is the hash, consistent with Equals; null cases hash to 0.
            return obj?.StockModel == null ? 0 : obj.StockModel.StockCodeNo;
        }
    }
}

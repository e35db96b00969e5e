/*
 * Provides Telerik aggregate functions that total one numeric field of ProductSwitchInfo rows for
 * grid summaries. Each wrapper class stores a lambda in AggregationExpression, and that lambda
 * passes the items Telerik supplies to a matching static method of ProductSwitchCalcFunction.
 * Every one of those methods walks the sequence once and adds the chosen field into a double that
 * starts at 0. Only rows whose viewLevel is exactly 1 are counted, so an empty sequence, or one
 * with no level-1 rows, yields 0.
 */
using System.Collections.Generic;
using Telerik.Windows.Data;
using TradeBase.BaseInfo;

namespace TradeBase.Help.CustomTelerikAggregateFunction
{
    /// <summary>
    /// Like every wrapper below, it keeps no state: the constructor is its only member and the
    /// assigned lambda is the whole aggregation. To change what a total shows, change the called
    /// method, not this class.
    /// </summary>
    public class ProductSwitchQtyAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchQtyAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumQty(items);
        }
    }

    public class ProductSwitchAmtAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchAmtAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumAmt(items);
        }
    }

    public class ProductSwitchAvliabeAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchAvliabeAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumAvliable(items);
        }
    }

    public class ProductSwitchAvliabeQtyAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchAvliabeQtyAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumAvliableQty(items);
        }
    }

    public class ProductSwitchBeginAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchBeginAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumBegin(items);
        }
    }

    public class ProductSwitchPosiAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchPosiAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumPosi(items);
        }
    }

    public class ProductSwitchPosiAmtAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchPosiAmtAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumPosiAmt(items);
        }
    }

    public class ProductSwitchNavAggregateFunction : AggregateFunction<ProductSwitchInfo, double>
    {
        public ProductSwitchNavAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumNav(items);
        }
    }

    /// <summary>
    /// Static helpers shared by the wrappers above. All eight methods repeat the same loop with a
    /// different ProductSwitchInfo field, so a change to the filtering rule must be made in all
    /// eight to keep the totals consistent.
    /// </summary>
    public static class ProductSwitchCalcFunction
    {
        public static double CaclSumQty(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                // Rows at any viewLevel other than 1 are skipped before their value is read. For
                // example, rows with viewLevel 1, 2, 1 and Qty 10, 5, 7 give 10 + 7 = 17. A null
                // source makes the foreach throw NullReferenceException, because there is no null
                // check first.
                if (item.viewLevel != 1)
                    continue;
                amt = amt + item.Qty;
            }
            return amt;
        }

        public static double CaclSumAvliable(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                if (item.viewLevel != 1)
                    continue;
                amt = amt + item.Available;
            }
            return amt;
        }

        public static double CaclSumPosi(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                if (item.viewLevel != 1)
                    continue;
                amt = amt + item.CurrQty;
            }
            return amt;
        }

        public static double CaclSumBegin(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                if (item.viewLevel != 1)
                    continue;
                amt = amt + item.BeginQty;
            }
            return amt;
        }

        public static double CaclSumPosiAmt(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                if (item.viewLevel != 1)
                    continue;
                // The position-amount total adds RMBHoldingAmt, while CaclSumPosi above adds
                // CurrQty. The Posi and PosiAmt wrappers map to these two different fields.
                amt = amt + item.RMBHoldingAmt;
            }
            return amt;
        }

        public static double CaclSumAmt(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                if (item.viewLevel != 1)
                    continue;
                amt = amt + item.Amt;
            }
            return amt;
        }

        public static double CaclSumNav(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                if (item.viewLevel != 1)
                    continue;
                amt = amt + item.ReferNav;
            }
            return amt;
        }

        /// <summary>
        /// Declared internal rather than public, so code outside this assembly can't call it
        /// directly. ProductSwitchAvliabeQtyAggregateFunction can reach it because it sits in the
        /// same assembly.
        /// </summary>
        internal static double CaclSumAvliableQty(IEnumerable<ProductSwitchInfo> source)
        {
            double amt = 0d;
            foreach (ProductSwitchInfo item in source)
            {
                if (item.viewLevel != 1)
                    continue;
                amt = amt + item.AvailableQty;
            }
            return amt;
        }
    }
}

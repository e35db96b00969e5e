/*
 * Supplies Telerik aggregate functions that each total one double field across grid items, in two
 * families. The first three wrap static sums over ProductSwitchNewListModel and
 * ProductSwitchDistributeModel rows and count only rows whose level is 1. The rest wrap static
 * sums over AccountItem rows and count only items with IsSelect set. Those read the value from the
 * item itself, its AccountInfo or its StockPositionInfo, and skip items where the needed object is
 * null. Each wrapper's constructor only stores a lambda in AggregationExpression, which Telerik
 * evaluates with the items being aggregated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchNewTrade.Model;

namespace TradeBase.Help.CustomTelerikAggregateFunctionNew
{
    /// <summary>
    /// Has the same name as the wrapper in the older CustomTelerikAggregateFunction namespace, but
    /// is typed for ProductSwitchNewListModel. The namespace decides which one is used, so code
    /// that imports both namespaces must qualify the name. It totals Abs_Amt_RMB through CaclSumAmt
    /// below.
    /// </summary>
    public class ProductSwitchAmtAggregateFunction : AggregateFunction<ProductSwitchNewListModel, double>
    {
        public ProductSwitchAmtAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclSumAmt(items);
        }
    }

    /// <summary>
    /// This wrapper and the next aggregate ProductSwitchDistributeModel rows. They sum Command_Qty
    /// and Command_Amt respectively, using the same level-1 filter as the list model.
    /// </summary>
    public class ProductSwitchQtyDisbuteAggregateFunction : AggregateFunction<ProductSwitchDistributeModel, double>
    {
        public ProductSwitchQtyDisbuteAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclDistributeSumQty(items);
        }
    }

    public class ProductSwitchAmtDisbuteAggregateFunction : AggregateFunction<ProductSwitchDistributeModel, double>
    {
        public ProductSwitchAmtDisbuteAggregateFunction()
        {
            this.AggregationExpression = items => ProductSwitchCalcFunction.CaclDistributeSumAmt(items);
        }
    }

    /// <summary>
    /// Also shares its name with the static class in the older namespace. Each method adds into a
    /// double from 0 in a single pass. Unlike the AccountItem helpers further down, these have no
    /// null check, so a null source throws in the foreach.
    /// </summary>
    public static class ProductSwitchCalcFunction
    {
        public static double CaclSumAmt(IEnumerable<ProductSwitchNewListModel> source)
        {
            double amt = 0d;
            foreach (ProductSwitchNewListModel item in source)
            {
                // Only level 1 rows count. With rows at levels 1, 2, 1 whose Abs_Amt_RMB is 300,
                // 120 and 80, the result is 300 + 80 = 380. An empty source, or one with no
                // level-1 rows, returns 0.
                if (item.level != 1)
                    continue;
                amt = amt + item.Abs_Amt_RMB;
            }
            return amt;
        }

        public static double CaclDistributeSumQty(IEnumerable<ProductSwitchDistributeModel> source)
        {
            double amt = 0d;
            foreach (ProductSwitchDistributeModel item in source)
            {
                if (item.level != 1)
                    continue;
                amt = amt + item.Command_Qty;
            }
            return amt;
        }

        public static double CaclDistributeSumAmt(IEnumerable<ProductSwitchDistributeModel> source)
        {
            double amt = 0d;
            foreach (ProductSwitchDistributeModel item in source)
            {
                if (item.level != 1)
                    continue;
                amt = amt + item.Command_Amt;
            }
            return amt;
        }
    }

    /// <summary>
    /// From here on, each wrapper targets AccountItem and forwards to one static method of
    /// SelectCalcSumPandlFunction. The total therefore covers only rows whose IsSelect is true, not
    /// every row in the group.
    /// </summary>
    public class SelectNAVSumPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectNAVSumPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectNAVSumPandl(items);
        }
    }

    public class SelectAvailableSumPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectAvailableSumPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectAvailableSumPandl(items);
        }
    }

    public class SelectBeginQtySumPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectBeginQtySumPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectBeginQtySumPandl(items);
        }
    }

    public class SelectBeginAmtSumPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectBeginAmtSumPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectBeginAmtSumPandl(items);
        }
    }

    public class SelectOrderAvailableQtyPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectOrderAvailableQtyPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectOrderAvailableQtySumPandl(items);
        }
    }

    /// <summary>
    /// This wrapper reads from StockPositionInfo rather than AccountInfo, as do the hold-amount,
    /// order-available and begin-quantity wrappers. The market-share wrapper reads the AccountItem
    /// directly, and all the others read AccountInfo fields.
    /// </summary>
    public class SelectCurrentQtyPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectCurrentQtyPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectCurrentQtySumPandl(items);
        }
    }

    public class SelectHoldAmtPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectHoldAmtPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectHoldAmtSumPandl(items);
        }
    }

    public class SelectProductNavPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectProductNavPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectProductNAVSumPandl(items);
        }
    }

    public class SelectBeginNavPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectBeginNavPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectBeginNAVSumPandl(items);
        }
    }
    public class SelectTodayPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectTodayPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectTodayPandlSum(items);
        }
    }


    public class SelectBeginEvaNavPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectBeginEvaNavPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectBeginEvaNAVSumPandl(items);
        }
    }

    public class SelectProductBeginEvaNavPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectProductBeginEvaNavPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectProductBeginEvaNAVSumPandl(items);
        }
    }
    public class SelectFirstAssetPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectFirstAssetPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectFirstAssetSumPandl(items);
        }
    }


    public class SelectProductFirstAssetPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectProductFirstAssetPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectProductFirstAssetSumPandl(items);
        }
    }

    public class SelectTradeCaptAmtPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectTradeCaptAmtPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectTradeCaptAmtSumPandl(items);
        }
    }

    public class SelectTotalReceAmtPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectTotalReceAmtPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectTotalReceAmtSumPandl(items);
        }
    }

    public class SelectTotalPayAmtPandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectTotalPayAmtPandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectTotalPayAmtSumPandl(items);
        }
    }

    public class SelectMarketSharePandlFunction : AggregateFunction<AccountItem, double>
    {
        public SelectMarketSharePandlFunction()
        {
            this.AggregationExpression = items => SelectCalcSumPandlFunction.CalcSelectMarketShareSumPandl(items);
        }
    }

    /// <summary>
    /// Holds the static sums used by the AccountItem wrappers. It derives from
    /// AggregateFunction&lt;AccountItem, double&gt; but declares no constructor, and the wrappers
    /// only call its static methods through the class name.
    /// </summary>
    public class SelectCalcSumPandlFunction : AggregateFunction<AccountItem, double>
    {
        public static double CalcSelectMarketShareSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            // Returns 0 for a null or empty source before the loop, so the foreach never sees
            // null. Count() walks the whole sequence unless it is a collection, so the loop below
            // enumerates the items a second time.
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                // Only selected items contribute. MarketShare is read straight from the item, so
                // this sum needs no inner null check. The methods below do need one because they
                // reach into AccountInfo or StockPositionInfo.
                if (item.IsSelect)
                {
                    SumPandl += item.MarketShare;
                }
            }
            return SumPandl;
        }

        public static double CalcSelectTotalPayAmtSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    // A selected item whose AccountInfo is null adds nothing instead of throwing.
                    // Example: selected items paying 100 and 40, an unselected one paying 70 and a
                    // selected one with no AccountInfo give 140.
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.TotalPayabAmt;
                    }

                }
            }
            return SumPandl;
        }

        public static double CalcSelectTotalReceAmtSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.TotalReceAmt;
                    }
                }
            }
            return SumPandl;
        }
        /// <summary>
        /// Sums TradeCaptAmt, with the same selection and null rules as the payable and receivable
        /// sums above.
        /// </summary>
        public static double CalcSelectTradeCaptAmtSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.TradeCaptAmt;
                    }

                }
            }
            return SumPandl;
        }
        /// <summary>
        /// ProductFirstAsset here and FirstAsset in the next method are separate AccountInfo
        /// fields. The Product and non-Product wrapper classes select them respectively.
        /// </summary>
        public static double CalcSelectProductFirstAssetSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.ProductFirstAsset;
                    }

                }
            }
            return SumPandl;
        }

        public static double CalcSelectFirstAssetSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.FirstAsset;
                    }

                }
            }
            return SumPandl;
        }

        /// <summary>
        /// Pairs with CalcSelectBeginEvaNAVSumPandl below: this method sums
        /// ProductBeginEvaluNAVAsset, and that one sums BeginEvaluNAVAsset.
        /// </summary>
        public static double CalcSelectProductBeginEvaNAVSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.ProductBeginEvaluNAVAsset;
                    }

                }
            }
            return SumPandl;
        }


        public static double CalcSelectBeginEvaNAVSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.BeginEvaluNAVAsset;
                    }

                }
            }
            return SumPandl;
        }

        /// <summary>
        /// Sums AccountInfo.TodayPandl for selected items as a plain double sum. Positive and
        /// negative daily amounts offset each other, so 50 and -20 give 30.
        /// </summary>
        public static double CalcSelectTodayPandlSum(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if(item.AccountInfo!=null)
                    {
                        SumPandl += item.AccountInfo.TodayPandl;
                    }
                   
                }
            }
            return SumPandl;
        }

        public static double CalcSelectBeginNAVSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if(item.AccountInfo!=null)
                    {
                        SumPandl += item.AccountInfo.BeginNAV;
                    }
                }
            }
            return SumPandl;
        }

        /// <summary>
        /// ProductNAV here and NAV in CalcSelectNAVSumPandl further down both come from
        /// AccountInfo. The Product and non-Product wrappers choose between them.
        /// </summary>
        public static double CalcSelectProductNAVSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.ProductNAV;
                    }
                }
            }
            return SumPandl;
        }

        /// <summary>
        /// Reads StockPositionInfo.HoldingAmt and skips items without position data, so the total
        /// covers only selected items that carry a StockPositionInfo. For example, two selected
        /// items with HoldingAmt 1000 and 250, plus one selected item with none, give 1250.
        /// </summary>
        public static double CalcSelectHoldAmtSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.StockPositionInfo != null)
                    {
                        SumPandl += item.StockPositionInfo.HoldingAmt;
                    }
                }
            }
            return SumPandl;
        }

        public static double CalcSelectCurrentQtySumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.StockPositionInfo != null)
                    {
                        SumPandl += item.StockPositionInfo.CurrentQty;
                    }
                }
            }
            return SumPandl;
        }

        /// <summary>
        /// OrderAvailableQty comes from StockPositionInfo, while CalcSelectAvailableSumPandl below
        /// reads AccountInfo.Available. These are different fields on different objects.
        /// </summary>
        public static double CalcSelectOrderAvailableQtySumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.StockPositionInfo != null)
                    {
                        SumPandl += item.StockPositionInfo.OrderAvailableQty;
                    }
                }
            }
            return SumPandl;
        }

        /// <summary>
        /// BeginAmt comes from AccountInfo, whereas the begin quantity in
        /// CalcSelectBeginQtySumPandl at the end comes from StockPositionInfo.
        /// </summary>
        public static double CalcSelectBeginAmtSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if(item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.BeginAmt;
                    }
                }
            }
            return SumPandl;
        }

        public static double CalcSelectNAVSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            // Each selected item that has AccountInfo adds its NAV. If no item is selected, the
            // loop adds nothing and 0 is returned even for a non-empty source.
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if(item.AccountInfo!=null)
                    {
                        SumPandl += item.AccountInfo.NAV;
                    }
                }
            }
            return SumPandl;
        }


        public static double CalcSelectAvailableSumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.AccountInfo != null)
                    {
                        SumPandl += item.AccountInfo.Available;
                    }
                }
            }
            return SumPandl;
        }

        /// <summary>
        /// The last of the position sums: for selected items, BeginQty from StockPositionInfo is
        /// added into the double total. As in every method of this class, a null or empty source
        /// returns 0.
        /// </summary>
        public static double CalcSelectBeginQtySumPandl(IEnumerable<AccountItem> source)
        {
            double SumPandl = 0;
            if (source == null || source.Count() == 0)
            {
                return 0;
            }
            foreach (AccountItem item in source)
            {
                if (item.IsSelect)
                {
                    if (item.StockPositionInfo != null)
                    {
                        SumPandl += item.StockPositionInfo.BeginQty;
                    }
                }
            }
            return SumPandl;
        }
    }
}

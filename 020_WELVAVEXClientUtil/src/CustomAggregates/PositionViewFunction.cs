/*
 * Telerik grid aggregates for position views that compute a weighted cost price as summed cost_amt
 * over summed curr_qty. CanAggregateFunction supplies a filtering pass: its CalcFunction keeps the
 * rows whose property named by CanAggregateField reads as true and stores them in
 * canAggregateList. The derived classes call that base method first and then sum over
 * canAggregateList, so the base call must come before their sums. UnitSumCostPriceCalcFunction
 * skips this filtering, sums every non-null row and returns 0 on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using System.Linq.Expressions;
using WELVAVEX.Client.DataCenter;
using System.Reflection;
namespace WELVAVEX.Client.Util.CustomAggregates
{
    /// <summary>
    /// 可汇总基类
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    public class CanAggregateFunction<T1, T2> : AggregateFunction<T1, T2>
    {
        string canAggregateField;
        /// <summary>
        /// Holds the name of a property looked up by reflection on each row's runtime type. A null
        /// or empty name disables filtering, so every row is kept.
        /// </summary>
        public string CanAggregateField
        {
            get { return canAggregateField; }
            set
            {
                canAggregateField = value;
                OnPropertyChanged("CanAggregateField");
            }
        }
        /// <summary>
        /// This list is state shared between the base filtering pass, which fills it, and the
        /// derived override, which reads it right after.
        /// </summary>
        protected List<T1> canAggregateList { get; set; }
        public CanAggregateFunction()
        {
            // Through virtual dispatch the derived override runs here, not the base method.
            AggregationExpression = items => CalcFunction(items);
        }

        protected virtual T2 CalcFunction(IEnumerable<T1> source)
        {
            // Null or empty input returns default(T2) before canAggregateList is rebuilt.
            if (source == null || source.Count() <= 0)
            {
                return default(T2);
            }
            //处理是否可以计算
            canAggregateList = new List<T1>();
            foreach (var item in source)
            {
                var type = item.GetType();
                if (!string.IsNullOrEmpty(CanAggregateField))
                {
                    // A row without the named property is excluded rather than raising an error.
                    var pro = type.GetProperty(CanAggregateField);
                    if (pro == null)
                        continue;
                    var o = pro.GetValue(item)?.ToString();
                    bool v = false;
                    // The value must parse as a bool and be true. A null, a false or text such as
                    // "1" excludes the row.
                    if (!(bool.TryParse(o, out v) && v))
                        continue;
                }
                canAggregateList.Add(item);
            }
            // The overrides ignore this return value; the filtered list is what they use.
            return default(T2);
        }
    }

    /// <summary>
    /// 成本价--头寸用
    /// </summary>
    public class CostPriceCalcFunction : CanAggregateFunction<ProductPositionQueryObject, double>
    {

        public CostPriceCalcFunction()
          : base()
        {
        }
        protected override double CalcFunction(IEnumerable<ProductPositionQueryObject> source)
        {
            // This call fills canAggregateList, and its return value is discarded.
            base.CalcFunction(source);
            var amount = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(x => x.cost_amt);
            var total = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(x => x.curr_qty);

            // A total between -0.0001 and 0.00001 returns 0 to avoid dividing by near zero.
            // Example: costs 1000 and 500 over quantities 100 and 50 give 1500 / 150 = 10.
            if (total > -0.0001 && total < 0.00001)
                return 0;
            return amount / total;
        }

    }

    /// <summary>
    /// 折人民币成本价--头寸用
    /// </summary>
    public class CostPriceCrncyCalcFunction : CanAggregateFunction<ProductPositionQueryObject, double>
    {
        public CostPriceCrncyCalcFunction()
          : base()
        {
        }
        protected override double CalcFunction(IEnumerable<ProductPositionQueryObject> source)
        {
            base.CalcFunction(source);
            // Each row's cost_amt is divided by its own rate before summing, while quantities are
            // summed unconverted. Example: cost 700 at rate 7 plus 300 at rate 1 over 100 units
            // gives 400 / 100 = 4.
            var amount = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(p => p.cost_amt / p.rate);
            var total = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(p => p.curr_qty);
            if (total > -0.0001 && total < 0.00001)
                return 0;
            return amount / total;
        }

    }

    /// <summary>
    /// 成本价--单元持仓用
    /// </summary>
    public class UnitCostPriceCalcFunction : CanAggregateFunction<UnitPositionQueryObject, double>
    {
        public UnitCostPriceCalcFunction()
          : base()
        {
        }
        protected override double CalcFunction(IEnumerable<UnitPositionQueryObject> source)
        {
            base.CalcFunction(source);
            // This uses the same weighting as CostPriceCalcFunction, applied to unit position rows
            // after the base filter.
            var amount = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(p => p.cost_amt);
            var total = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(p => p.curr_qty);

            if (total > -0.0001 && total < 0.00001)
                return 0;
            return amount / total;
        }

    }

    /// <summary>
    /// 折人民币成本价--单元持仓用
    /// </summary>
    public class UnitCostPriceCrncyCalcFunction : CanAggregateFunction<UnitPositionQueryObject, double>
    {
        public UnitCostPriceCrncyCalcFunction()
          : base()
        {
        }
        protected override double CalcFunction(IEnumerable<UnitPositionQueryObject> source)
        {
            base.CalcFunction(source);
            // As with CostPriceCrncyCalcFunction, each row's cost is converted by its own rate
            // before the sums.
            var amount = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(p => p.cost_amt / p.rate);
            var total = this.canAggregateList == null ? 0 : this.canAggregateList.Sum(p => p.curr_qty);

            if (total > -0.0001 && total < 0.00001)
                return 0;
            return amount / total;
        }

    }

    /// <summary>
    /// 成本价--单元统计持仓使用
    /// </summary>
    public class UnitSumCostPriceCalcFunction : AggregateFunction<UnitPositionSumQueryObject, double>
    {
        public UnitSumCostPriceCalcFunction()
          : base()
        {
            // There is no reflection filter here, so every non-null row counts toward the sums.
            AggregationExpression = items => CaclSumAssestRatio(items);
        }
        private static double CaclSumAssestRatio(IEnumerable<UnitPositionSumQueryObject> source)
        {
            try {
                // Null rows are skipped in both sums. A null or empty source yields 0 for both,
                // which the band check then turns into a result of 0.
                var amount = source != null && source.Count() > 0 ? source.Where(p => p != null).Sum(p => p.cost_amt) : 0;
                var total = source != null && source.Count() > 0 ? source.Where(p => p != null).Sum(p => p.curr_qty) : 0;
                if (total > -0.0001 && total < 0.00001)
                    return 0;
                return amount / total;
            }
            catch { }
            // This line is reached when an exception was swallowed, so any failure in the sums
            // appears as 0.
            return 0;
        }

    }
}

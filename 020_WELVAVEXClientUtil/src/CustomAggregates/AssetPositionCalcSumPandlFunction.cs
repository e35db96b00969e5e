/*
 * Computes a group's floating profit-and-loss ratio for unit position rows: after the base
 * CalcFunction call, it sums cost_amt and float_pandl over canAggregateList and divides the profit
 * total by the cost total.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.Util.CustomAggregates
{
    public class AssetPositionCalcSumPandlFunction : CanAggregateFunction<UnitPositionQueryObject, double>
    {
        public AssetPositionCalcSumPandlFunction()
        {
        }
        protected override double CalcFunction(IEnumerable<UnitPositionQueryObject> source)
        {
            base.CalcFunction(source);
            double totalCostAmt = canAggregateList == null ? 0 : canAggregateList.Sum(p => p.cost_amt);
            double totalPandlAmt = canAggregateList == null ? 0 : canAggregateList.Sum(p => p.float_pandl);
            // A cost total inside the narrow band around zero returns 0 instead of dividing; for
            // example, cost 200 and profit 10 give 0.05.
            if (totalCostAmt > 0.00000001 || totalCostAmt < -0.0000001)
            {
                return totalPandlAmt / totalCostAmt;
            }
            return 0;
        }
    }
}

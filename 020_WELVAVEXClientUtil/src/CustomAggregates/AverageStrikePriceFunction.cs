/*
 * Computes the volume-weighted average traded price for a group of orders by dividing the summed
 * Execution_amt by the summed VolumeTraded.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using System.Linq.Expressions;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Util.CustomAggregates
{
    /// <summary>
    /// 成交均价聚合函数 计算方式 total(成交金额)/total(成交数量)
    /// </summary>
    public class AverageStrikePriceFunction : AggregateFunction<OrderInfo, double>
    {
        public AverageStrikePriceFunction()
        {
            this.AggregationExpression = items => CaclAverageStrikePricePandl(items);
        }
      

        public static double CaclAverageStrikePricePandl(IEnumerable<OrderInfo> source)
        {
            double totalvol =  source.Sum(p => p.VolumeTraded);
            double totalAmt = source.Sum(p => p.Execution_amt);
            // A zero or negative volume total returns 0; for example, 100 traded for 1050 plus 200
            // traded for 2000 gives 3050/300, about 10.17.
            if (totalvol > 0)
            {
                return totalAmt / totalvol;
            }
            return 0;
        }
    }
}

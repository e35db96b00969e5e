/*
 * An equality key of four values, stored as objects in a fixed order, compared one by one with
 * object.Equals and hashed in that same order. The type parameters play no part in the comparison.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.OperModel
{
    /// <summary>A key of four values (asset account, exchange group, product, direction) that rows are grouped by: equal when all four are.</summary>
    public partial class KEY4<T1, T2, T3, T4>
    {
        private readonly object[] values;

        public KEY4(object assetAccoNo, object exchGroupNo, object productNo, object dir)
        {
            values = new[] { assetAccoNo, exchGroupNo, productNo, dir };
        }

        public override bool Equals(object obj)
        {
            // A KEY4 with different type arguments never equals this one, even when it holds the
            // same four values.
            var other = obj as KEY4<T1, T2, T3, T4>;
            if (other == null)
            {
                return false;
            }
            for (int i = 0; i < values.Length; i++)
            {
                // Boxed values compare by value, so two boxed 5s match, but a boxed int 5 and a
                // boxed long 5 do not.
                if (!object.Equals(values[i], other.values[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (object v in values)
            {
                // Position matters, so (1,2,3,4) and (2,1,3,4) give different hashes; a null adds
                // 0.
                hash = hash * 31 + (v == null ? 0 : v.GetHashCode());
            }
            return hash;
        }
    }
}

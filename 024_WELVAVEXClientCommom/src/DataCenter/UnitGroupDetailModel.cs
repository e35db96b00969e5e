/*
 * A member of an account group: product, asset account and exchange group numbers, a weight ratio
 * and a discount coefficient, plus display names and an Index.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class UnitGroupDetailModel
    {
        /// <summary>A group member from the server's row (members of the same name).</summary>
        public UnitGroupDetailModel(object result)
        {
            // With a null row every member keeps its default: null, or 0 for the doubles.
            if (result != null)
            {
                global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(result, this);
            }
        }
        public dynamic asset_acco_no { get; set; }
        public double discount_coeffi { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic Index { get; set; }
        public dynamic pd_no { get; set; }
        public double weight_ratio { get; set; }
        public string ExchGroupName { get; set; }
        public string ProductName { get; set; }
        public string AccessAcountName { get; set; }
    }
}

/*
 * Copies the six keys of a margin position liability record into a row. The constructor runs
 * Update once, and later Update calls refresh the same row from a newer record.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A margin liability row of the repayment screens, keyed on the six fields they match live
    /// liability records by.
    /// </summary>
    public partial class RzrqLiabilitySumInfoModel
    {
        public RzrqLiabilitySumInfoModel(object item)
        {
            Update(item);
        }
        public dynamic AccountNo { get; set; }
        public dynamic ExchangeGroupNo { get; set; }
        public dynamic ExchangeNo { get; set; }
        public dynamic LiabilityType { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic StockCodeNo { get; set; }
        public void Update(object item)
        {
            var liability = item as RzrqPosiLiabilityInfoModel;
            // Any other object, null included, leaves every key as it was, so a row built from one
            // keeps all six at null.
            if (liability == null)
            {
                return;
            }
            AccountNo = liability.asset_acco_no;
            ExchangeGroupNo = liability.exch_group_no;
            ExchangeNo = liability.exch_no;
            LiabilityType = liability.debt_type;
            ProductNo = liability.pd_no;
            StockCodeNo = liability.stock_code_no;
        }
    }
}

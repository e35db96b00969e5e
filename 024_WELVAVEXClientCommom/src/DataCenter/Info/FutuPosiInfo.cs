/*
 * Holds position values: quantities are long, amounts and prices are double, and the account, code
 * and type keys are dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class FutuPosiInfo
    {
        /// <summary>
        /// Comparisons between dynamic members resolve at run time on whatever types were stored,
        /// so mixing int and long values changes no result, but a null throws.
        /// </summary>
        public dynamic AssetAccoNo { get; set; }
        public long CanCloseQty { get; set; }
        public dynamic Code { get; set; }
        public dynamic CodeNo { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic HedgeType { get; set; }
        public dynamic LastPrice { get; set; }
        public dynamic LngshtType { get; set; }
        public dynamic ProductNo { get; set; }
        public double ContrcUnit { get; set; }
        public double CurrOpenAmount { get; set; }
        public long HoldQty { get; set; }
        public double OpenAmount { get; set; }
        public double PosiAvgPrice { get; set; }
        public double PositionProfitByDate { get; set; }
        public long PreCurrQty { get; set; }
        public double PreSettlePrice { get; set; }
        public long PreStrikeCaptQty { get; set; }
    }
}

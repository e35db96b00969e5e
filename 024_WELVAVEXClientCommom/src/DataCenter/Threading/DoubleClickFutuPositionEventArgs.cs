/*
 * Values for one position, held as plain properties with no logic; most are dynamic, so their
 * types show only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class DoubleClickFutuPositionEventArgs
    {
        public dynamic AssetAccoNo { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays null rather than 0.
        /// </summary>
        public double? CanCloseVolume { get; set; }
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
        public dynamic Code { get; set; }
        public dynamic CodeNo { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic HedgeFlag { get; set; }
        public dynamic LastPrice { get; set; }
        public int LngshtType { get; set; }
        public dynamic ProductNo { get; set; }
    }
}

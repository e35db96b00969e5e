/*
 * Only LastPrice raises change notifications through SetProperty, so a bound view refreshes when
 * the price moves. The code, name and exchange fields are plain properties copied from a
 * ReverseRepoData.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Exceptions;

namespace WELVAVEX.Client.Commom.Models
{
    /// <summary>A row of the reverse repo screen: a reverse repo code and its last price.</summary>
    public partial class ReverseRepoInfo : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        private double lastPrice;

        public ReverseRepoInfo()
        {
        }

        /// <summary>
        /// Copies only the identity fields, so LastPrice stays 0 until it is set; a null data
        /// throws.
        /// </summary>
        public ReverseRepoInfo(ReverseRepoData data)
        {
            StockCodeNo = data.StockCodeNo;
            StockCode = data.StockCode;
            StockName = data.StockName;
            ExchNo = data.ExchNo;
        }

        public int ExchNo { get; set; }

        public double LastPrice
        {
            get { return lastPrice; }
            set { SetProperty(ref lastPrice, value); }
        }

        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
    }
}

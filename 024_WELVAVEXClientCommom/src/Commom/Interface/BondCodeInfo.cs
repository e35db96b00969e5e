/*
 * Describes one code with exchange, code and name fields, a Repo_days count and a price, using
 * mixed declared types.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class BondCodeInfo
    {
        public dynamic Exchange_name { get; set; }
        public dynamic Exchange_no { get; set; }
        /// <summary>
        /// Kept as a string rather than a number, so callers must parse it before any arithmetic.
        /// </summary>
        public string ReFairPrice { get; set; }
        public int Repo_days { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
    }
}

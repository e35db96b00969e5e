/*
 * Holds nine double figures for one summary. Each setter goes through Prism's SetProperty, which
 * stores the value and raises PropertyChanged for that one property only when the new value
 * differs, so a bound screen refreshes only the figures that changed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// The T0 cash bar's summary of the operator's T0 trading today (T0SourceSumDataCenter): the
    /// T0 capital available, the source list's market value and the day's trading and profit.
    /// </summary>
    public partial class T0SourceSumModel : BindableBase
    {
        private double _all_fee;
        private double _avail_amt;
        private double _holding_amt;
        private double _over_night_pandl;
        private double _realize_pandl;
        private double _sum_realize_pandl;
        private double _trade_amt;
        private double _trade_qty;
        private double _yield_rate;

        public double all_fee { get { return _all_fee; } set { SetProperty(ref _all_fee, value); } }
        public double avail_amt { get { return _avail_amt; } set { SetProperty(ref _avail_amt, value); } }
        /// <summary>
        /// This is the only property here that starts with a capital letter. Bindings and any code
        /// that looks it up by name must use Holding_amt exactly as written.
        /// </summary>
        public double Holding_amt { get { return _holding_amt; } set { SetProperty(ref _holding_amt, value); } }
        public double over_night_pandl { get { return _over_night_pandl; } set { SetProperty(ref _over_night_pandl, value); } }
        public double realize_pandl { get { return _realize_pandl; } set { SetProperty(ref _realize_pandl, value); } }
        public double sum_realize_pandl { get { return _sum_realize_pandl; } set { SetProperty(ref _sum_realize_pandl, value); } }
        public double trade_amt { get { return _trade_amt; } set { SetProperty(ref _trade_amt, value); } }
        public double trade_qty { get { return _trade_qty; } set { SetProperty(ref _trade_qty, value); } }
        public double yield_rate { get { return _yield_rate; } set { SetProperty(ref _yield_rate, value); } }
    }
}

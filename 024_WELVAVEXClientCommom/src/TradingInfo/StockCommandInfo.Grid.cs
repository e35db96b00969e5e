using System;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// What the command grids set on a command row as they build it (summed rows of a batch,
    /// approval status text, execution ratios by amount).
    /// </summary>
    public partial class StockCommandInfo
    {
        private bool? islimitUp;

        /// <summary>
        /// Whether the last price stands at the upper limit (true), the lower limit (false) or
        /// between them (null); the grid colours the row by it as quotes come in.
        /// </summary>
        public bool? IslimitUp
        {
            get
            {
                return islimitUp;
            }
            set
            {
                islimitUp = value;
                OnPropertyChanged("IslimitUp");
            }
        }

        /// <summary>
        /// Whether the request sent for this row succeeded.
        /// </summary>
        public bool ReturnFlag { get; set; }

        /// <summary>
        /// The account type of the row; -1 on a summed row whose commands' types differ.
        /// </summary>
        public int AssetAccoType { get; set; }

        public string Comm_appr_status_str { get; set; }

        public string Command_oper_way_Name { get; set; }

        public string ComboName { get; set; }

        public string Comm_Info { get; set; }

        public string SumComm_Info { get; set; }

        public int Command_date { get; set; }

        public int Command_time { get; set; }

        /// <summary>
        /// Executed share of the command, weighted by command amount.
        /// </summary>
        public double StrikeRatioAmt { get; set; }

        /// <summary>
        /// Ordered share of the command quantity.
        /// </summary>
        public double DealRatioAmt { get; set; }

        public double BuyStrikeRatioAmt { get; set; }

        public double BuyDealRatioAmt { get; set; }

        public double SellStrikeRatioAmt { get; set; }

        public double SellDealRatioAmt { get; set; }
    }
}

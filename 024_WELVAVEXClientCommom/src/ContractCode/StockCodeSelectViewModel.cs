using System;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;

namespace WELVAVEX.Client.ContractCode
{
    /// <summary>
    /// Picks the security for a code typed or taken from a position (the bond screens' double
    /// click on a position): setting Input hands the kept stock with that code (or null) to
    /// OnSelectCode.
    /// </summary>
    public partial class StockCodeSelectViewModel
    {
        private string input;

        public StockCodeSelectViewModel(string stockCode, StockCodeType stockTrade)
        {
            this.StockCode = stockCode;
            this.StockType = stockTrade;
        }

        /// <summary>The code the selection started with.</summary>
        public string StockCode { get; private set; }

        /// <summary>The kind of securities the screen trades.</summary>
        public StockCodeType StockType { get; private set; }

        public string Input
        {
            get { return this.input; }
            set
            {
                this.input = value;
                this.OnSelectCode?.Invoke(this, DataToNoMap.Instance.GetStockCodeByCode(value));
            }
        }

        public event Action<StockCodeSelectViewModel, StockCodeInfo> OnSelectCode;
    }
}

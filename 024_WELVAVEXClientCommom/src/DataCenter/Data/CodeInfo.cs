/*
 * Describes one tradable code: its code, number, names and exchange; its trading limits (quantity
 * bounds, minimum unit, step price, precision); and flags for market, bond and option kind.
 * ToString gives the text that lists show for it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CodeInfo
    {
        public long AfterMarketMaxQty { get; set; }
        public dynamic BondInfo { get; set; }
        /// <summary>
        /// Code and StockCode are separate properties; ToString uses StockCode and StockName, not
        /// Code and Name.
        /// </summary>
        public string Code { get; set; }
        public int CodeNo { get; set; }
        public string CurrencyType { get; set; }
        public dynamic ExchangeName { get; set; }
        public int ExchangeNo { get; set; }
        public double ExecPrice { get; set; }
        /// <summary>An option code's kind: 1 a call, 2 a put.</summary>
        public int OptionType { get; set; }
        /// <summary>A bond: its security type lies in the bond types (StockCodeType.StockBondStart to StockBondEnd).</summary>
        public bool IsBond
        {
            // Both bounds are inclusive, so a StockType equal to StockBondStart or StockBondEnd
            // counts as a bond. A bond type whose int value falls outside that range is not
            // recognised here.
            get { return StockType >= (int)global::WELVAVEX.Client.DataCenter.Model.StockCodeType.StockBondStart && StockType <= (int)global::WELVAVEX.Client.DataCenter.Model.StockCodeType.StockBondEnd; }
        }
        public bool IsFutu { get; set; }
        public bool IsHK { get; set; }
        public bool ISSTARMarket { get; set; }
        public bool IsTipsCloseToday { get; set; }
        public long MarketPriceMaxQty { get; set; }
        public long MaxQty { get; set; }
        public long MinQty { get; set; }
        public int MinUnit { get; set; }
        public string Name { get; set; }
        public int Precision { get; set; }
        public float StepPrice { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public int StockType { get; set; }
        public string StockUnit { get; set; }
        public string StopStatus { get; set; }
        public int WarnFlag { get; set; }
        public int Weight { get; set; }

        /// <summary>The code and its name, as the code boxes list and search them.</summary>
        public override string ToString()
        {
            // A null part becomes empty in the concatenation, so a code with no name gives the
            // code followed by a trailing space.
            return StockCode + " " + StockName;
        }
    }
}

/*
 * Makes items sortable by strategy_status: CompareTo casts the other object to ComparerItem and
 * compares the two status strings with string.Compare.
 */
namespace WELVAVEX.Client.T0Trade
{
    internal class ComparerItem : System.IComparable
    {
        public string strategy_status { get; set; }

        public int CompareTo(object obj)
        {
            ComparerItem ci = (ComparerItem)obj;
            return string.Compare(strategy_status, ci.strategy_status);
        }
    }
}

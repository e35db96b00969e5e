/*
 * A plain data row that pairs a pd_no and exch_group_no with their float_pandl, realize_pandl and
 * posi_market_value figures.
 */
namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class FuncrptL_4_36Model
    {
        public int exch_group_no { get; set; }
        public double float_pandl { get; set; }
        public int pd_no { get; set; }
        public double posi_market_value { get; set; }
        public double realize_pandl { get; set; }
    }
}

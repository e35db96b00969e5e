/*
 * Holds exch_group_no and pd_no as ints and nav_asset as a double.
 */
namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class FuncrptL_4_32Model
    {
        public int exch_group_no { get; set; }
        public double nav_asset { get; set; }
        public int pd_no { get; set; }
    }
}

/*
 * A reply row of dividend amounts and quantities per stock, exchange and registration date, with
 * divi_cacl_num kept as an int.
 */
namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncclsecuL_3_4Model
    {
        public double divi_amt { get; set; }
        public int divi_cacl_num { get; set; }
        public double divi_qty { get; set; }
        public int exch_no { get; set; }
        public int reg_date { get; set; }
        public int stock_code_no { get; set; }
    }
}

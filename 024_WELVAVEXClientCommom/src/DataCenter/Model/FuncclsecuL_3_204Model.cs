/*
 * A reply row holding a stock's placement price, status and quantities. Here reg_date is a string,
 * unlike the int reg_date of FuncclsecuL_3_4Model.
 */
namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncclsecuL_3_204Model
    {
        public double avail_pla_qty { get; set; }
        public double curr_qty { get; set; }
        public int exch_no { get; set; }
        public double placement_price { get; set; }
        public string placement_status { get; set; }
        public string reg_date { get; set; }
        public double rights_issue_qty { get; set; }
        public int stock_code_no { get; set; }
    }
}

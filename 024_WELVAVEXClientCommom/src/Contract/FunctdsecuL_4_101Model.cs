namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the reply to ReqFunctdsecuL_4_101DTO.
    /// </summary>
    public partial class FunctdsecuL_4_101Model
    {
        public int asset_acco_no { get; set; }
        public int comm_opor { get; set; }
        public int exch_group_no { get; set; }
        public int opor_no { get; set; }
        /// <summary>The order's operator as the desk's order rows carry it (tag 1194): the same as opor_no, which the T0 reports read.</summary>
        public int operator_no { get { return opor_no; } set { opor_no = value; } }
        public int order_date { get; set; }
        public string order_oper_way { get; set; }
        public int pd_no { get; set; }
        public ulong row_id { get; set; }
        public int stock_acco_no { get; set; }
        public int stock_code_no { get; set; }
    }
}

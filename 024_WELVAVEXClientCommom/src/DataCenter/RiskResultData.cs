namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// One row of a risk check's result: the account it concerns (product, exchange group, asset
    /// account), the rule's action ("4" rejects), whether it is a trade risk (trade_risk_flag 1) and
    /// the quantity the rule still lets through (risk_return_qty).
    /// </summary>
    public class RiskResultData
    {
        public int pd_no { get; set; }
        public int exch_group_no { get; set; }
        public int asset_acco_no { get; set; }
        public string risk_rule_action { get; set; }
        public int trade_risk_flag { get; set; }
        public double risk_return_qty { get; set; }
    }
}

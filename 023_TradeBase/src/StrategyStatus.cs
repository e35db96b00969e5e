namespace TradeBase
{
    /// <summary>
    /// The strategy status that the strategy input's cancel filter (StrategyParamModel.CancelStrategy)
    /// compares a strategy record's status code with: SSA成功 is the finished-with-success code.
    /// </summary>
    public enum StrategyStatus
    {
        SSA成功 = 3,
    }
}

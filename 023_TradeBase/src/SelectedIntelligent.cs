using WELVAVEX.Client.Contract.IService;

namespace TradeBase
{
    /// <summary>
    /// The direction rule that the strategy input's cancel filter (StrategyParamModel.CancelStrategy)
    /// asks of an order direction.
    /// </summary>
    public static class SelectedIntelligent
    {
        public static bool IsNotSell(int dir)
        {
            return dir != OrderDirect.Sell;
        }
    }
}

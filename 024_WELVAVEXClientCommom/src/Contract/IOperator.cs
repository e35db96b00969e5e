using System;
using WELVAVEX.Client.Connection;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// What a request sender needs of an operator: its context and its sending path.
    /// </summary>
    public interface IOperator
    {
        CommonDTO CommonDTO { get; }

        TradeLogic TradeLogic { get; }
    }
}

using System;

namespace WELVAVEX.Client.Basket.EventArgs
{
    /// <summary>
    /// 头寸交易篮子表能委托事件参数
    /// </summary>
    public class PositionTransactionBasketCommandOKViewModelArgs
    {
    }
}

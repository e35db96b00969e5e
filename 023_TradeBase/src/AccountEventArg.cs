using System;

namespace TradeBase
{
    /// <summary>
    /// 当交易账户被点击时触发的事件
    /// </summary>
    public class AccountEventArg : EventArgs
    {
    }
}

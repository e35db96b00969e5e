namespace TradeBase
{
    /// <summary>
    /// 账户事件
    /// </summary>
    public enum AccountEventType
    {
        /// <summary>
        /// 选择事件
        /// </summary>
        IsSelectEvent = 0,

        /// <summary>
        /// 数量发生变化的事件 
        /// </summary>
        OrderQtyEvent = 1,

        /// <summary>
        /// 参数发生变化的事件
        /// </summary>
        QtyParameterEvent = 2,

        /// <summary>
        /// 数量发生变化的事件 
        /// </summary>
        OrderQtyEvent2 = 3,
    }
}

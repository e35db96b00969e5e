namespace TradeBase.BaseInfo
{
    /// <summary>
    /// The event kinds that a selection or quantity handler raises. The numbers match those in
    /// AccountEventType.
    /// </summary>
    public enum HandlerEventType
    {
        /// <summary>
        /// 选中
        /// </summary>
        SelectEvent = 0,
        /// <summary>
        /// 数量变化
        /// </summary>
        QtyChangedEvent = 1,
        /// <summary>
        /// 参数变化
        /// </summary>
        ParameterChangedEvent = 2,
        /// <summary>
        /// 一键数量变化
        /// </summary>
        QtyChangeParamEvent = 3,
    }
}


namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum AccountEventType
    {
        /// <summary>
        /// 单选
        /// </summary>
        IsSelectEvent,
        /// <summary>
        /// 是否可以下单
        /// </summary>
        OrderQtyEvent,
        /// <summary>
        /// 改变参数
        /// </summary>
        QtyParameterEvent,
        /// <summary>
        /// 证券代码改变
        /// </summary>
        OrderQtyEvent2
    }
}

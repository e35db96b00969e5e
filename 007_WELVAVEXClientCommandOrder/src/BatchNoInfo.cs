namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 委托批次追踪表
    /// </summary>
    public class BatchNoInfo
    {
        /// <summary>
        /// 委托批次
        /// </summary>
        public int comm_batch_no;

        /// <summary>
        /// 报单序号
        /// </summary>
        public int order_batch_no;
    }
}

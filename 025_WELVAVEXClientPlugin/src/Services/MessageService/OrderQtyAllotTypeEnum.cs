namespace WELVAVEX.ClientPlugin.Services.MessageService
{
    /// <summary>
    /// How a command's quantity is given (the Qty_type of the quantity-type lists).
    /// </summary>
    public enum OrderQtyAllotTypeEnum
    {
        绝对数量 = 1,
        总量比例 = 2,
        未完成比例 = 3,
    }
}

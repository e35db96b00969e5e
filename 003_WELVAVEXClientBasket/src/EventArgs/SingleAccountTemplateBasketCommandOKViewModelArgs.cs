using System;

namespace WELVAVEX.Client.Basket.EventArgs
{
    /// <summary>
    /// 单账号模板篮子表委托能委托事件参数
    /// </summary>
    public class SingleAccountTemplateBasketCommandOKViewModelArgs
    {
    }
}

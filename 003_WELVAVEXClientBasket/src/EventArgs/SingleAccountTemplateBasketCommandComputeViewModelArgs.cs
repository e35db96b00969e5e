using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.DataCenter;
using System;

namespace WELVAVEX.Client.Basket.EventArgs
{
    /// <summary>
    /// 单账号模板篮子表委托计算完成事件参数数据
    /// </summary>
    public class SingleAccountTemplateBasketCommandComputeViewModelArgs
    {
    }
}

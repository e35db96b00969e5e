// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Services.MessageService
{
    public enum OrderQtyAllotTypeEnum
    {
        总量比例,
        未完成比例,
        绝对数量,
    }
}

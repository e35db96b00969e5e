// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enums
{
    public enum ORDER_QTY_TYPE
    {
        基础数量,
        总资产,
        持仓比例,
        指令基础数量,
        按账户,
        按账户组,
        普通仓启用担保品,
        资产比例,
    }
}

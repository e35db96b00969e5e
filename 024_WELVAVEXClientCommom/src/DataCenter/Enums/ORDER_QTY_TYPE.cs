using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enums
{
    /// <summary>
    /// The margin command screen's quantity types that give a total to split (absolute quantity,
    /// absolute amount, absolute margin) and its allocation types, as the int numbers of its
    /// lists (quantity and allocation types are compared with these).
    /// </summary>
    public static class ORDER_QTY_TYPE
    {
        public const int 基础数量 = 1;
        public const int 指令基础数量 = 2;
        public const int 按账户组 = 14;

        public const int 按账户 = 1;
        public const int 资产比例 = 2;
        public const int 总资产 = 3;
        public const int 持仓比例 = 4;
        public const int 普通仓启用担保品 = 5;
    }
}

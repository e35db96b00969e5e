/*
 * Named integer codes, some const and some static properties: const values are folded into callers
 * at compile time, while properties are read at run time and any code may reassign them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public partial class ORDERQTYTYPE
    {
        public static int 交易组净值比例 { get; set; } = 3;
        public static int 交易组总资产比例 { get; set; } = 17;
        public static int 交易组昨日估值净值比例 { get; set; } = 9;
        public static int 交易组昨日净值比例 { get; set; } = 8;
        public const int 产品净值比例 = 11;
        public const int 产品净值港股通比例 = 21;
        public const int 产品总资产比例 = 19;
        public static int 产品持仓市值占比 { get; set; } = 22;
        public const int 产品昨日估值净值比例 = 10;
        public const int 产品期初资产比例 = 16;
        public const int 产品调整资产比例 = 27;
        public static int 可用比例 { get; set; } = 5;
        public static int 持仓比例 { get; set; } = 4;
        /// <summary>
        /// 指定顺序 holds 10, as 产品昨日估值净值比例 does, so an equality test against one also matches the
        /// other.
        /// </summary>
        public static int 指定顺序 { get; set; } = 10;
        public static int 数量按资产向基准产品对齐 { get; set; } = 31;
        public static int 期初可用比例 { get; set; } = 23;
        public static int 期初持仓预留比例 { get; set; } = 12;
        public static int 期初数量百分比 { get; set; } = 7;
        public static int 期初资产比例 { get; set; } = 15;
        public static int 目标市值 { get; set; } = 13;
        /// <summary>
        /// Only const members such as this one can be switch case labels; the property codes need
        /// if comparisons.
        /// </summary>
        public const int 绝对数量 = 1;
        public const int 绝对金额 = 2;
        public static int 金额按资产向基准产品对齐 { get; set; } = 32;
        /// <summary>
        /// 预留数量 and 预留金额 both start at 6, so a 6 alone does not tell them apart.
        /// </summary>
        public static int 预留数量 { get; set; } = 6;
        public static int 预留金额 { get; set; } = 6;
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class OperWay
    {
        public static dynamic 式样书回购 { get; set; }
        public static dynamic 银行间回购 { get; set; }
        public static int standardbasketsystem { get; set; }
        public static dynamic 指令 { get; set; }
    }
}

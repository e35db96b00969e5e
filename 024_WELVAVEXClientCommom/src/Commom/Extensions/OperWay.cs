// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class OperWay
    {
        public static int standardbasketsystem { get; set; }
        public static dynamic 指令 { get; set; }
    }
}

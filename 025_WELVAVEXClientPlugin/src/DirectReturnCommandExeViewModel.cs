// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class DirectReturnCommandExeViewModel
    {
        public int CommandDir { get; set; }
        public bool isclear { get; set; }
        public bool IsLockQtyType { get; set; }
        public global::System.Collections.IEnumerable StockCommandInfos { get; set; }
        public void Init() { }
        public void UnInit() { }
    }
}

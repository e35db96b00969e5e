// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class OperatorManager
    {
        public static global::WELVAVEX.Client.DataCenter.OperatorManager Instance { get; set; }
        public global::WELVAVEX.Client.DataCenter.Operator GetOperatorInfo() { return default; }
        public void LoadTheme() { }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class AvailableMarginHelper
    {
        public static dynamic MarginLevelList { get; set; }
        public static dynamic PassNoList { get; set; }
        public static event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange>> AvailableMarginUpdate;
        public static void GetMarginUnderly() { }
        public static void GetUpdateList() { }
    }
}

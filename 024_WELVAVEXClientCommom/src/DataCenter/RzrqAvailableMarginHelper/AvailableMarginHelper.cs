// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class AvailableMarginHelper
    {
        public static global::System.Collections.Generic.List<FuncpubL_29_23Model> MarginLevelList { get; set; } = new global::System.Collections.Generic.List<FuncpubL_29_23Model>();
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo> FinaMarginUnderlyList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo>();
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo> LoanMarginUnderlyList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo>();
        public static global::System.Collections.Generic.List<FuncprodL_1_74Model> PassNoList { get; set; } = new global::System.Collections.Generic.List<FuncprodL_1_74Model>();
        public static event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange>> AvailableMarginUpdate;
        public static void GetMarginUnderly() { }
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange> GetUpdateList() { return new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange>(); }
    }
}

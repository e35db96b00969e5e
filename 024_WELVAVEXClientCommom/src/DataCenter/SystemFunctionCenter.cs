// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class SystemFunctionCenter
    {
        public static global::WELVAVEX.Client.DataCenter.SystemFunctionCenter Instance { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.NewResponse.FuncpubL_1_164Model> SpecStockQuotList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.NewResponse.FuncpubL_1_164Model>();
        public dynamic SystemFunctionModels { get; set; }
        public global::System.Collections.Generic.List<int> TradeStrategySetList { get; set; } = new global::System.Collections.Generic.List<int>();
        public event global::System.Action OnSystemFunctionRecevied;
        public dynamic GetFinaLoanVaildList(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> qtyTypeInfos, bool arg1) { return default; }
        public dynamic GetMenuNoByFunction(dynamic function_code) { return default; }
        public dynamic GetVaildList(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> list, bool arg1) { return default; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> GetVaildList(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> temp1) { return default; }
        public void Init() { }
        public bool IsExistMenuNo(int arg0) { return default; }
        public bool StrategyTypeIsVaild(object tYPE_VWAPPlus) { return default; }
    }
}

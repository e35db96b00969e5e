using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The signed-in operator's menu functions (pubL.3.1): which menus it may use
    /// (IsExistMenuNo) and the menu number that a request of a function code carries
    /// (GetMenuNoByFunction). Init loads them and raises OnSystemFunctionRecevied, also when the
    /// load failed (then no menu is kept; LoadError says why).
    /// </summary>
    public partial class SystemFunctionCenter
    {
        public static global::WELVAVEX.Client.DataCenter.SystemFunctionCenter Instance { get; set; } = new SystemFunctionCenter();

        /// <summary>The error text of the last load, empty when it succeeded.</summary>
        public string LoadError { get; private set; } = "";
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.NewResponse.FuncpubL_1_164Model> SpecStockQuotList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.NewResponse.FuncpubL_1_164Model>();
        public List<FuncpubL_3_1Model> SystemFunctionModels { get; set; } = new List<FuncpubL_3_1Model>();
        public global::System.Collections.Generic.List<int> TradeStrategySetList { get; set; } = new global::System.Collections.Generic.List<int>();
        public event global::System.Action OnSystemFunctionRecevied;
        public dynamic GetFinaLoanVaildList(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> qtyTypeInfos, bool arg1) { return default; }
        /// <summary>The menu number of the function code's menu function, 0 when the operator has none.</summary>
        public int GetMenuNoByFunction(dynamic function_code)
        {
            string code = Convert.ToString((object)function_code) ?? "";
            FuncpubL_3_1Model model = SystemFunctionModels.FirstOrDefault(m => m.Function_code == code);
            return model == null ? 0 : model.Menu_no;
        }
        public dynamic GetVaildList(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> list, bool arg1) { return default; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> GetVaildList(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> temp1) { return default; }
        public void Init()
        {
            DcService.Ins.Query<FuncpubL_3_1Model>(new ReqFuncpubL_3_1DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                SystemFunctionModels = rows;
                LoadError = error;
                OnSystemFunctionRecevied?.Invoke();
            });
        }
        public bool IsExistMenuNo(int arg0)
        {
            return SystemFunctionModels.Any(m => m.Menu_no == arg0);
        }
        public bool StrategyTypeIsVaild(object tYPE_VWAPPlus) { return default; }
    }
}

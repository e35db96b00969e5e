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
        /// <summary>The margin screens' quantity or allotment types that the operator may use: all of them (no function limits one).</summary>
        public List<OrderQtyTypeInfo> GetFinaLoanVaildList(List<OrderQtyTypeInfo> qtyTypeInfos, bool arg1)
        {
            return GetVaildList(qtyTypeInfos);
        }
        /// <summary>The menu number of the function code's menu function, 0 when the operator has none.</summary>
        public int GetMenuNoByFunction(dynamic function_code)
        {
            string code = Convert.ToString((object)function_code) ?? "";
            FuncpubL_3_1Model model = SystemFunctionModels.FirstOrDefault(m => m.Function_code == code);
            return model == null ? 0 : model.Menu_no;
        }
        /// <summary>The order screens' quantity or allotment types that the operator may use: all of them (no function limits one).</summary>
        public List<OrderQtyTypeInfo> GetVaildList(List<OrderQtyTypeInfo> list, bool arg1)
        {
            return GetVaildList(list);
        }

        public List<OrderQtyTypeInfo> GetVaildList(List<OrderQtyTypeInfo> temp1)
        {
            return new List<OrderQtyTypeInfo>(temp1 ?? new List<OrderQtyTypeInfo>());
        }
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
        /// <summary>
        /// Whether the operator may use the algorithm strategy type: its system parameter
        /// strategy_type lists it (";"-joined type numbers or StrategyTypeEnum names).
        /// </summary>
        public bool StrategyTypeIsVaild(object tYPE_VWAPPlus)
        {
            string type = Convert.ToString(tYPE_VWAPPlus);
            return global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.OperSysParamsDataCenter.Instance.OperSysParams
                .Where(p => p.param_code == "strategy_type")
                .Any(p => (p.param_value ?? "").Split(';').Any(v => v.Trim() == type));
        }
    }
}

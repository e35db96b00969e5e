using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The signed-in operator's system parameters (pubL.3.2). Init loads them and raises
    /// OnOperSysParamsRecevied, also when the load failed (then none are kept; LoadError says why).
    /// </summary>
    public partial class OperSysParamsDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.OperSysParamsDataCenter Instance { get; set; } = new OperSysParamsDataCenter();

        public List<FuncpubL_3_2Model> OperSysParams { get; private set; } = new List<FuncpubL_3_2Model>();

        /// <summary>The error text of the last load, empty when it succeeded.</summary>
        public string LoadError { get; private set; } = "";

        public event global::System.Action OnOperSysParamsRecevied;

        public void Init()
        {
            DcService.Ins.Query<FuncpubL_3_2Model>(new ReqFuncpubL_3_2DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                OperSysParams = rows;
                LoadError = error;
                OnOperSysParamsRecevied?.Invoke();
            });
        }
    }
}

using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The exchange groups (pubL.2.4), also indexed by DataToNoMap. Init loads them and raises
    /// OnUnitInfoRecevied(success, error text).
    /// </summary>
    public partial class ExchGroupInfoDatasCenter
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.ExchGroupInfoDatasModel> ExchGroupDatas { get; set; } = new List<ExchGroupInfoDatasModel>();
        public static global::WELVAVEX.Client.DataCenter.ExchGroupInfoDatasCenter Instance { get; set; } = new ExchGroupInfoDatasCenter();
        public event global::System.Action<bool, string> OnUnitInfoRecevied;

        public void Init()
        {
            DcService.Ins.Query<ExchGroupInfoDatasModel>(new ReqFuncpubL_2_4DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    ExchGroupDatas = rows;
                    DataToNoMap.Instance.SetExchGroups(rows);
                }
                OnUnitInfoRecevied?.Invoke(ok, ok ? "交易组信息加载完成" : "交易组信息加载失败：" + error);
            });
        }

        /// <summary>Nothing more to load after the sign-in: Init loaded every exchange group.</summary>
        public void InitAfterLogin() { }
    }
}

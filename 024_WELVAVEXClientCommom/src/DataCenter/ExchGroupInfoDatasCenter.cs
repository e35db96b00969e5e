/*
 * Loads the exchange groups and, after sign-in, their operators, both through DcService.Ins.Query
 * callbacks, and also passes each result to DataToNoMap. Init must have filled ExchGroupDatas
 * before InitAfterLogin runs, because operators are attached only to the groups already kept
 * there; a group loaded later keeps its empty default list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
                    // A failed load leaves the previous groups in place, while a successful one
                    // replaces the whole list instead of merging into it.
                    ExchGroupDatas = rows;
                    DataToNoMap.Instance.SetExchGroups(rows);
                }
                // Raised on failure as well, so listeners learn that the load has ended; the
                // server's error text follows the colon.
                OnUnitInfoRecevied?.Invoke(ok, ok ? "交易组信息加载完成" : "交易组信息加载失败：" + error);
            });
        }

        /// <summary>
        /// Loads the exchange groups' operators (pubL.2.6) into each group's OperatorInfoDatas and
        /// DataToNoMap's operator names (the operators the signed-in operator sees).
        /// </summary>
        public void InitAfterLogin()
        {
            DcService.Ins.Query<FuncpubL_2_6Model>(new ReqFuncpubL_2_6DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (!ok)
                {
                    global::WELVAVEX.Client.Commom.LogHelper.Logger.Error("交易组操作员加载失败：" + error);
                    return;
                }
                var names = new Dictionary<int, string>();
                foreach (FuncpubL_2_6Model r in rows)
                {
                    // The indexer overwrites, so an operator who belongs to several groups appears
                    // once, with the name from the last row.
                    names[r.opor_no] = r.opor_name;
                }
                DataToNoMap.Instance.SetOperatorNames(names);
                foreach (ExchGroupInfoDatasModel g in ExchGroupDatas)
                {
                    // Each group gets a fresh list of its own operators, so an operator in two
                    // groups appears in both lists.
                    g.OperatorInfoDatas = rows.Where(r => r.exch_group_no == g.exch_group_no)
                        .Select(r => new global::WELVAVEX.Client.DataCenter.Model.OperatorInfoDataModel { OperatorNo = r.opor_no, Operator_name = r.opor_name }).ToList();
                }
            });
        }
    }
}

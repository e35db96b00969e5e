using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The condition orders center that ProgramInitializer starts after sign-in (clientsupporttype 0):
    /// Init loads the condition orders (tdsecuL.4.157) into ConditionOrderRecordDC, where the
    /// repayment screens look up the one of an account to update it.
    /// </summary>
    public partial class ConditionOrderCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ConditionOrderCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ConditionOrderCenter();

        public void Init()
        {
            DcService.Ins.Query<ConditionOrderRow>(new ReqFunctdsecuL_4_157DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (!ok)
                {
                    Logger.Error("条件单加载失败：" + error);
                    return;
                }
                List<ConditionOrderRecordData> records = ConditionOrderRecordDC.Ins.Records;
                lock (records)
                {
                    records.Clear();
                    records.AddRange(rows.Select(r => new ConditionOrderRecordData
                    {
                        ProductNo = r.pd_no,
                        AssetAccoNo = r.asset_acco_no,
                        ExchGroupNo = r.exch_group_no,
                        OrderNo = r.order_no,
                    }));
                }
            });
        }

        /// <summary>A condition order row: the fields of the condition order request (tdsecuL.4.156) that find it.</summary>
        internal sealed class ConditionOrderRow
        {
            public int pd_no { get; set; }
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int order_no { get; set; }
        }
    }
}

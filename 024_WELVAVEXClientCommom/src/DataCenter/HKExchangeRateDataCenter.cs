using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The reference rates of the Hong Kong connect (pubL.1.3), which the screens take to turn
    /// Hong Kong amounts into the account's currency. Init loads them (all 0 until then).
    /// </summary>
    public partial class HKExchangeRateDataCenter
    {
        public FuncpubL_1_3Model HKExchangeRate { get; set; } = new FuncpubL_1_3Model();
        public static global::WELVAVEX.Client.DataCenter.HKExchangeRateDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.HKExchangeRateDataCenter();

        public void Init()
        {
            DcService.Ins.Query<FuncpubL_1_3Model>(new ReqFuncpubL_1_3DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok && rows.Count > 0)
                {
                    HKExchangeRate = rows.First();
                }
                else if (!ok)
                {
                    Logger.Error("港股通汇率加载失败：" + error);
                }
            });
        }
    }
}

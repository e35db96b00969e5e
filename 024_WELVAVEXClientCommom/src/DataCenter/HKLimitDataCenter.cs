using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The Hong Kong connect limits by exchange (pubL.1.5). Init loads them into InfoDatas (the
    /// same collection, which the screens keep) and announces each (OnHKLimitInfoUpdate), so that
    /// a screen opened before the load shows its exchange's limit.
    /// </summary>
    public partial class HKLimitDataCenter
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.DC.HKLimitModel> InfoDatas { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.DC.HKLimitModel>();
        public static global::WELVAVEX.Client.DataCenter.HKLimitDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.HKLimitDataCenter();
        public event global::System.Action<global::WELVAVEX.Client.DataCenter.DC.HKLimitModel> OnHKLimitInfoUpdate;

        public void Init()
        {
            DcService.Ins.Query<HKLimitModel>(new ReqFuncpubL_1_5DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (!ok)
                {
                    Logger.Error("港股通额度加载失败：" + error);
                    return;
                }
                InfoDatas.Clear();
                foreach (HKLimitModel row in rows)
                {
                    InfoDatas.Add(row);
                    OnHKLimitInfoUpdate?.Invoke(row);
                }
            });
        }
    }
}

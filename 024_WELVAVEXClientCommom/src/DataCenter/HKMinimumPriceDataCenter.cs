using System;
using System.Collections.Generic;
using System.Globalization;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The Hong Kong price steps by price band and stock type (pubL.1.4). Init loads them into
    /// InfoDatas (the same collection, which the screens keep).
    /// </summary>
    public partial class HKMinimumPriceDataCenter
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Data.HKMinimumPriceModel> InfoDatas { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Data.HKMinimumPriceModel>();
        public static global::WELVAVEX.Client.DataCenter.HKMinimumPriceDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.HKMinimumPriceDataCenter();

        public void Init()
        {
            DcService.Ins.Query<HKMinimumPriceModel>(new ReqFuncpubL_1_4DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (!ok)
                {
                    Logger.Error("港股价位表加载失败：" + error);
                    return;
                }
                InfoDatas.Clear();
                foreach (HKMinimumPriceModel row in rows)
                {
                    // The screens compare the stock type with their codes' int stock types.
                    int stockType;
                    row.stock_type = int.TryParse(Convert.ToString((object)row.stock_type), NumberStyles.Integer, CultureInfo.InvariantCulture, out stockType) ? stockType : 0;
                    InfoDatas.Add(row);
                }
            });
        }
    }
}

/*
 * Loads the asset accounts through one data center query. The rows are kept whole, and their
 * number and name pairs go to DataToNoMap. Listeners then hear the outcome through the event,
 * whether the query succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The products' asset accounts (pubL.2.3), kept as loaded and indexed by DataToNoMap. Init
    /// loads them and raises OnAssetInfoRecevied(success, error text).
    /// </summary>
    public partial class AssetInfoDatasCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.AssetInfoDatasCenter Instance { get; set; } = new AssetInfoDatasCenter();

        public List<FuncpubL_2_3Model> AssetInfos { get; private set; } = new List<FuncpubL_2_3Model>();

        public event global::System.Action<bool, string> OnAssetInfoRecevied;

        public void Init()
        {
            // The query answers asynchronously. Until its callback runs, AssetInfos keeps its
            // previous list, which is empty before the first success.
            DcService.Ins.Query<FuncpubL_2_3Model>(new ReqFuncpubL_2_3DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    // A successful reply replaces the list whole instead of merging into it. A
                    // failed reply leaves the earlier rows in place.
                    AssetInfos = rows;
                    DataToNoMap.Instance.SetAssetAccounts(rows.Select(r => new AssetInfoModel { asset_acco_no = r.asset_acco_no, asset_acco_name = r.asset_acco_name }));
                }
                // Raised on both outcomes, so a listener waiting for the load can always go on.
                // The failure text has the service's error appended.
                OnAssetInfoRecevied?.Invoke(ok, ok ? "资产账户信息加载完成" : "资产账户信息加载失败：" + error);
            });
        }
    }
}

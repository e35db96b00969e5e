/*
 * Loads the tradable products through two chained asynchronous queries: the product list first,
 * then the workflows, asked only after the list succeeded. A successful list feeds the same rows
 * to ProductInfos, AccountDC's ProductDatas and Prodc, and DataToNoMap, in that order.
 * OnProductInfoRecevied is raised from the innermost callback that runs, so listeners hear of the
 * outcome after every reply of that Init has arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The products the operator may trade (pubL.2.2), kept as loaded and in the account store
    /// (AccountDC.Ins.Prodc / ProductDatas) and by DataToNoMap, then their workflows (pubL.2.7, into
    /// DataToNoMap). Init loads them and raises OnProductInfoRecevied(success, error text).
    /// </summary>
    public partial class ProductInfoDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ProductInfoDataCenter Instance { get; set; } = new ProductInfoDataCenter();

        /// <summary>
        /// Replaced only on a successful load; a failed load leaves the previous list as it was.
        /// </summary>
        public List<FuncpubL_2_2Model> ProductInfos { get; private set; } = new List<FuncpubL_2_2Model>();

        /// <summary>
        /// The flag is true whenever the product list loaded, even if the workflow query then
        /// failed.
        /// </summary>
        public event global::System.Action<bool, string> OnProductInfoRecevied;

        public void Init()
        {
            DcService.Ins.Query<FuncpubL_2_2Model>(new ReqFuncpubL_2_2DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    ProductInfos = rows;
                    // Each row becomes a ProductData with Visiable forced to true; for example, a
                    // row with pd_no 5 gives a ProductData whose No is 5.
                    List<ProductData> products = rows.Select(r => new ProductData { No = r.pd_no, Name = r.pd_name, CoNo = r.co_no, Status = r.pd_status, Visiable = true, Code = r.pd_code, FirstAsset = r.first_asset, CommNoLimitPriceRatio = r.comm_no_limit_price_ratio, BusiConfigStr = r.busi_config_str }).ToList();
                    AccountDC.Ins.ProductDatas = products;
                    AccountDC.Ins.Prodc.Update(products);
                    DataToNoMap.Instance.SetProducts(rows);
                    // Sent only after the products are stored, so DataToNoMap holds the products
                    // before SetWorkFlows adds their workflows.
                    DcService.Ins.Query<FuncpubL_2_7Model>(new ReqFuncpubL_2_7DTO(DcService.Ins.CommonDTO), (flowOk, flowError, flows) =>
                    {
                        if (flowOk)
                        {
                            DataToNoMap.Instance.SetWorkFlows(flows);
                        }
                        else
                        {
                            // A workflow failure is only logged; the event below still reports
                            // success.
                            global::WELVAVEX.Client.Commom.LogHelper.Logger.Error("产品流程加载失败：" + flowError);
                        }
                        // Raised inside the second callback, so listeners run only once both
                        // replies are in.
                        OnProductInfoRecevied?.Invoke(true, "产品信息加载完成");
                    });
                    // Leaves the callback so that the failure report below is not raised as well.
                    return;
                }
                // Reached only when the product query failed; ok is false here, and every store
                // keeps its earlier contents.
                OnProductInfoRecevied?.Invoke(ok, "产品信息加载失败：" + error);
            });
        }
    }
}

/*
 * Every load in Init follows one pattern: a request object is built from DcService's CommonDTO,
 * the reply rows are converted into the store's data type, and the result goes to the store. For
 * the pending orders, Init sets a synchronous Loader for later refreshes and then starts one
 * asynchronous first load; both paths hand the same list to ExecPendOrder. The two pre-order
 * stores take a request factory and a row converter through TradingRecordLoads.Bind, and the
 * nested row classes turn a reply row into the store's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.NetAdapter;
using WELVAVEX.Client.Commom.Resources;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo.Dialogs;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The pending orders and pre-orders, loaded after sign-in (TraderDataCenterManager.Init) and
    /// reloaded by the screens' Refresh (the store's Loader), as TradingRecordLoads loads the orders:
    /// the pending orders (tdsecuL.4.111) into PendOrderDC and their execution state into
    /// ExecPendOrder, the securities pre-orders (tdsecuL.4.142) into PreOrderDC and the futures
    /// pre-orders (tdfutuL.4.147) into PreFutuOrderDC. A pre-order whose code is not in the code
    /// table is left out (the pre-order screens group by its code).
    /// </summary>
    internal static class PendOrderLoads
    {
        /// <summary>
        /// Each call replaces the Loader and starts another asynchronous query, so calling it twice
        /// loads the pending orders twice.
        /// </summary>
        public static void Init()
        {
            // The Loader blocks on QueryNow and returns the converted rows rather than storing
            // them itself; a null result is passed on as null, and ExecPendOrder is not told.
            PendOrderDC.Ins.Loader = () =>
            {
                List<FunctdsecuL_4_111Model> rows = DcService.Ins.QueryNow<FunctdsecuL_4_111Model>(new ReqFunctdsecuL_4_111DTO(DcService.Ins.CommonDTO));
                if (rows == null)
                {
                    return null;
                }
                List<PendOrderData> datas = rows.Select(r => new PendOrderData(r)).ToList();
                // ExecPendOrder gets the same list instance that the Loader returns, so both hold
                // the same PendOrderData objects.
                ExecPendOrder.Ins.Receive(datas);
                return datas;
            };
            // Init returns before this reply arrives; until the callback runs, PendOrderDC keeps
            // whatever it held before.
            DcService.Ins.Query<FunctdsecuL_4_111Model>(new ReqFunctdsecuL_4_111DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                // On success the store's contents are replaced and the execution state gets the
                // same list; on failure neither is touched and only the error is logged.
                if (ok)
                {
                    List<PendOrderData> datas = rows.Select(r => new PendOrderData(r)).ToList();
                    PendOrderDC.Ins.Replace(datas);
                    ExecPendOrder.Ins.Receive(datas);
                }
                else
                {
                    Logger.Error("待执行订单加载失败：" + error);
                }
            });
            // The request is passed as a factory, so each load builds a new DTO from the CommonDTO
            // current at that moment.
            TradingRecordLoads.Bind(PreOrderDC.Ins, () => new ReqFunctdsecuL_4_142DTO(DcService.Ins.CommonDTO), (PreOrderRow r) => r.ToPreOrder());
            TradingRecordLoads.Bind(PreFutuOrderDC.Ins, () => new ReqFunctdfutuL_4_147DTO(DcService.Ins.CommonDTO), (PreFutuOrderRow r) => r.ToPreFutuOrder());
        }

        /// <summary>A securities pre-order row: the pre-order request's fields (tdsecuL.4.42) and what the server adds.</summary>
        internal sealed class PreOrderRow
        {
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int exch_no { get; set; }
            public string stock_code { get; set; }
            public int order_dir { get; set; }
            /// <summary>
            /// Quantities come as doubles and ToPreOrder casts them to long, which drops the
            /// fraction: 150.7 becomes 150.
            /// </summary>
            public double order_qty { get; set; }
            public double strike_qty { get; set; }
            public string pre_order_status { get; set; }

            public PreOrderData ToPreOrder()
            {
                // The code is looked up by exchange number and stock code together; if there is no
                // match, the row converts to null instead of throwing.
                CodeData code = CodeDC.Ins.FastFindFirst(exch_no, stock_code);
                if (code == null)
                {
                    return null;
                }
                // An order_dir other than 1 or 2, such as 0 or 3, gives OrderDirection.NO.
                return new PreOrderData
                {
                    AssetAccoNo = asset_acco_no,
                    ExchGroupNo = exch_group_no,
                    Code = code,
                    // Direction codes as the order screens send them: 1 buy, 2 sell.
                    OrderDir = order_dir == 2 ? OrderDirection.Sell : order_dir == 1 ? OrderDirection.Buy : OrderDirection.NO,
                    OrderQty = (long)order_qty,
                    ExecutionQty = (long)strike_qty,
                    PreOrderStatus = pre_order_status,
                };
            }
        }

        /// <summary>A futures pre-order row: the pre-order request's fields (tdfutuL.4.47) and what the server adds.</summary>
        internal sealed class PreFutuOrderRow
        {
            public ulong pre_order_id { get; set; }
            public int pd_no { get; set; }
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int exch_no { get; set; }
            public string contrc_code { get; set; }
            public int contrc_dir { get; set; }
            public int order_dir { get; set; }
            public double order_price { get; set; }
            public double order_qty { get; set; }
            public ulong pre_batch_no { get; set; }
            /// <summary>
            /// Dates and times are copied through as the server's integers without being parsed or
            /// checked.
            /// </summary>
            public int pre_begin_date { get; set; }
            public int pre_begin_time { get; set; }
            public int pre_end_date { get; set; }
            public int pre_end_time { get; set; }
            public string pre_order_multi_param { get; set; }
            public string pre_order_status { get; set; }

            public PreFutuOrderData ToPreFutuOrder()
            {
                // The futures contract is looked up by exchange number and contrc_code; if there
                // is no match, the row converts to null before any account lookup.
                CodeData code = CodeDC.Ins.FastFindFirst(exch_no, contrc_code);
                if (code == null)
                {
                    return null;
                }
                AccountData account = TradingRecordLoads.AccountOf(pd_no, asset_acco_no, exch_group_no);
                // The account's product number replaces pd_no only when the account and its
                // product are both found; for example, pd_no 5 with no matching account keeps
                // ProductNo 5, and the name is looked up for 5.
                int productNo = account == null || account.Product == null ? pd_no : (int)account.Product.No;
                return new PreFutuOrderData
                {
                    PreOrderId = pre_order_id,
                    ProductNo = productNo,
                    ProductName = AccountDC.Ins.GetProductName(productNo),
                    AssetAccoNo = asset_acco_no,
                    AssetAccountName = AccountDC.Ins.GetAssetName(asset_acco_no),
                    ExchGroupNo = exch_group_no,
                    ExchGroupName = AccountDC.Ins.GetExchGroupName(exch_group_no),
                    Code = code,
                    ContrcDir = contrc_dir,
                    OrderDir = order_dir,
                    OrderPrice = order_price,
                    OrderQty = order_qty,
                    BatchNo = (int)pre_batch_no,
                    PreBeginDate = pre_begin_date,
                    PreBeginTime = pre_begin_time,
                    PreEndDate = pre_end_date,
                    PreEndTime = pre_end_time,
                    PreOrderMultiParam = pre_order_multi_param,
                    PreOrderStatus = pre_order_status,
                };
            }
        }
    }
}

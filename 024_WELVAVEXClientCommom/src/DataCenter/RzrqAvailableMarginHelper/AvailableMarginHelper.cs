/*
 * Keeps the margin trading reference lists in static properties, each filled by its own query. A
 * successful reply replaces its list whole. A failed reply is only logged, and that list stays as
 * it was. The four queries start together and are not awaited, so readers may find some lists
 * loaded and others still empty.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The margin trading lists of the margin screens: GetMarginUnderly (after sign-in) loads the
    /// financing and the lending underlying codes (pubL.29.21, pubL.29.22), the margin ratios by
    /// pass, exchange and code (pubL.29.23) and the asset accounts' pass numbers (prodL.1.74).
    /// </summary>
    public partial class AvailableMarginHelper
    {
        /// <summary>
        /// Each list starts empty, so a reader before the first load sees no rows rather than null.
        /// </summary>
        public static global::System.Collections.Generic.List<FuncpubL_29_23Model> MarginLevelList { get; set; } = new global::System.Collections.Generic.List<FuncpubL_29_23Model>();
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo> FinaMarginUnderlyList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo>();
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo> LoanMarginUnderlyList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StockCodeInfo>();
        public static global::System.Collections.Generic.List<FuncprodL_1_74Model> PassNoList { get; set; } = new global::System.Collections.Generic.List<FuncprodL_1_74Model>();
        public static event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange>> AvailableMarginUpdate;
        /// <summary>
        /// Returns at once, and the replies can arrive in any order. Calling it again re-queries
        /// all four lists and replaces each one as its reply comes.
        /// </summary>
        public static void GetMarginUnderly()
        {
            Load<StockCodeInfo>(new ReqFuncpubL_29_21DTO(DcService.Ins.CommonDTO), rows => FinaMarginUnderlyList = rows);
            Load<StockCodeInfo>(new ReqFuncpubL_29_22DTO(DcService.Ins.CommonDTO), rows => LoanMarginUnderlyList = rows);
            Load<FuncpubL_29_23Model>(new ReqFuncpubL_29_23DTO(DcService.Ins.CommonDTO), rows => MarginLevelList = rows);
            Load<FuncprodL_1_74Model>(new ReqFuncprodL_1_74DTO(DcService.Ins.CommonDTO), rows => PassNoList = rows);
        }

        /// <summary>
        /// T needs a parameterless constructor. keep gets the rows only when ok is true. Otherwise
        /// the error is logged with a margin parameter loading failure message, and keep is never
        /// called.
        /// </summary>
        private static void Load<T>(global::WELVAVEX.Client.Contract.ReqBaseDTO req, Action<List<T>> keep) where T : new()
        {
            DcService.Ins.Query<T>(req, (ok, error, rows) =>
            {
                if (ok)
                {
                    keep(rows);
                }
                else
                {
                    Logger.Error("融资融券参数加载失败：" + error);
                }
            });
        }
        /// <summary>
        /// Returns a new empty list on every call, so a caller can add to it without touching any
        /// shared state.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange> GetUpdateList() { return new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginChange>(); }
    }
}

/*
 * Holds settable values beside a position collection that is created with the object.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class PreOrderPositionInfo
    {
        /// <summary>
        /// dynamic: member access on SelectedItems binds at run time, so a wrong member fails only
        /// when reached.
        /// </summary>
        public dynamic SelectedItems { get; set; }
        public string Exchange_name { get; set; }
        public string IsExistPreOrder { get; set; }
        /// <summary>
        /// Get-only and created at construction, so PositionInfos is never null; callers fill this
        /// instance and cannot replace it.
        /// </summary>
        public global::WELVAVEX.Client.Commom.ObservableCollectionEx<global::WELVAVEX.Client.DataCenter.StockPositionInfo> PositionInfos { get; } = new global::WELVAVEX.Client.Commom.ObservableCollectionEx<global::WELVAVEX.Client.DataCenter.StockPositionInfo>();
        public long PreOrderSellQty { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
    }
}

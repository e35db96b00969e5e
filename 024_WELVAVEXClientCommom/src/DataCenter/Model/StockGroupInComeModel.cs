/*
 * Computes a held group's totals from its positions and takes in changed group records.
 * CalcTotalComboCost and CalcTotalFloatPandl both read the position list through Positions, which
 * prefers the List that StockGroupInComeModelForTrade declares under the same name. Each sum is
 * written to a dynamic member. UpDateByNewInfo copies only the record's own fields, so the sums
 * change only when the Calc methods run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// A held group (its record by RowId) with its stocks' positions; the group's cost and float
    /// profit are the sums over its positions.
    /// </summary>
    public partial class StockGroupInComeModel
    {
        /// <summary>
        /// Sums CostAmt over the positions, counting a null cost as 0; e.g. costs 1200.0, null and
        /// 800.0 give 2000.0. With no list, ComboCost keeps its old value; with an empty list it
        /// becomes 0.
        /// </summary>
        public void CalcTotalComboCost()
        {
            IEnumerable<StockGroupPositionModelForTrade> positions = Positions();
            if (positions == null)
            {
                return;
            }
            ComboCost = positions.Sum(p => p.CostAmt == null ? 0.0 : (double)p.CostAmt);
        }
        /// <summary>
        /// Sums each position's FloatPandl, which the position recomputes on its own quotes and
        /// records; with no list, FloatPandl keeps its old value.
        /// </summary>
        public void CalcTotalFloatPandl()
        {
            IEnumerable<StockGroupPositionModelForTrade> positions = Positions();
            if (positions == null)
            {
                return;
            }
            FloatPandl = positions.Sum(p => p.FloatPandl);
        }
        // The sell screen's group row keeps its positions in its own list of the same name.
        private IEnumerable<StockGroupPositionModelForTrade> Positions()
        {
            // The cast is needed because the derived class's list hides the base property rather
            // than overriding it, so reading StockGroupPositionInfos here would see only the base
            // collection.
            var forTrade = this as StockGroupInComeModelForTrade;
            if (forTrade != null && forTrade.StockGroupPositionInfos != null)
            {
                return forTrade.StockGroupPositionInfos;
            }
            // Also used when a derived row's list is null; this base collection may itself be
            // null, which the callers check.
            return StockGroupPositionInfos;
        }
        public void CalcTotalHoldNVARatio() { }
        public string ComboCode { get; set; }
        public dynamic ComboCopies { get; set; }
        public dynamic ComboCost { get; set; }
        public dynamic ComboMarketValue { get; set; }
        public dynamic ComboStatus { get; set; }
        public dynamic ComboStatusName { get; set; }
        public dynamic CoNo { get; set; }
        public dynamic Exch_group_name { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic FloatPandl { get; set; }
        public dynamic InitDate { get; set; }
        public dynamic OpenPosiDate { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic RealizePandl { get; set; }
        public dynamic RowId { get; set; }
        /// <summary>
        /// The base position list; a StockGroupInComeModelForTrade carries a separate List under
        /// this name, which Positions reads first when it is set.
        /// </summary>
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.StockGroupPositionModelForTrade> StockGroupPositionInfos { get; set; }
        public dynamic SumRealizePandl { get; set; }
        public dynamic UpdateTimes { get; set; }
        /// <summary>A changed group record: its own values; the positions and the sums over them stay.</summary>
        public void UpDateByNewInfo(global::WELVAVEX.Client.DataCenter.Model.StockGroupInComeModel obj)
        {
            // A null record leaves the group as it is.
            if (obj == null)
            {
                return;
            }
            // ComboCost, ComboMarketValue, FloatPandl, RowId and StockGroupPositionInfos are not
            // taken from the record.
            ComboCode = obj.ComboCode;
            ComboCopies = obj.ComboCopies;
            ComboStatus = obj.ComboStatus;
            ComboStatusName = obj.ComboStatusName;
            CoNo = obj.CoNo;
            Exch_group_name = obj.Exch_group_name;
            ExchGroupNo = obj.ExchGroupNo;
            InitDate = obj.InitDate;
            OpenPosiDate = obj.OpenPosiDate;
            Product_Name = obj.Product_Name;
            ProductNo = obj.ProductNo;
            RealizePandl = obj.RealizePandl;
            SumRealizePandl = obj.SumRealizePandl;
            UpdateTimes = obj.UpdateTimes;
        }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StockGroupInComeModel
    {
        public void CalcTotalComboCost() { }
        public void CalcTotalFloatPandl() { }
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
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.StockGroupPositionModelForTrade> StockGroupPositionInfos { get; set; }
        public dynamic SumRealizePandl { get; set; }
        public dynamic UpdateTimes { get; set; }
        public void UpDateByNewInfo(global::WELVAVEX.Client.DataCenter.Model.StockGroupInComeModel obj) { }
    }
}

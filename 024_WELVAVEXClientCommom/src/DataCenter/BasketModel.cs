// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class BasketModel
    {
        public BasketModel() { }
        public BasketModel(global::WELVAVEX.Client.DataCenter.Data.Basket.BasketData item) { }
        public ulong BasketId { get; set; }
        public string BasketName { get; set; }
        public int BasketNo { get; set; }
        public string BasketStatus { get; set; }
        public int CompoCount { get; set; }
        public int Ispublic { get; set; }
        public bool IsSelected { get; set; }
        public dynamic OporNo { get; set; }
        public double ReplenishmentCash { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Contract.ComposStockModel> Stocks { get; set; }
        public int WeightType { get; set; }
    }
}

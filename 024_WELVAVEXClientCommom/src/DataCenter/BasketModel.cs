/*
 * A basket row: the parameterless constructor leaves every member at its default, while the other
 * copies id, name, status, composition count, public flag, operator and weight type from a
 * BasketData; BasketNo, ReplenishmentCash, IsSelected and Stocks stay for callers to set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class BasketModel
    {
        public BasketModel() { }
        /// <summary>A basket row of the switch screens' basket list, from a kept basket (its id finds the basket again).</summary>
        public BasketModel(global::WELVAVEX.Client.DataCenter.Data.Basket.BasketData item)
        {
            BasketId = item.Id;
            BasketName = item.Name;
            // A null status stays null rather than becoming text; any other status becomes its
            // ToString form.
            BasketStatus = item.Status == null ? null : item.Status.ToString();
            CompoCount = item.ComposCount;
            Ispublic = item.IsPublic;
            OporNo = item.OporNo;
            WeightType = item.WeightType;
        }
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

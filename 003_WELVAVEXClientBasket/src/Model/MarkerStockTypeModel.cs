/*
 * Pairs an integer id with a display name for a stock category and supplies a fixed list of five
 * entries, whose ToString returns the name so list controls can display it.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace WELVAVEX.Client.Basket.Model
{
    public class MarkerStockTypeModel
    {
        public MarkerStockTypeModel(int Id, string Name)
        {
            this.Id = Id;
            this.Name = Name;
        }
        public string Name { get; set; }
        public int Id { get; set; }
        public static List<MarkerStockTypeModel> GetList()
        {
            // A new list is built on each call, so a caller that changes it leaves other callers
            // unaffected; ids run 1 to 5 in list order.
            List<MarkerStockTypeModel> list = new List<MarkerStockTypeModel>()
            {
                new MarkerStockTypeModel(1,"所有股票"),
                new MarkerStockTypeModel(2,"沪市股票"),
                new MarkerStockTypeModel(3,"深市股票"),
                new MarkerStockTypeModel(4,"中小板"),
                new MarkerStockTypeModel(5,"创业板")
            };
            return list;
        }

        public override string ToString()
        {
            // Throws NullReferenceException if Name is null.
            return Name.ToString();
        }
    }
}

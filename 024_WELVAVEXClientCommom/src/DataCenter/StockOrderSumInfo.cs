using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockOrderSumInfo
    {
        public StockOrderSumInfo()
        {
        }

        /// <summary>A row made from its order summary record (Create). The callers' second argument is not told by them.</summary>
        public StockOrderSumInfo(global::WELVAVEX.Client.DataCenter.Data.SumOrderData data, bool arg1 = false)
        {
            Create(data);
        }

        public double LastPrice { get; set; }
        public int StockCodeNo { get; set; }
        public dynamic Acco_concat_info { get; set; }
        public int Batch_no { get; set; }
        public int Cancel_qty { get; set; }
        public int Exchange_no { get; set; }
        public dynamic Execution_qty { get; set; }
        public string Oper_Kind { get; set; }
        public int Operator_no { get; set; }
        public int Oporator_no { get; set; }
        public dynamic Order_date { get; set; }
        public int Order_dir { get; set; }
        public double Order_price { get; set; }
        public dynamic Order_qty { get; set; }
        public string Order_sum_status { get; set; }
        public string StockCode { get; set; }
        public dynamic StockName { get; set; }
        public int Waste_qty { get; set; }
        /// <summary>
        /// The order screen's copy of this summary for the Hong Kong order screens: as
        /// NewGetCopyOrderInfo, its batch number as HKOrderBatchNo and IsSHMarket for the Shanghai
        /// connect (exchange 3); null with the reason in msg when the summary carries no order settings.
        /// </summary>
        public global::WELVAVEX.Client.DataCenter.Helper.CopyStockSumHKOrderToDoHKOrderArgs NewGetCopyHKOrderInfo(ref string msg)
        {
            Dictionary<string, string> info = ParseConcatInfo(Acco_concat_info);
            if (info == null)
            {
                msg = "该订单汇总不支持订单复制！请检查参数定制中是否开启该功能。";
                return null;
            }
            return new global::WELVAVEX.Client.DataCenter.Helper.CopyStockSumHKOrderToDoHKOrderArgs
            {
                StockCode = StockCode,
                IsSHMarket = Exchange_no == 3,
                OrderDir = Order_dir,
                OrderPrice = Order_price,
                HKOrderBatchNo = Batch_no,
                GroupId = NumberOf(info, "AccountGroup"),
                QtyType = TextOf(info, "QtyType"),
                AllotType = TextOf(info, "AllotType"),
                OrderPriceTypeInfo = TextOf(info, "OrderPriceType"),
                DeclareTypeInfo = TextOf(info, "DeclareType"),
                Voluem = VolumeOf(info),
            };
        }

        /// <summary>
        /// The order screen's copy of this summary (code, direction, price, batch, and the account
        /// group, quantity, allotment and price types and quantity from the summary's order settings,
        /// "key:value" items); null with the reason in msg when the summary carries none.
        /// </summary>
        public global::WELVAVEX.Client.Commom.Helper.CopySumOrderDoOrderEventArgs NewGetCopyOrderInfo(ref string msg)
        {
            Dictionary<string, string> info = ParseConcatInfo(Acco_concat_info);
            if (info == null)
            {
                msg = "该订单汇总不支持订单复制！请检查参数定制中是否开启该功能。";
                return null;
            }
            return new global::WELVAVEX.Client.Commom.Helper.CopySumOrderDoOrderEventArgs
            {
                StockCode = StockCode,
                ExchangeNo = Exchange_no,
                OrderDir = Order_dir,
                OrderPrice = Order_price,
                OrderBatchNo = Batch_no,
                GroupId = NumberOf(info, "AccountGroup"),
                QtyType = TextOf(info, "QtyType"),
                AllotType = TextOf(info, "AllotType"),
                OrderPriceTypeInfo = TextOf(info, "OrderPriceType"),
                Volume = VolumeOf(info),
            };
        }

        /// <summary>
        /// The order settings a summary carries (acco_concat_info: the order screen's inputs as
        /// JSONHelper's …ForCopyCommInfo writes them, "AccountGroup", "QtyType", "Volume"…), read as
        /// "key:value" items joined by "," (quotes and braces dropped); null when it has none.
        /// </summary>
        internal static Dictionary<string, string> ParseConcatInfo(object concatInfo)
        {
            string text = Convert.ToString(concatInfo);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var items = new Dictionary<string, string>();
            foreach (string item in text.Replace("\"", "").Replace("{", "").Replace("}", "").Split(','))
            {
                int colon = item.IndexOf(':');
                if (colon > 0)
                {
                    items[item.Substring(0, colon)] = item.Substring(colon + 1);
                }
            }
            return items;
        }

        internal static string TextOf(Dictionary<string, string> info, string key)
        {
            string value;
            return info.TryGetValue(key, out value) ? value : "";
        }

        internal static int NumberOf(Dictionary<string, string> info, string key)
        {
            int value;
            int.TryParse(TextOf(info, key), out value);
            return value;
        }

        /// <summary>The direction item: 买入 1, 卖出 2, else its number (as the command summaries read theirs).</summary>
        internal static int DirOf(Dictionary<string, string> info)
        {
            string dir = TextOf(info, "OrderDir");
            return dir == "买入" ? 1 : dir == "卖出" ? 2 : NumberOf(info, "OrderDir");
        }

        internal static double? VolumeOf(Dictionary<string, string> info)
        {
            double value;
            return double.TryParse(TextOf(info, "Volume"), global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }
    }
}

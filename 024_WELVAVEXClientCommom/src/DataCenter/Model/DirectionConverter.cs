/*
 * A converter-style method for direction columns. The three extra arguments are ignored.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.TradingInfo.DataObject;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class DirectionConverter
    {
        /// <summary>A direction's text: 1 买入, 2 卖出, another the dictionary's name of order_dir.</summary>
        public dynamic Convert(object direction, object arg1, object arg2, object arg3)
        {
            // A null direction becomes an empty string, so the comparisons never see null. An
            // empty value falls through to the dictionary lookup.
            string dir = global::System.Convert.ToString(direction) ?? "";
            return dir == Side_Type.Buy ? Side_Type.Buy_cn : dir == Side_Type.Sell ? Side_Type.Sell_cn : DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", dir);
        }
    }
}

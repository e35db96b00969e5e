/*
 * One data dictionary entry: the dictionary's id, name and field, plus one item's name and value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    public partial class DataDictionaryModel
    {
        public string Dictionary_Field { get; set; }
        public int Dictionary_id { get; set; }
        public string Dictionary_name { get; set; }
        public string Item_name { get; set; }
        public string Item_value { get; set; }
    }
}

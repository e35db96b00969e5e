/*
 * An index's number, code and name. FutuIndexStockInfoModel rows carry the same index_no field.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FutuIndexInfoModel
    {
        public string index_code { get; set; }
        public string index_name { get; set; }
        public int index_no { get; set; }
    }
}

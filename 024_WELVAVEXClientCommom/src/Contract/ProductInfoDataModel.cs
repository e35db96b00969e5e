// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ProductInfoDataModel
    {
        public dynamic busi_config_str { get; set; }
        public dynamic pd_flname { get; set; }
        public string pd_name { get; set; }
        public string pd_status { get; set; }
        public bool CheckValidCommandCapit(object busi_config_str) { return default; }
        public bool CheckValidCommandPosi(object busi_config_str) { return default; }
    }
}

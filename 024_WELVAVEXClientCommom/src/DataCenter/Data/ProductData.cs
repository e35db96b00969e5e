// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ProductData
    {
        public bool CheckValidCommandCapitl(object busi_config_str) { return default; }
        public bool CheckValidCommandPosi(object busi_config_str) { return default; }
    }
}

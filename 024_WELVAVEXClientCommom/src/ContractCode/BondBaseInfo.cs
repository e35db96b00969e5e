// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class BondBaseInfo
    {
        public BondBaseInfo(global::WELVAVEX.Client.Contract.FuncpubL_1_84Model infomodel) { }
        public double bond_accr_intrst { get; set; }
        public int bond_rate_type { get; set; }
        public int net_price_flag { get; set; }
    }
}

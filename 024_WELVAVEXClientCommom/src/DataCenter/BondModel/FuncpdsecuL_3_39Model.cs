using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    /// <summary>An open repo row of the bond repo screens (004, 005): its number, account, direction and status.</summary>
    public partial class FuncpdsecuL_3_39Model
    {
        public ulong bond_repo_id { get; set; }
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int order_dir { get; set; }
        public string repo_status { get; set; }
    }
}

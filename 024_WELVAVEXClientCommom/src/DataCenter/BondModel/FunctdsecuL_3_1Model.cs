/*
 * Holds one string, comm_id, and nothing else; it has no behaviour.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    public partial class FunctdsecuL_3_1Model
    {
        public string comm_id { get; set; }
    }
}

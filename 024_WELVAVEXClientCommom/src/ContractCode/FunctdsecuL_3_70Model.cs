/*
 * A data holder with a single settable string member, comm_id.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class FunctdsecuL_3_70Model
    {
        public string comm_id { get; set; }
    }
}

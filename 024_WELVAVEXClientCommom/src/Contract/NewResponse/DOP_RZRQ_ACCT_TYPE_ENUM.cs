using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class DOP_RZRQ_ACCT_TYPE_ENUM
    {
        public static int DOP_RZRQ_ACCT_CREDIT { get; set; } = 1; // the credit account of a margin position key (RzrqPosiKey …, 1, DOP_POSI_TYPE_DEBT)
    }
}

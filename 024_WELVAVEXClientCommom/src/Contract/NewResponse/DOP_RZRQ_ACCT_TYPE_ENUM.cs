// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class DOP_RZRQ_ACCT_TYPE_ENUM
    {
        public static int DOP_RZRQ_ACCT_CREDIT { get; set; }
    }
}

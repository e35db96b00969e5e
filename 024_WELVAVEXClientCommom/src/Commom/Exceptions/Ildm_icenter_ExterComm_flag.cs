// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public partial class Ildm_icenter_ExterComm_flag
    {
        public static int 支持对外交易 { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public partial class Ildm_icenter_ExterComm_flag
    {
        /// <summary>An asset account's ExterComm_flag when it trades outward (the order screens skip accounts whose flag is not 1).</summary>
        public static int 支持对外交易 { get; set; } = 1;
    }
}

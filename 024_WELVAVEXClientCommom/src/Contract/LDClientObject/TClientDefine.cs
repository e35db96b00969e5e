// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDClientObject
{
    public partial class TClientDefine
    {
        public static dynamic CTP_CLIENT_SWITCHPLATE_NEW { get; set; }
    }
}

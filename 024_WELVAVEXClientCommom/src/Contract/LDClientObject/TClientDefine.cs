using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDClientObject
{
    public partial class TClientDefine
    {
        // The client type the switch execution screens that name it (command sum, buy list, order
        // info) share, so their events reach each other. No code states its number: 1000, apart from
        // every ClientType member.
        public static int CTP_CLIENT_SWITCHPLATE_NEW { get; set; } = 1000;
    }
}

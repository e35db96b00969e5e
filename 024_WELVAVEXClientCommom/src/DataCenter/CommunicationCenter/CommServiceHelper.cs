// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    public partial class CommServiceHelper
    {
        public static dynamic Ins { get; set; }
    }
}

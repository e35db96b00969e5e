// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class HomePageMenuHelper
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.MsgDC.MenuInfo> MenuInfoList { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.MsgDC.MenuInfo>();
    }
}

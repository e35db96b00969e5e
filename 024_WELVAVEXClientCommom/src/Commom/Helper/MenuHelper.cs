// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class MenuHelper
    {
        public static global::WELVAVEX.Client.Commom.Helper.MenuHelper Instance { get; set; }
        public string GetMenuName(int arg0) { return default; }
    }
}

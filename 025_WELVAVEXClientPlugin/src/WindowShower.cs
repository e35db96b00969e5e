// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class WindowShower
    {
        public static global::WELVAVEX.ClientPlugin.WindowShower Instance { get; set; }
        public void Init() { }
    }
}

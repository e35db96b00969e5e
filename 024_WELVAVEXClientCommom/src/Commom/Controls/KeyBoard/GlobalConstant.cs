// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Controls.KeyBoard
{
    public partial class GlobalConstant
    {
        public static dynamic CONFIG_PZHJ { get; set; }
        public static dynamic CONFIG_XTXS { get; set; }
    }
}

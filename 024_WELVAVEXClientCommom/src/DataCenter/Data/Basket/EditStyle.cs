// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class EditStyle
    {
        public static dynamic add { get; set; }
        public static dynamic delete { get; set; }
        public static dynamic idle { get; set; }
        public static dynamic update { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public partial class RzrqDir
    {
        public static dynamic ReturnStocks { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PubClasses.StockInfosDB
{
    public partial class GridViewCell
    {
        public dynamic Column { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PubClasses.StockInfosDB
{
    public partial class GridViewSortingEventArgs
    {
        public global::Telerik.Windows.Controls.SortingState NewSortingState { get; set; }
    }
}

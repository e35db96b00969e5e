// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Behavior
{
    public partial class RowReorderBehavior
    {
        public static void SetIsEnabled(object viewDataGrid, bool arg1) { }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    public partial class StockOppositeConfirmView
    {
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.PathUtil
{
    public partial class BondStockOrderCancelConfirmView
    {
    }
}

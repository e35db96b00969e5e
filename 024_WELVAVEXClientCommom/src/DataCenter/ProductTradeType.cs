using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ProductTradeType
    {
    }
}

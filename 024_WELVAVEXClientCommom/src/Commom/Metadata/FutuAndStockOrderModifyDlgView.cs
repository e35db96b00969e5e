// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Metadata
{
    public partial class FutuAndStockOrderModifyDlgView
    {
    }
}

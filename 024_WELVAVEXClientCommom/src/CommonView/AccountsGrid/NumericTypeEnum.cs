// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.CommonView.AccountsGrid
{
    public enum NumericTypeEnum
    {
        Stock_Amount_Wan,
        Stock_Volume,
    }
}

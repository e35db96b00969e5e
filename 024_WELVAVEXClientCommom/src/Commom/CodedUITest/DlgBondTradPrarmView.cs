// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.CodedUITest
{
    public partial class DlgBondTradPrarmView
    {
    }
}

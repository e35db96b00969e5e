// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class DlgBondCommandPrarmView
    {
    }
}

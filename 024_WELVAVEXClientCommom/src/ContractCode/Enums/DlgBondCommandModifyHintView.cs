// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode.Enums
{
    public partial class DlgBondCommandModifyHintView
    {
    }
}

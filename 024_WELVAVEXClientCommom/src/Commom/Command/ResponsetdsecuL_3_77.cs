// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    public partial class ResponsetdsecuL_3_77
    {
    }
}

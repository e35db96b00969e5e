// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Http
{
    public partial class ResponsetdsecuL_3_83
    {
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Behavior
{
    public partial class AutoPopulateExportedViewsBehavior
    {
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.WinAPIs
{
    public partial class MultiRzrqCommandModifyView
    {
    }
}

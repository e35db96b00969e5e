// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Events
{
    public partial class RzrqMultOrderParamDlgViewModel
    {
    }
}

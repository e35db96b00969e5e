// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Exception
{
    public partial class EditComposeDlgView
    {
    }
}

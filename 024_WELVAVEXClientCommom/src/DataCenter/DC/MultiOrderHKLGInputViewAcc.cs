using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class MultiOrderHKLGInputViewAcc
    {
    }
}

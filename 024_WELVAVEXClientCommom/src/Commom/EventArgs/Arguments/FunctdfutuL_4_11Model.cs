using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs.Arguments
{
    public partial class FunctdfutuL_4_11Model
    {
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    public partial class FuncpdsecuL_3_39Model
    {
    }
}

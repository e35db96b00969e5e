using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    public partial class FunctdsecuL_2_43Model
    {
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class RiskOrderStateEnum
    {
    }
}

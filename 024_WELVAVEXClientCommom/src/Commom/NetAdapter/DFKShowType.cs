using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.NetAdapter
{
    /// <summary>
    /// How the account area is shown, as the template stores it (SetupTemplateModel.DFKShowType):
    /// 1 blocks, 2 a list.
    /// </summary>
    public static class DFKShowType
    {
        public const int Block = 1;
        public const int Normal = 2;
    }
}

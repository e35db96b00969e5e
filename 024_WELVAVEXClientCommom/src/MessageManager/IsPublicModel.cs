// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class IsPublicModel
    {
        public static dynamic GetList() { return default; }
    }
}

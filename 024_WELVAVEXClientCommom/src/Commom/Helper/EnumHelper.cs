// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class EnumHelper
    {
        public static dynamic GetListFromEnum<T>() { return default; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class WeightTypeModel
    {
        public static dynamic GetList() { return default; }
    }
}

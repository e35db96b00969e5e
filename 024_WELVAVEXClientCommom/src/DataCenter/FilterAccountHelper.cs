// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class FilterAccountHelper
    {
        public static bool filterCommandAccountByPdNo(object no) { return default; }
        public static bool filterOrderAccountByPdNo(object product_No) { return default; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public partial class ORDER_CATEGORY
    {
        public static int OrderCategoryNom { get; set; }
        public static int OrderCategorySmart { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public partial class ORDER_CATEGORY
    {
        // An order risk trial's category: 1 ordinary (the command screen passes 1); the algorithmic one is
        // stated nowhere: 100.
        public static int OrderCategoryNom { get; set; } = 1;
        public static int OrderCategorySmart { get; set; } = 100;
    }
}

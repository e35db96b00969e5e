// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public partial class ProductTypeInfo
    {
        public static int OpenLimit { get; set; }
        public static int SecondPosition { get; set; }
        public static int Warehousing { get; set; }
    }
}

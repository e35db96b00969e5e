using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    /// <summary>
    /// The product switch screens' dimensions (SharesDimension), numbered as the switch condition
    /// screen lists them: 1 a single stock (the screen shows its code, direction and price), 2 a
    /// basket trade (no code or price), 3 a basket switch.
    /// </summary>
    public partial class ProductTypeInfo
    {
        public static int Warehousing { get; set; } = 1;
        public static int OpenLimit { get; set; } = 2;
        public static int SecondPosition { get; set; } = 3;
    }
}

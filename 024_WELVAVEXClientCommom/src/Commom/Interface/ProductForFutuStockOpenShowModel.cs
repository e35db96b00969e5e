/*
 * One product row with a hide flag, the same shape as ProductShow in the open-position settings
 * dialog.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ProductForFutuStockOpenShowModel
    {
        public bool Is_Hide { get; set; }
        public dynamic ProductName { get; set; }
        public int ProductNo { get; set; }
    }
}

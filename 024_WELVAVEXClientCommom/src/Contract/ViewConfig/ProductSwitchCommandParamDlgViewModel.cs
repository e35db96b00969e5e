// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public partial class ProductSwitchCommandParamDlgViewModel
    {
        public bool BuyLess { get; set; }
        public bool SellMore { get; set; }
        public void DoSave() { }
    }
}

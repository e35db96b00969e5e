// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public partial class FutuExtensionOrderConfirmDlgViewModel
    {
        public FutuExtensionOrderConfirmDlgViewModel(object ol, object product_Name, object assetAccoName, object exchGroupName, global::WELVAVEX.Client.Commom.Realize.ReqFuncpubL_19_423DTO order, object configtype, double nowBaseDiff) { }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Const
{
    public partial class ViewQuickKeyConstForT0
    {
        public static global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConstForT0 Instance { get; set; } = new global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConstForT0();
        public global::WELVAVEX.Client.Commom.Const.ViewQuickKeyModel GetNewQuickKey() { return default; }
        public void UnRegister(global::System.Windows.Input.Key quickKey) { }
    }
}

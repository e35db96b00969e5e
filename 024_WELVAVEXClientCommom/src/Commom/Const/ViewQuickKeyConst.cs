// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Const
{
    public partial class ViewQuickKeyConst
    {
        public static global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConst Instance { get; set; } = new global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConst();
        public global::WELVAVEX.Client.Commom.Const.ViewQuickKeyModel GetNewQuickKey() { return default; }
        public void UnRegister(global::System.Windows.Input.Key quickKey) { }
    }
}

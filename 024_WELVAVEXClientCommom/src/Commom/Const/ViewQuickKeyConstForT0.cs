using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WELVAVEX.Client.Commom.Const
{
    /// <summary>The T0 order windows' quick keys, Alt+1 to Alt+9 then Alt+0, taken and handed back as the order screens' ones.</summary>
    public partial class ViewQuickKeyConstForT0 : ViewQuickKeyConst
    {
        public static new global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConstForT0 Instance { get; set; } = new global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConstForT0();

        public ViewQuickKeyConstForT0() : base(Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9, Key.D0)
        {
        }
    }
}

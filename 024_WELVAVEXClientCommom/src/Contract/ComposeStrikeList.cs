// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ComposeStrikeList
    {
        public static void Clear() { }
        public static void TryGetValue(string arg0, out global::WELVAVEX.Client.SetParamDlg.ComposeStrikeEntity composeStrikeEntity) { composeStrikeEntity = default; }
    }
}

/*
 * A key name kept as a dynamic static, which starts as its own name in text.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class KeyList
    {
        public static dynamic befor_cancel_confirm { get; set; } = "befor_cancel_confirm";
    }
}

/*
 * An event argument that carries one WPF keyboard key (System.Windows.Input.Key).
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public partial class T0InputWindowHotKeyArg
    {
        public global::System.Windows.Input.Key Key { get; set; }
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ToolUtils
    {
        public static ulong GenerateIntID() { return default; }
        public static void MuiscPlayer(string path, object p_Beep, bool arg2) { }
    }
}

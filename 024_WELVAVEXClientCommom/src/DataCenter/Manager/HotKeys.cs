/*
 * Holds CentralizedCommandInput as one static int shared across the process.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Manager
{
    public partial class HotKeys
    {
        public static int CentralizedCommandInput { get; set; }
    }
}

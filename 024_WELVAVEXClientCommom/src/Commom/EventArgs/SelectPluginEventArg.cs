/*
 * Carries one int PluginId, 0 unless the publisher sets it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class SelectPluginEventArg
    {
        public int PluginId { get; set; }
    }
}

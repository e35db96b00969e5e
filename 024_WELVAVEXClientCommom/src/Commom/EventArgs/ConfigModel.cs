/*
 * Pairs an unsigned config id with a string-to-string key/value dictionary, which is null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ConfigModel
    {
        public ulong Config_id { get; set; }
        public global::System.Collections.Generic.Dictionary<string, string> ConfigKeyValue { get; set; }
    }
}

/*
 * Holds the MenuNo and PluginName keys, each constant equal to its own name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.CommomConfigManager
{
    public partial class Consts
    {
        public const string MenuNo = "MenuNo";
        public const string PluginName = "PluginName";
    }
}

/*
 * An attribute taking four arguments, which its constructor ignores and keeps nowhere.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class ConfigClassAttribute : Attribute
    {
        public ConfigClassAttribute(object arg0, string arg1, int arg2, string arg3) { }
    }
}

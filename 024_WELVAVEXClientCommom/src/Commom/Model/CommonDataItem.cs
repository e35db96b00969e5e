/*
 * Holds a single string parameter value, which is null until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class CommonDataItem
    {
        public string ParamValue { get; set; }
    }
}

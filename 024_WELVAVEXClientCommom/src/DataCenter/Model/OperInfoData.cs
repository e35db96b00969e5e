/*
 * A name and number pair. Both are dynamic, so any value type fits.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class OperInfoData
    {
        public dynamic Name { get; set; }
        public dynamic No { get; set; }
    }
}

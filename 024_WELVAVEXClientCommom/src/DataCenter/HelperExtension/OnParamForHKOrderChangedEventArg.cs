/*
 * Holds one settable flag, isMultiHKOrder, which is false until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public partial class OnParamForHKOrderChangedEventArg
    {
        public bool isMultiHKOrder { get; set; }
    }
}

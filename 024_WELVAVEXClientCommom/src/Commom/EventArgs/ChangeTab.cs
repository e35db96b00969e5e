/*
 * Carries an int ClieneType number and an IsOrder flag, which default to 0 and false.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ChangeTab
    {
        public int ClieneType { get; set; }
        public bool IsOrder { get; set; }
    }
}

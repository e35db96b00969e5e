/*
 * Holds one compliance stage number as a settable static, starting at 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class ComplianceTriggerStage
    {
        public static int 委托申报前 { get; set; } = 1;
    }
}

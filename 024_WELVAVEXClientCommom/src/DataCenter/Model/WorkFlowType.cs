// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum WorkFlowType
    {
        AllSelectReview,
        AuthorizedProcess,
        OneStepExecution,
        PBTHREE,
        PBTWO,
    }
}

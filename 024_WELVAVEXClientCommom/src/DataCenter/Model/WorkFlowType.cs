using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum WorkFlowType
    {
        // A product's workflow type (workflow_type): 1 the PB trading flow (reviewers chosen), 4 the public-fund flow (no trader
        // chosen); others the middle-office flow. The bond command screen states 1 and 4 with these meanings; the single command
        // screen tests 1 where the repurchase screen tests AllSelectReview, and the margin command screen 4 where its twin tests MultIsolation.
        AllSelectReview = 1,
        AuthorizedProcess = 4,
        OneStepExecution = 4,
        PBTHREE = 4,
        PBTWO = 1,
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Mock
{
    public enum WorkFlowNodeNameType
    {
        // Workflow node numbers looked up as "product-node": 2 the PB command node, 3 the middle-office one (as the single command screen).
        PCmigrationTHREE = 3,
        ProcessPBTwo = 2,
    }
}

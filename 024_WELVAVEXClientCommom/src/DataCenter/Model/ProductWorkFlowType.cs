using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum ProductWorkFlowType
    {
        // Workflow types 1 (PB flow) and 4 (public-fund flow, no trader), and the workflow node numbers the screens look up as
        // "product-node": 2 the PB command node, 3 the middle-office command node (the single command screen looks up 2 and 3 in the same branches).
        AutoCommand = 4,
        CloseCommand = 3,
        OpenCommand = 2,
        PBCommand = 1,
        PB下达指令 = 2,
        指令中台下达指令 = 3,
    }
}

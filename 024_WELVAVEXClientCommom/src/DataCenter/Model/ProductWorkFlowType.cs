// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum ProductWorkFlowType
    {
        AutoCommand,
        CloseCommand,
        OpenCommand,
        PBCommand,
        PB下达指令,
        指令中台下达指令,
    }
}

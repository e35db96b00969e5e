// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Print
{
    public partial class CommandRemarkInfoShowConverter
    {
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class T0SourceConfigArg
    {
    }
}

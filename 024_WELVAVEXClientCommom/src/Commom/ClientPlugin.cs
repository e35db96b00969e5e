using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class ClientPlugin
    {
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Menu
{
    public partial class LD
    {
    }
}

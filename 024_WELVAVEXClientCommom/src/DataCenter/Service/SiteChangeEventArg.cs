using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Service
{
    public partial class SiteChangeEventArg
    {
    }
}

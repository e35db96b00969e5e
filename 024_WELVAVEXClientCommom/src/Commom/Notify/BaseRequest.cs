// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Notify
{
    public partial class BaseRequest
    {
    }
}

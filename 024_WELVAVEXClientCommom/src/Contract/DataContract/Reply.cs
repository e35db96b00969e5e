using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.DataContract
{
    public partial class Reply
    {
    }
}

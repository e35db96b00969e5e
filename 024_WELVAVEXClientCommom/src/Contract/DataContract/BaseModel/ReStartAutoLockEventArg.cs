using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.DataContract.BaseModel
{
    public partial class ReStartAutoLockEventArg
    {
    }
}

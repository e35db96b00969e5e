// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum ChangeType
    {
        Add,
        Delete,
        Edit,
        NoChange,
        Remove,
        Update,
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum DealType
    {
        SuperAdmin_or_fundmanager_Authority,
    }
}

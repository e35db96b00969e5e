using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum DealType
    {
        // Compared with a command's operator number. No code or record states the number: numbered
        // from 100, so that it matches no operator a record carries.
        SuperAdmin_or_fundmanager_Authority = 100,
    }
}

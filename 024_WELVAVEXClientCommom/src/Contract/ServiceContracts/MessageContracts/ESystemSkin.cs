/*
 * Black is its only member, value 0, and therefore the default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ServiceContracts.MessageContracts
{
    public enum ESystemSkin
    {
        Black,
    }
}

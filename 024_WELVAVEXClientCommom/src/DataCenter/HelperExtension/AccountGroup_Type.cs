/*
 * AccoGroup_All is the only member and, as value 0, the enum's default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public enum AccountGroup_Type
    {
        AccoGroup_All,
    }
}

// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public enum Account_Type
    {
        Asset_All,
    }
}

/*
 * An enum with one member, Cancel, at zero, which is also its default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum CancelType
    {
        Cancel = 0,
    }
}

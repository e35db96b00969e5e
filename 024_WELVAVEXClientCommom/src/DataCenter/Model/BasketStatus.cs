/*
 * Delete, the only member, has the value 0, the enum's default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum BasketStatus
    {
        Delete,
    }
}

/*
 * Enum with one member, Pending, which is the zero value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradandQuery.ViewModel
{
    public enum Trig_Stage_Type
    {
        Pending,
    }
}

/*
 * Declares a single state, Changed, whose underlying value is 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public enum DataState
    {
        Changed,
    }
}

/*
 * Two values with implicit numbers: CanNotOpen is 0, Suspension 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Enums
{
    public enum ProductStatus
    {
        CanNotOpen,
        Suspension,
    }
}

/*
 * Two quantity types, Qty_Mult (0) and Qty_Target (1), valued by the order they are declared in.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Extension
{
    public enum Qty_Type
    {
        Qty_Mult,
        Qty_Target,
    }
}

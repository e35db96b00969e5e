/*
 * NULL is 0 implicitly; Specify_Seq is set to 10.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Interface
{
    public enum SetOrderAllotTType
    {
        NULL,
        Specify_Seq = 10,
    }
}

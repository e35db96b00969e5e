/*
 * One settable static, Enums, whose members resolve only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class Commom
    {
        public static dynamic Enums { get; set; }
    }
}

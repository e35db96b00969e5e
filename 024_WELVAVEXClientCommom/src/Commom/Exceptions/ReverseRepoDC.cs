// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public partial class ReverseRepoDC
    {
        public static dynamic Ins { get; set; }
    }
}

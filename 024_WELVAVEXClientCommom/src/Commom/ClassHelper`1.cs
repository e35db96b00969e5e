// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class ClassHelper<T>
    {
        public static void CopyTProperty(object newPosition, ref object info) { }
    }
}

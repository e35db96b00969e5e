// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.OperModel
{
    public partial class KEY4<T1, T2, T3, T4>
    {
        public KEY4(object assetAccoNo, object exchGroupNo, object productNo, object dir) { }
    }
}

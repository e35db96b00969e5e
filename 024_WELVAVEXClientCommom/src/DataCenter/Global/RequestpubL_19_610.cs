// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class RequestpubL_19_610
    {
        public RequestpubL_19_610(object commonDTO) { }
    }
}

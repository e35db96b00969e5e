// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class RequestpubL_19_68
    {
        public RequestpubL_19_68(object commonDTO) { }
    }
}

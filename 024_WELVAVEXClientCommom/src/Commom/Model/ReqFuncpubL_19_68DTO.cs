// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class ReqFuncpubL_19_68DTO
    {
        public ReqFuncpubL_19_68DTO(object commonDTO) { }
    }
}

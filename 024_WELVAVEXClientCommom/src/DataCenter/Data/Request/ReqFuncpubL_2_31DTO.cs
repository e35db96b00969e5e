using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The products' adjusted assets (ProductAssetChangeDC); a product number asks for that
    /// product's only. No code states this function's id: pubL.2.31 is chosen here, beside the
    /// products' query (pubL.2.2).
    /// </summary>
    public class ReqFuncpubL_2_31DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_31DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int pd_no { get; set; }
    }
}

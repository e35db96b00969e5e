using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The document commands (DocumentCommandDC): rows FunctdsecuL_3_85Model, the function id the
    /// document command row (DocumentCommandModel) names for the server's query result. The
    /// operator context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_3_85DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_85DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}

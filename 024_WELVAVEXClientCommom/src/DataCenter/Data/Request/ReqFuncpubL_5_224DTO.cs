using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// Replaces a settings template kept on the trading server (SetupTemplateHelper.SaveToServer):
    /// the template's number (template_id, from the query) and its new text. Function id picked
    /// here (see ReqFuncpubL_5_223DTO).
    /// </summary>
    public class ReqFuncpubL_5_224DTO : ReqBaseDTO
    {
        public ReqFuncpubL_5_224DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public long template_id { get; set; }

        public string config_type { get; set; }

        public string config_value { get; set; }
    }
}

using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// Adds a screen's settings template on the trading server (SetupTemplateHelper.SaveToServer,
    /// when the operator has none for the section yet): the section (ConfigType name) and the
    /// template as text. No code names the settings templates' function ids; pubL.5.223–5.225 are
    /// picked here, beside the split-order templates' pubL.5.220–5.222.
    /// </summary>
    public class ReqFuncpubL_5_223DTO : ReqBaseDTO
    {
        public ReqFuncpubL_5_223DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string config_type { get; set; }

        public string config_value { get; set; }
    }
}

using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// A row of the settings template query (pubL.5.225): the template's number, its section and
    /// the template as text.
    /// </summary>
    public class FuncpubL_5_225Model
    {
        public long template_id { get; set; }

        public string config_type { get; set; }

        public string config_value { get; set; }
    }
}

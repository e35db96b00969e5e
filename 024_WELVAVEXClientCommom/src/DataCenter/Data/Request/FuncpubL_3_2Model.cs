using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// An operator system parameter: its code and value.
    /// </summary>
    public class FuncpubL_3_2Model
    {
        public string param_code { get; set; }
        public string param_value { get; set; }
    }
}

using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// A menu function of the operator: its menu number and the function code that requests from it carry.
    /// </summary>
    public class FuncpubL_3_1Model
    {
        public int Menu_no { get; set; }
        public string Function_code { get; set; }
        public string Menu_name { get; set; }
    }
}

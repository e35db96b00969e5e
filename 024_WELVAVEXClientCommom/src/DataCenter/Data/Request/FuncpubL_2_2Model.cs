using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// A product: number, name, company and status.
    /// </summary>
    public class FuncpubL_2_2Model
    {
        public int pd_no { get; set; }
        public string pd_name { get; set; }
        public int co_no { get; set; }
        public string pd_status { get; set; }
    }
}

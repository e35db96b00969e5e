using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// An operator of an exchange group: the group, the operator's number and name.
    /// </summary>
    public class FuncpubL_2_6Model
    {
        public int exch_group_no { get; set; }
        public int opor_no { get; set; }
        public string opor_name { get; set; }
    }
}

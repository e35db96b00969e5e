using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    /// <summary>A strategy's limit-up/limit-down rule: the name shown and the code sent (RaisingLimit).</summary>
    public partial class RaisingLimitTypeInfo
    {
        public RaisingLimitTypeInfo(string name_type, string limit_type)
        {
            Name_type = name_type;
            Limit_type = limit_type;
        }
        public string Limit_type { get; set; }
        public string Name_type { get; set; }
    }
}

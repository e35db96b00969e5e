/*
 * Holds one combination's name and code, its isPublic value as an int, OporNo, and a plainly
 * settable IsNull flag.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CombInfoData
    {
        public string CombName { get; set; }
        public string ComboCode { get; set; }
        public bool IsNull { get; set; }
        public int isPublic { get; set; }
        public dynamic OporNo { get; set; }
    }
}

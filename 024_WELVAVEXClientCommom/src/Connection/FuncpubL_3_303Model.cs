/*
 * Reply row with two strings, filled by MessageMapping.Parse through Base.GetFuncpubL_3_303Models.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Connection
{
    public partial class FuncpubL_3_303Model
    {
        public string client_version { get; set; }
        public string dnload_addr { get; set; }
    }
}

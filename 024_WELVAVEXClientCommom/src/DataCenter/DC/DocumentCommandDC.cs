using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The document commands (to-do list), kept under their document command id.</summary>
    public partial class DocumentCommandDC : KeyedDC<ulong, DocumentCommandData>
    {
        public DocumentCommandDC()
            : base(d => d.DocumentCommandId)
        {
        }

        public static DocumentCommandDC Ins { get; set; } = new DocumentCommandDC();
    }
}

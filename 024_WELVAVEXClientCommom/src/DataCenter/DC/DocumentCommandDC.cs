using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The commands of the document (file) command lists, kept under their document command id.
    /// </summary>
    public partial class DocumentCommandDC : KeyedDC<ulong, DocumentCommandData>
    {
        public DocumentCommandDC()
            : base(d => d.DocumentCommandId)
        {
        }

        public static DocumentCommandDC Ins { get; } = new DocumentCommandDC();
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public partial class T0SourceSelectEventArg
    {
        /// <summary>The T0 source picked on the source grid, published to the T0 order panels; the second argument is the order book's skin.</summary>
        public T0SourceSelectEventArg(global::WELVAVEX.Client.SetParamDlg.T0SourceModel source, object arg1)
        {
            T0Source = source;
            PKSkins = arg1;
        }
        public bool IsBuy { get; set; }
        public bool IsClassIn { get; set; }
        public bool IsPing { get; set; }
        public bool IsWithTheWindow { get; set; }
        public object PKSkins { get; set; }
        public global::WELVAVEX.Client.SetParamDlg.T0SourceModel T0Source { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The saved setting of one grid column: the screen key (Parent_panel) and grid name it
    /// belongs to, the column's header (DBGrid_column), its place (Column_order) and its width,
    /// 0 meaning hidden.
    /// </summary>
    public class GridFieldModel
    {
        public string Parent_panel { get; set; }
        public string DBGrid_name { get; set; }
        public string DBGrid_column { get; set; }
        public int Column_order { get; set; }
        public int Column_width { get; set; }
    }
}

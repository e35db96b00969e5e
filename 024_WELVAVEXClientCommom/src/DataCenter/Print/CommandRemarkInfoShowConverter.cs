using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Print
{
    public partial class CommandRemarkInfoShowConverter
    {
        /// <summary>A command's remark as the command grids show it: its text ("" for none).</summary>
        public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            return global::System.Convert.ToString(value, culture) ?? "";
        }
    }
}

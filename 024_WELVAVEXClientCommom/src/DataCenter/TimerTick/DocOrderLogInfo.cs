/*
 * One log entry: its text, its time as a string, and the WPF brush the text is drawn with.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public partial class DocOrderLogInfo
    {
        public string LogText { get; set; }
        public string LogTime { get; set; }
        public global::System.Windows.Media.Brush TextColor { get; set; }
    }
}

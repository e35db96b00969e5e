// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public partial class TimeingTask
    {
        public TimeingTask(global::System.TimeSpan arg0, object startAddStrategy) { }
    }
}

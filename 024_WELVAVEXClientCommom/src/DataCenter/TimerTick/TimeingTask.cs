using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    /// <summary>A job that LdTimer.Timer runs every Interval (handler(task, null)) once added to it.</summary>
    public partial class TimeingTask
    {
        public TimeingTask(TimeSpan interval, Action<object, object> handler)
        {
            Interval = interval;
            Handler = handler;
        }

        public TimeSpan Interval { get; }

        public Action<object, object> Handler { get; }
    }
}

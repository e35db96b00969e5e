/*
 * Each added TimeingTask gets its own System.Threading.Timer, which calls Handler(task, null) on a
 * thread-pool thread one Interval after the task is added and then every Interval. Both
 * dictionaries are guarded by the lock on timers.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    /// <summary>The program's one timer of repeated jobs (TimeingTask): each added job runs every its interval until removed.</summary>
    public partial class LdTimer
    {
        private readonly Dictionary<TimeingTask, Timer> timers = new Dictionary<TimeingTask, Timer>();
        private readonly Dictionary<int, TimeingTask> ids = new Dictionary<int, TimeingTask>();
        /// <summary>
        /// Ids start at 1 and only grow, so 0 never names a task.
        /// </summary>
        private int lastId;

        public static LdTimer Timer { get; set; } = new LdTimer();

        /// <summary>Adds the job; the number returned removes it again (0 when nothing was added).</summary>
        public int AddTimeingTask(TimeingTask task)
        {
            lock (timers)
            {
                // A null task or one already added is refused, so no task gets two timers.
                if (task == null || timers.ContainsKey(task))
                {
                    return 0;
                }
                // Calls can overlap when a run takes longer than Interval.
                timers[task] = new Timer(_ => task.Handler?.Invoke(task, null), null, task.Interval, task.Interval);
                ids[++lastId] = task;
                return lastId;
            }
        }

        public void RemoveTimeingTask(int taskId)
        {
            TimeingTask task;
            lock (timers)
            {
                if (!ids.TryGetValue(taskId, out task))
                {
                    return;
                }
                ids.Remove(taskId);
            }
            // Called after the lock is released; the overload takes the lock again itself.
            RemoveTimeingTask(task);
        }

        public void RemoveTimeingTask(TimeingTask task)
        {
            lock (timers)
            {
                Timer timer;
                if (task != null && timers.TryGetValue(task, out timer))
                {
                    timer.Dispose();
                    timers.Remove(task);
                }
            }
        }
    }
}

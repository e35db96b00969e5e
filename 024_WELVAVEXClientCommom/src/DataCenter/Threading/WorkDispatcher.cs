using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace WELVAVEX.Client.DataCenter.Threading
{
    /// <summary>
    /// Runs the screens' background work off the UI thread. Work is queued under a key (a
    /// screen's PluginID, or a WorkDispatcherPriority): the jobs of one key run one after another
    /// in the order they were queued, jobs of different keys run side by side on the thread pool.
    /// </summary>
    public partial class WorkDispatcher
    {
        public enum WorkDispatcherPriority
        {
            Nomral,
        }

        private readonly Dictionary<object, Queue<Action>> queues = new Dictionary<object, Queue<Action>>();

        public static WorkDispatcher CurrWorkDispatcher { get; } = new WorkDispatcher();

        public void BeginInvoke(object key, Action action)
        {
            if (action == null)
            {
                return;
            }
            key = key ?? WorkDispatcherPriority.Nomral;
            lock (queues)
            {
                Queue<Action> queue;
                if (queues.TryGetValue(key, out queue))
                {
                    // A runner for this key is busy; it takes the job when the earlier ones are done.
                    queue.Enqueue(action);
                    return;
                }
                queue = new Queue<Action>();
                queue.Enqueue(action);
                queues.Add(key, queue);
            }
            ThreadPool.QueueUserWorkItem(_ => Run(key));
        }

        private void Run(object key)
        {
            while (true)
            {
                Action action;
                lock (queues)
                {
                    Queue<Action> queue = queues[key];
                    if (queue.Count == 0)
                    {
                        queues.Remove(key);
                        return;
                    }
                    action = queue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (System.Exception ex)
                {
                    // One failing job must not stop the jobs queued after it.
                    Trace.WriteLine("WorkDispatcher " + key + ": " + ex);
                }
            }
        }
    }
}

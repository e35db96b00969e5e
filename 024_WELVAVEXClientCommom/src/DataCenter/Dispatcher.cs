using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Runs actions on the UI thread, through the SynchronizationContext that UIContext holds
    /// (the program sets it at start; otherwise the first UI context, such as WPF's, that a call
    /// comes from is taken). Without one (tests, console) the action runs at once on
    /// the calling thread. The name and line arguments only label the call in the log.
    /// </summary>
    public partial class Dispatcher
    {
        public static SynchronizationContext UIContext { get; set; }

        private static bool OnUIThread
        {
            get
            {
                SynchronizationContext current = SynchronizationContext.Current;
                if (UIContext == null && current != null && current.GetType() != typeof(SynchronizationContext))
                {
                    UIContext = current;
                }
                return UIContext == null || current == UIContext;
            }
        }

        public static void Invoke(Action action)
        {
            if (action == null)
            {
                return;
            }
            if (OnUIThread)
            {
                action();
                return;
            }
            System.Exception error = null;
            UIContext.Send(_ =>
            {
                try
                {
                    action();
                }
                catch (System.Exception ex)
                {
                    error = ex;
                }
            }, null);
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static void Invoke(Action action, string name)
        {
            Invoke(action);
        }

        public static void Invoke(Action action, string name, int line)
        {
            Invoke(action);
        }

        public static void BeginInvoke(Action action)
        {
            if (action == null)
            {
                return;
            }
            if (OnUIThread && UIContext == null)
            {
                action();
                return;
            }
            UIContext.Post(_ => action(), null);
        }

        public static void BeginInvoke(Action action, string name)
        {
            BeginInvoke(action);
        }

        /// <summary>A delegate of any type, with its arguments, queued as BeginInvoke(Action).</summary>
        public static void BeginInvoke(Delegate method, params object[] args)
        {
            if (method != null)
            {
                BeginInvoke(() => method.DynamicInvoke(args));
            }
        }

        public static void InvokeAsync(Action action)
        {
            BeginInvoke(action);
        }

        public static void InvokeAsync(Action action, string name)
        {
            BeginInvoke(action);
        }
    }
}

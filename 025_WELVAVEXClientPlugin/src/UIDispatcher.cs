using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// A view model's Dispatcher: runs actions on the thread that created the view model (the UI
    /// thread), through the SynchronizationContext it found there. Without one (tests, console)
    /// actions run at once on the calling thread. The name and line arguments only label the call.
    /// </summary>
    public class UIDispatcher
    {
        private readonly SynchronizationContext context;

        public UIDispatcher()
            : this(SynchronizationContext.Current)
        {
        }

        public UIDispatcher(SynchronizationContext context)
        {
            // A plain SynchronizationContext runs posts on the thread pool: no thread to return to.
            this.context = context != null && context.GetType() != typeof(SynchronizationContext) ? context : null;
        }

        /// <summary>
        /// True where the action may run at once: on the view model's thread, or where it has none.
        /// </summary>
        public bool CheckAccess()
        {
            return this.context == null || SynchronizationContext.Current == this.context;
        }

        /// <summary>
        /// Runs the action on the view model's thread and waits for it; its exception comes back here.
        /// </summary>
        public void Invoke(Action action)
        {
            if (action == null)
            {
                return;
            }
            if (this.CheckAccess())
            {
                action();
                return;
            }
            Exception error = null;
            this.context.Send(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }, null);
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public void Invoke(Action action, string name)
        {
            this.Invoke(action);
        }

        public void Invoke(Action action, string name, int line)
        {
            this.Invoke(action);
        }

        public void Invoke(Action action, DispatcherPriority priority)
        {
            this.Invoke(action);
        }

        /// <summary>
        /// Queues the action to the view model's thread without waiting (runs it at once where there
        /// is no such thread).
        /// </summary>
        public void BeginInvoke(Action action)
        {
            if (action == null)
            {
                return;
            }
            if (this.context == null)
            {
                action();
                return;
            }
            this.context.Post(_ => action(), null);
        }

        public void BeginInvoke(Action action, string name)
        {
            this.BeginInvoke(action);
        }

        public void BeginInvoke(Action action, string name, int line)
        {
            this.BeginInvoke(action);
        }

        /// <summary>A delegate of any type, with its arguments, queued as BeginInvoke(Action).</summary>
        public void BeginInvoke(Delegate method, params object[] args)
        {
            if (method != null)
            {
                this.BeginInvoke(() => method.DynamicInvoke(args));
            }
        }

        /// <summary>
        /// BeginInvoke of a delegate without arguments (the priority is not kept).
        /// </summary>
        public void BeginInvoke(DispatcherPriority priority, Delegate method)
        {
            this.BeginInvoke(() => method.DynamicInvoke());
        }

        public void BeginInvoke(DispatcherPriority priority, Delegate method, string name)
        {
            this.BeginInvoke(priority, method);
        }

        public void Invoke(DispatcherPriority priority, Delegate method)
        {
            this.Invoke(() => method.DynamicInvoke());
        }

        public void InvokeUI(Action action)
        {
            this.Invoke(action);
        }

        public void InvokeUI(Action action, string name)
        {
            this.Invoke(action);
        }

        public void InvokeAsync(Action action)
        {
            this.BeginInvoke(action);
        }

        public void InvokeAsync(Action action, string name)
        {
            this.BeginInvoke(action);
        }

        public void InvokeAsync(Action action, string name, int line)
        {
            this.BeginInvoke(action);
        }
    }
}

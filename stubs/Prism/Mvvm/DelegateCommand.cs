// Stand-in for Prism 5 (Microsoft.Practices.Prism.Commands, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Threading;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// A command that calls a method without a parameter; CanExecute asks the optional
    /// canExecuteMethod and is true without one.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;
        private readonly CanExecuteChangedRaiser raiser = new CanExecuteChangedRaiser();

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged
        {
            add { this.raiser.Handlers += value; }
            remove { this.raiser.Handlers -= value; }
        }

        public void Execute()
        {
            this.executeMethod();
        }

        public bool CanExecute()
        {
            return this.canExecuteMethod();
        }

        public void RaiseCanExecuteChanged()
        {
            this.raiser.Raise(this);
        }

        void ICommand.Execute(object parameter)
        {
            this.Execute();
        }

        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute();
        }
    }

    /// <summary>
    /// A command that calls a method with the command parameter, cast to T (null for a value type
    /// gives its default).
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;
        private readonly CanExecuteChangedRaiser raiser = new CanExecuteChangedRaiser();

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, o => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged
        {
            add { this.raiser.Handlers += value; }
            remove { this.raiser.Handlers -= value; }
        }

        public void Execute(T parameter)
        {
            this.executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return this.canExecuteMethod(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            this.raiser.Raise(this);
        }

        void ICommand.Execute(object parameter)
        {
            this.Execute(Cast(parameter));
        }

        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }

    /// <summary>
    /// Holds the CanExecuteChanged handlers. A raise from another thread is posted to the
    /// SynchronizationContext on which the command was made (the UI thread), since the handlers
    /// are the bound controls.
    /// </summary>
    internal sealed class CanExecuteChangedRaiser
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        public EventHandler Handlers;

        public void Raise(object sender)
        {
            EventHandler handlers = this.Handlers;
            if (handlers == null)
            {
                return;
            }
            if (this.context != null && this.context != SynchronizationContext.Current)
            {
                this.context.Post(s => handlers(sender, EventArgs.Empty), null);
            }
            else
            {
                handlers(sender, EventArgs.Empty);
            }
        }
    }
}

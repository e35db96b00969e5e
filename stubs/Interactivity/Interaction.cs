// Stand-in for Blend's System.Windows.Interactivity (not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Gives an element triggers (Interaction.Triggers in XAML).
    /// </summary>
    public static class Interaction
    {
        public static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("Triggers", typeof(TriggerCollection), typeof(Interaction),
                new PropertyMetadata(null, OnTriggersChanged));

        /// <summary>
        /// The element's triggers, made on first use, so that XAML can add to them.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject element)
        {
            var triggers = (TriggerCollection)element.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                element.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnTriggersChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as TriggerCollection)?.Detach();
            (e.NewValue as TriggerCollection)?.Attach(element);
        }
    }

    /// <summary>
    /// The triggers of one element; each added trigger is attached to it.
    /// </summary>
    public class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private DependencyObject associatedObject;

        public TriggerCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += this.OnCollectionChanged;
        }

        internal void Attach(DependencyObject element)
        {
            this.associatedObject = element;
            foreach (var trigger in this)
            {
                trigger.Attach(element);
            }
        }

        internal void Detach()
        {
            foreach (var trigger in this)
            {
                trigger.Detach();
            }
            this.associatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.associatedObject == null)
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (TriggerBase trigger in e.OldItems)
                {
                    trigger.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (TriggerBase trigger in e.NewItems)
                {
                    trigger.Attach(this.associatedObject);
                }
            }
        }
    }

    /// <summary>
    /// Runs its actions when it fires. A Freezable, so that the actions' bindings see the element's
    /// DataContext and names.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        protected TriggerBase()
        {
            this.SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)this.GetValue(ActionsProperty); }
        }

        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// This stub reassigns the element with no check and leaves Actions unattached.
        /// System.Windows.Interactivity instead throws InvalidOperationException when a trigger
        /// already hosted by one element is attached to another, and attaches the actions to the
        /// same element.
        /// </summary>
        internal void Attach(DependencyObject element)
        {
            this.AssociatedObject = element;
            this.OnAttached();
        }

        internal void Detach()
        {
            this.OnDetaching();
            this.AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in this.Actions)
            {
                action.Invoke(parameter);
            }
        }
    }

    /// <summary>
    /// Fires when the element raises the event that EventName names.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded"));

        private static readonly MethodInfo OnEventMethod = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);

        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName
        {
            get { return (string)this.GetValue(EventNameProperty); }
            set { this.SetValue(EventNameProperty, value); }
        }

        protected override void OnAttached()
        {
            var source = this.AssociatedObject;
            this.eventInfo = source.GetType().GetEvent(this.EventName, BindingFlags.Public | BindingFlags.Instance);
            if (this.eventInfo == null)
            {
                throw new ArgumentException("'" + source.GetType().Name + "' has no event '" + this.EventName + "'.");
            }
            this.handler = Delegate.CreateDelegate(this.eventInfo.EventHandlerType, this, OnEventMethod);
            this.eventInfo.AddEventHandler(source, this.handler);
        }

        protected override void OnDetaching()
        {
            if (this.handler != null)
            {
                this.eventInfo.RemoveEventHandler(this.AssociatedObject, this.handler);
                this.handler = null;
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }

        private void OnEvent(object sender, EventArgs e)
        {
            this.InvokeActions(e);
        }
    }

    /// <summary>
    /// The actions of one trigger.
    /// </summary>
    public class TriggerActionCollection : FreezableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }

    /// <summary>
    /// What a trigger does when it fires.
    /// </summary>
    public abstract class TriggerAction : Freezable
    {
        /// <summary>
        /// This stub always calls OnInvoke because it has no IsEnabled, unlike the library's
        /// TriggerAction, which skips a disabled action.
        /// </summary>
        internal void Invoke(object parameter)
        {
            this.OnInvoke(parameter);
        }

        protected abstract void OnInvoke(object parameter);
    }

    /// <summary>
    /// Runs a command with its CommandParameter.
    /// </summary>
    public class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// This runs although this stub never attaches actions to an element; the library's
        /// InvokeCommandAction does nothing while it has no associated object.
        /// </summary>
        protected override void OnInvoke(object parameter)
        {
            var command = this.Command;
            var argument = this.CommandParameter;
            if (command != null && command.CanExecute(argument))
            {
                command.Execute(argument);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new InvokeCommandAction();
        }
    }
}

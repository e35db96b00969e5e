// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Runs a command (with no parameter) when an event of the element that holds it is raised. A
    /// Freezable, so that its Command binds against the element's DataContext.
    /// </summary>
    public class EventBinding : Freezable
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventBinding));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventBinding));

        private static readonly MethodInfo OnEventMethod = typeof(EventBinding).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);

        private DependencyObject source;
        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName
        {
            get { return (string)this.GetValue(EventNameProperty); }
            set { this.SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        internal void Attach(DependencyObject element)
        {
            this.Detach();
            this.source = element;
            this.eventInfo = element.GetType().GetEvent(this.EventName ?? string.Empty, BindingFlags.Public | BindingFlags.Instance);
            if (this.eventInfo == null)
            {
                throw new ArgumentException("'" + element.GetType().Name + "' has no event '" + this.EventName + "'.");
            }
            this.handler = Delegate.CreateDelegate(this.eventInfo.EventHandlerType, this, OnEventMethod);
            this.eventInfo.AddEventHandler(element, this.handler);
        }

        internal void Detach()
        {
            if (this.handler != null)
            {
                this.eventInfo.RemoveEventHandler(this.source, this.handler);
            }
            this.source = null;
            this.eventInfo = null;
            this.handler = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventBinding();
        }

        /// <summary>
        /// This stub always gives the command null, for both CanExecute and Execute; Telerik's
        /// EventBinding passes its CommandParameter instead, or the event args when
        /// PassEventArgsToCommand is set.
        /// </summary>
        private void OnEvent(object sender, EventArgs e)
        {
            var command = this.Command;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }

    /// <summary>
    /// The event bindings of one element.
    /// </summary>
    public class EventBindingCollection : FreezableCollection<EventBinding>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new EventBindingCollection();
        }
    }

    /// <summary>
    /// Gives an element event bindings (EventToCommandBehavior.EventBindings in XAML).
    /// </summary>
    public static class EventToCommandBehavior
    {
        public static readonly DependencyProperty EventBindingsProperty =
            DependencyProperty.RegisterAttached("EventBindings", typeof(EventBindingCollection), typeof(EventToCommandBehavior),
                new PropertyMetadata(null, OnEventBindingsChanged));

        /// <summary>
        /// The element's bindings, made on first use, so that XAML can add to them.
        /// </summary>
        public static EventBindingCollection GetEventBindings(DependencyObject element)
        {
            var bindings = (EventBindingCollection)element.GetValue(EventBindingsProperty);
            if (bindings == null)
            {
                bindings = new EventBindingCollection();
                element.SetValue(EventBindingsProperty, bindings);
            }
            return bindings;
        }

        public static void SetEventBindings(DependencyObject element, EventBindingCollection value)
        {
            element.SetValue(EventBindingsProperty, value);
        }

        private static void OnEventBindingsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is EventBindingCollection old)
            {
                foreach (var binding in old)
                {
                    binding.Detach();
                }
                ((System.Collections.Specialized.INotifyCollectionChanged)old).CollectionChanged -= OnCollectionChanged;
            }
            if (e.NewValue is EventBindingCollection bindings)
            {
                foreach (var binding in bindings)
                {
                    binding.Attach(element);
                }
                Owners.Remove(bindings);
                Owners.Add(bindings, element);
                ((System.Collections.Specialized.INotifyCollectionChanged)bindings).CollectionChanged += OnCollectionChanged;
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<EventBindingCollection, DependencyObject> Owners =
            new System.Runtime.CompilerServices.ConditionalWeakTable<EventBindingCollection, DependencyObject>();

        private static void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            DependencyObject element;
            if (!Owners.TryGetValue((EventBindingCollection)sender, out element))
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (EventBinding binding in e.OldItems)
                {
                    binding.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (EventBinding binding in e.NewItems)
                {
                    binding.Attach(element);
                }
            }
        }
    }
}

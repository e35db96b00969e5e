// Stand-in for Prism 5 (Microsoft.Practices.Prism.Regions, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Turns WPF controls marked with the attached RegionName into regions of the RegionManager
    /// found on the control or its nearest ancestor. A control that finds no manager yet waits in a
    /// weakly held pending list, which is retried whenever a RegionManager value is set or a
    /// waiting FrameworkElement raises Loaded. Each new region is built by RegionAdapter according
    /// to the kind of control, then added to the manager's RegionCollection. It then gets one
    /// instance of each behaviour key in the factory, in the order the keys were added. A Region
    /// keeps two observable lists, its views and its active views, and the adapter ties the control
    /// to them, so Add, Remove and Activate reach the screen through collection-change events.
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);
    }

    /// <summary>
    /// A named place in the UI that shows views: a ContentControl shows its active view, a
    /// Selector all of them with the active one selected, an ItemsControl all of them.
    /// </summary>
    public interface IRegion
    {
        string Name { get; }

        IEnumerable<object> Views { get; }

        IEnumerable<object> ActiveViews { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    /// <summary>
    /// A behaviour that is attached to a region when the region is made.
    /// </summary>
    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        /// <summary>
        /// This calls OnAttach even when Region is null, whereas Prism's RegionBehavior throws
        /// InvalidOperationException when it is attached without a region.
        /// </summary>
        public void Attach()
        {
            this.OnAttach();
        }

        protected abstract void OnAttach();
    }

    /// <summary>
    /// The behaviours, by key, that every new region gets, in the order they were added.
    /// </summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        bool ContainsKey(string behaviorKey);

        IRegionBehavior CreateFromKey(string key);
    }

    internal sealed class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly List<KeyValuePair<string, Type>> behaviors = new List<KeyValuePair<string, Type>>();
        private readonly Func<Type, object> create;

        public RegionBehaviorFactory(Func<Type, object> create)
        {
            this.create = create;
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
            {
                throw new ArgumentException(behaviorType + " is not an IRegionBehavior.", nameof(behaviorType));
            }
            if (!this.ContainsKey(behaviorKey))
            {
                this.behaviors.Add(new KeyValuePair<string, Type>(behaviorKey, behaviorType));
            }
        }

        public bool ContainsKey(string behaviorKey)
        {
            return this.behaviors.Any(b => b.Key == behaviorKey);
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            return (IRegionBehavior)this.create(this.behaviors.First(b => b.Key == key).Value);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return this.behaviors.Select(b => b.Key).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// Holds the regions of a window. A control marked with the attached RegionName becomes a
    /// region of the region manager found on it or on its nearest ancestor (attached
    /// RegionManager), as soon as there is one: when the name is set, when a region manager is
    /// set, or when the control is loaded. The new region gets the default behaviours.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(OnRegionManagerChanged));

        private static readonly DependencyProperty RegionProperty =
            DependencyProperty.RegisterAttached("Region", typeof(IRegion), typeof(RegionManager));

        // Controls with a RegionName that found no region manager yet.
        private static readonly List<WeakReference> pending = new List<WeakReference>();

        private readonly RegionCollection regions = new RegionCollection();

        public IRegionCollection Regions
        {
            get { return this.regions; }
        }

        internal IRegionBehaviorFactory BehaviorFactory { get; set; }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject element)
        {
            return (IRegionManager)element.GetValue(RegionManagerProperty);
        }

        public static void SetRegionManager(DependencyObject element, IRegionManager value)
        {
            element.SetValue(RegionManagerProperty, value);
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (!TryCreateRegion(element))
            {
                pending.Add(new WeakReference(element));
                var frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                {
                    frameworkElement.Loaded += OnElementLoaded;
                }
            }
        }

        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Loaded -= OnElementLoaded;
            CreatePendingRegions();
        }

        private static void OnRegionManagerChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            CreatePendingRegions();
        }

        private static void CreatePendingRegions()
        {
            foreach (WeakReference reference in pending.ToList())
            {
                var element = reference.Target as DependencyObject;
                if (element == null || TryCreateRegion(element))
                {
                    pending.Remove(reference);
                }
            }
        }

        private static bool TryCreateRegion(DependencyObject element)
        {
            string name = GetRegionName(element);
            if (string.IsNullOrEmpty(name) || element.GetValue(RegionProperty) != null)
            {
                return true;
            }
            IRegionManager found = FindRegionManager(element);
            if (found == null)
            {
                return false;
            }
            var manager = found as RegionManager;
            if (manager == null)
            {
                throw new InvalidOperationException("Region " + name + " needs a RegionManager, not a " + found.GetType() + ".");
            }
            Region region = RegionAdapter.Create(name, element);
            element.SetValue(RegionProperty, region);
            manager.regions.Add(region);
            if (manager.BehaviorFactory != null)
            {
                foreach (string key in manager.BehaviorFactory)
                {
                    IRegionBehavior behavior = manager.BehaviorFactory.CreateFromKey(key);
                    behavior.Region = region;
                    behavior.Attach();
                }
            }
            return true;
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (DependencyObject d = element; d != null; d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null))
            {
                IRegionManager manager = GetRegionManager(d);
                if (manager != null)
                {
                    return manager;
                }
            }
            return null;
        }
    }

    internal sealed class RegionCollection : IRegionCollection
    {
        private readonly List<IRegion> regions = new List<IRegion>();

        public IRegion this[string regionName]
        {
            get
            {
                IRegion region = this.regions.FirstOrDefault(r => r.Name == regionName);
                if (region == null)
                {
                    throw new KeyNotFoundException("There is no region named " + regionName + ".");
                }
                return region;
            }
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return this.regions.Any(r => r.Name == regionName);
        }

        public void Add(IRegion region)
        {
            if (this.ContainsRegionWithName(region.Name))
            {
                throw new InvalidOperationException("There is already a region named " + region.Name + ".");
            }
            this.regions.Add(region);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return this.regions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    internal sealed class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();

        public Region(string name, bool singleActive)
        {
            this.Name = name;
            this.SingleActive = singleActive;
        }

        public string Name { get; }

        /// <summary>True: one active view at a time. False: every view is active.</summary>
        public bool SingleActive { get; }

        public IEnumerable<object> Views
        {
            get { return this.views; }
        }

        public IEnumerable<object> ActiveViews
        {
            get { return this.activeViews; }
        }

        public ObservableCollection<object> ViewList
        {
            get { return this.views; }
        }

        public ObservableCollection<object> ActiveViewList
        {
            get { return this.activeViews; }
        }

        public void Add(object view)
        {
            if (this.views.Contains(view))
            {
                throw new InvalidOperationException("Region " + this.Name + " already holds this view.");
            }
            this.views.Add(view);
            if (!this.SingleActive)
            {
                this.activeViews.Add(view);
            }
        }

        public void Remove(object view)
        {
            this.activeViews.Remove(view);
            this.views.Remove(view);
        }

        public void Activate(object view)
        {
            if (!this.views.Contains(view))
            {
                throw new ArgumentException("Region " + this.Name + " does not hold this view.", nameof(view));
            }
            if (this.activeViews.Contains(view))
            {
                return;
            }
            if (this.SingleActive)
            {
                this.activeViews.Clear();
            }
            this.activeViews.Add(view);
        }
    }

    /// <summary>
    /// Makes the region for a control and ties the control to the region's views.
    /// </summary>
    internal static class RegionAdapter
    {
        public static Region Create(string name, DependencyObject element)
        {
            var selector = element as Selector;
            if (selector != null)
            {
                var region = new Region(name, true);
                Bind(selector, region);
                region.ActiveViewList.CollectionChanged += (s, e) =>
                {
                    if (region.ActiveViewList.Count > 0)
                    {
                        selector.SelectedItem = region.ActiveViewList[0];
                    }
                };
                selector.SelectionChanged += (s, e) =>
                {
                    if (e.OriginalSource == selector && selector.SelectedItem != null && region.ViewList.Contains(selector.SelectedItem))
                    {
                        region.Activate(selector.SelectedItem);
                    }
                };
                return region;
            }
            var itemsControl = element as ItemsControl;
            if (itemsControl != null)
            {
                var region = new Region(name, false);
                Bind(itemsControl, region);
                return region;
            }
            var contentControl = element as ContentControl;
            if (contentControl != null)
            {
                if (contentControl.Content != null)
                {
                    throw new InvalidOperationException("The control of region " + name + " already has content.");
                }
                var region = new Region(name, true);
                region.ViewList.CollectionChanged += (s, e) =>
                {
                    if (region.ActiveViewList.Count == 0 && region.ViewList.Count > 0)
                    {
                        region.Activate(region.ViewList[0]);
                    }
                };
                region.ActiveViewList.CollectionChanged += (s, e) => contentControl.Content = region.ActiveViewList.FirstOrDefault();
                return region;
            }
            throw new InvalidOperationException("Region " + name + " is on a " + element.GetType() + ", which is no ContentControl, Selector or ItemsControl.");
        }

        private static void Bind(ItemsControl itemsControl, Region region)
        {
            // A control that already holds items throws here. Prism's ItemsControl and Selector
            // adapters instead move those items into the region's views and clear the control,
            // throwing only when ItemsSource is already set.
            if (itemsControl.ItemsSource != null || itemsControl.Items.Count > 0)
            {
                throw new InvalidOperationException("The control of region " + region.Name + " already has items.");
            }
            itemsControl.ItemsSource = region.ViewList;
        }
    }
}

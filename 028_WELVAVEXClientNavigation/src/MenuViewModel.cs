/*
 * Builds the menu's entries from the exported screens and opens and closes those screens in the
 * screen region. Open reuses a shown screen with the same PluginName and ClientType. Otherwise it
 * makes a new export, sets ClientType, and records and shows the screen only when Init succeeds.
 * Both Close and a tab's own close button take the screen out of the region. The region's Views
 * CollectionChanged then reaches OnScreensChanged, the one place that calls UnInit and releases
 * the export. ScreenRegion hooks that handler on the first Open.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using WELVAVEX.Client.Commom.Behavior;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Navigation
{
    /// <summary>
    /// The menu: every screen that a part exports ([Export(typeof(PluginBase))] with PluginName
    /// and MenuNo). Opening makes a new screen, calls its Init and, when Init succeeds, shows it
    /// in the work room's screen region; a screen that is already open is brought to the front.
    /// A screen that leaves the region (its tab closed, or CloseMenuEventArg) gets UnInit and is
    /// released.
    /// </summary>
    [Export]
    public class MenuViewModel : BindableBase, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Every screen that passed Init and is in the region, keyed by the instance the region
        /// holds, with the entry it came from and the context that releases it; only
        /// OnScreensChanged takes entries out.
        /// </summary>
        private readonly Dictionary<PluginBase, Opened> opened = new Dictionary<PluginBase, Opened>();
        /// <summary>
        /// The Views collection already subscribed to, so ScreenRegion adds the handler once per
        /// collection instance rather than on every Open.
        /// </summary>
        private INotifyCollectionChanged watchedViews;
        private ICommand openCommand;

        [ImportMany(typeof(PluginBase))]
        public IEnumerable<ExportFactory<PluginBase, IDictionary<string, object>>> Screens { get; set; }

        [Import]
        public IRegionManager RegionManager { get; set; }

        public List<MenuEntry> Entries { get; private set; }

        public ICommand OpenCommand
        {
            get { return this.openCommand ?? (this.openCommand = new DelegateCommand<MenuEntry>(e => this.Open(e))); }
        }

        public void OnImportsSatisfied()
        {
            // One entry per screen with a null ClientType, plus one per value in
            // PluginExports.ClientTypes; SwitchExeOrderView, for example, gives three entries.
            this.Entries = PluginExports.Entries(this.Screens).Select(s => new MenuEntry(s.Item1, s.Item2)).OrderBy(e => e.PluginName).ToList();
            this.OnPropertyChanged("Entries");
        }

        /// <summary>
        /// Opens the screens of a menu number (OpenMenuArg.MenuId); false when none has it.
        /// </summary>
        public bool Open(int menuNo)
        {
            // Menu number 0 gives an empty list, so Open(0) opens nothing and returns false.
            var screens = PluginExports.FindByMenuNo(this.Screens, menuNo);
            foreach (var screen in screens)
            {
                this.Open(new MenuEntry(screen));
            }
            return screens.Count > 0;
        }

        public void Open(MenuEntry entry)
        {
            if (entry == null)
            {
                return;
            }
            IRegion region = this.ScreenRegion();
            // The match uses both name and ClientType, so one screen can be open in several modes
            // at once; SwitchExeOrderView with null and with ClientREPURCHASEORDER_NEW_WINDOW are
            // two tabs.
            PluginBase shown = this.opened.Where(o => o.Value.Entry.PluginName == entry.PluginName && o.Value.Entry.ClientType == entry.ClientType).Select(o => o.Key).FirstOrDefault();
            if (shown != null)
            {
                region.Activate(shown);
                return;
            }
            ExportLifetimeContext<PluginBase> export = entry.Screen.CreateExport();
            PluginBase screen = export.Value;
            if (entry.ClientType != null)
            {
                // This is set before Init, as PluginExports.ClientTypes requires of these screens.
                screen.ClientType = entry.ClientType.Value;
            }
            if (!screen.Init())
            {
                // A failed Init leaves nothing recorded or shown; disposing the context releases
                // the new screen.
                export.Dispose();
                return;
            }
            // The screen is recorded before region.Add, so a later removal seen by
            // OnScreensChanged finds it.
            this.opened.Add(screen, new Opened { Entry = entry, Export = export });
            region.Add(screen);
            region.Activate(screen);
        }

        /// <summary>
        /// Closes the open screens of these menu numbers (CloseMenuEventArg.MenuList).
        /// </summary>
        public void Close(IEnumerable<int> menuNos)
        {
            if (menuNos == null || !this.RegionManager.Regions.ContainsRegionWithName(RegionNames.ScreenRegion))
            {
                return;
            }
            IRegion region = this.RegionManager.Regions[RegionNames.ScreenRegion];
            // The keys are copied first because each region.Remove reaches OnScreensChanged, which
            // removes from opened while the loop runs. Screens with menu number 0 are never closed
            // here.
            foreach (var screen in this.opened.Where(o => o.Value.Entry.MenuNo != 0 && menuNos.Contains(o.Value.Entry.MenuNo)).Select(o => o.Key).ToList())
            {
                // UnInit and release follow in OnScreensChanged, the same path a closed tab takes.
                region.Remove(screen);
            }
        }

        private IRegion ScreenRegion()
        {
            IRegion region = this.RegionManager.Regions[RegionNames.ScreenRegion];
            var views = region.Views as INotifyCollectionChanged;
            if (views != null && views != this.watchedViews)
            {
                views.CollectionChanged += this.OnScreensChanged;
                this.watchedViews = views;
            }
            return region;
        }

        private void OnScreensChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only changes that take views out carry OldItems; additions are ignored.
            if (e.OldItems == null)
            {
                return;
            }
            foreach (PluginBase screen in e.OldItems.OfType<PluginBase>())
            {
                Opened item;
                // Views that this menu did not open are not in opened and are left alone.
                if (this.opened.TryGetValue(screen, out item))
                {
                    this.opened.Remove(screen);
                    screen.UnInit();
                    item.Export.Dispose();
                }
            }
        }

        private class Opened
        {
            public MenuEntry Entry;
            public ExportLifetimeContext<PluginBase> Export;
        }
    }
}

using System;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;

namespace WELVAVEX.Client.Navigation
{
    /// <summary>
    /// The menu module: its view (MenuView) reaches the shell's menu region through
    /// AutoPopulateExportedViewsBehavior; here the menu takes the screens' requests to open
    /// (OpenMenuArg) and close (CloseMenuEventArg) screens by menu number, on the UI thread.
    /// </summary>
    [ModuleExport(typeof(MenuModule))]
    public class MenuModule : IModule
    {
        [Import]
        public MenuViewModel Menu { get; set; }

        public void Initialize()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Subscribe(this.OnOpenMenu, ThreadOption.PublisherThread, true, null);
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<CloseMenuEventArg>>().Subscribe(this.OnCloseMenu, ThreadOption.PublisherThread, true, null);
        }

        private void OnOpenMenu(OpenMenuArg arg)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => this.Menu.Open(arg.MenuId)));
        }

        private void OnCloseMenu(CloseMenuEventArg arg)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => this.Menu.Close(arg.MenuList)));
        }
    }
}

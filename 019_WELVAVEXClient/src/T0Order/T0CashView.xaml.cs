/*
 * Hosts a top-docked pane that cannot float, bound to a T0CashViewModel, and sends the F5 hotkey
 * to that view model's refresh. The constructor starts the view model's first load on a worker
 * thread. The Loaded and Unloaded handlers subscribe SubAllHotKey to the shared hotkey event, and
 * the Contains guard keeps that subscription to one per instance. UnInit removes the subscription
 * and then releases the view model's data-center handlers.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.T0Order
{
    [System.ComponentModel.Composition.Export(typeof(PluginBase)), System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [System.ComponentModel.Composition.ExportMetadata("PluginName", "T0CashView")]
    [System.ComponentModel.Composition.ExportMetadata("MenuNo", 0)]
    public partial class T0CashView : PluginBase
    {
        private T0CashViewModel viewModel = new T0CashViewModel();

        public T0CashView()
        {
            InitializeComponent();

            this.Title = "";
            this.DataContext = viewModel;
            this.DockState = Telerik.Windows.Controls.Docking.DockState.DockedTop;
            this.RadPaneGroupStyle = (Style)Application.Current.FindResource("RadPaneGroupTopNotMove");
            MinHeight = 37;
            this.CanFloat = false;

            // Init queries the data centers, so it runs on a thread-pool thread and does not hold
            // up building the pane. Its results reach the screen through the view model's
            // data-center events.
            Task.Run(() =>
            {
                viewModel.Init();
            });
            Loaded += new RoutedEventHandler(T0CashView_Loaded);
            Unloaded += T0CashView_Unloaded;
        }
        private void T0CashView_Unloaded(object sender, RoutedEventArgs e)
        {
            //注册快捷键   
            bool isContain = Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey);
            // This Contains check means repeated Loaded or Unloaded events add SubAllHotKey at
            // most once for this instance.
            if (!isContain)
            {
                Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);
            }
        }

        void T0CashView_Loaded(object sender, RoutedEventArgs e)
        {
            //注册快捷键   
            bool isContain = Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey);
            // This is the same guard as in the Unloaded handler, so the two handlers together
            // never stack a second subscription.
            if (!isContain)
            {
                Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);
            }
        }

        public override bool UnInit()
        {
            //如果已经注册，则移除，避免窗口重复创建导致一次快捷键被执行n次
            bool isContain = Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey);

            if (isContain)
            {
                Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(SubAllHotKey);
            }
            // The hotkey is removed first, so no F5 refresh can reach the view model after its
            // data-center handlers have been detached.
            viewModel.UnInit();
            return true;
        }
        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            // Only F5 on the Inside client type triggers a refresh. Every other key, and F5 on any
            // other client type, is ignored here.
            if (Commom.CurrentClientType.ClientType == ClientType.Inside && e.Key == Key.F5)
            {
                viewModel.DoRefurbish();
            }
        }
    }
}
